/*
 * Exports two orders typed into the main window's grid and checks what each export writes: an
 * .xlsx read back with NPOI, a CSV compared line by line, the JSON record the spreadsheet export
 * leaves in GOOGLE_SHEETS_DIR, and a CSV read back into the grid. Each test builds a MainWindow,
 * calls Fill, then Click, answers any folder or file dialog with Pick, and finds the written file
 * through Written. The constructor points XDG_DESKTOP_DIR at a fresh temp folder, so desktop
 * output lands where Dispose deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace KaimonoToExcel.Tests
{
    /// <summary>Issue 14: To File (Excel, CSV, スプレッドシート), To CSV and From CSV.</summary>
    public class ExportTests : IDisposable
    {
        // The desktop and the folder dialog's root: a fresh folder per test.
        readonly string desktop = Path.Combine(Path.GetTempPath(), "KaimonoToExcel.Tests.Desktop", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own Guid-named folder.
        /// </summary>
        public ExportTests()
        {
            Directory.CreateDirectory(desktop);
            // Set before any MainWindow exists in the test, so the export's desktop path resolves
            // to this folder; the variable is process-wide.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
        }

        /// <summary>
        /// The recursive delete removes every file the test wrote; it runs after the test's using
        /// block has closed the window.
        /// </summary>
        public void Dispose() => Directory.Delete(desktop, true);

        // Two orders as a run leaves them: dates and amounts as values, a name with a comma and one with quotes.
        static void Fill(MainWindow window)
        {
            // Rows are added only once the shop combo shows its first shop (up to 60 s); on
            // timeout WaitFor fails with the messages seen so far.
            window.WaitFor(() => window.Find<ComboBox>("cboComp").Text == "Amazon", 60, "the shop");
            MainWindow.Ui(() =>
            {
                // The first name holds a comma and the second holds double quotes, so the CSV test
                // can check quoting; the DateTime and double values let the Excel test check typed
                // cells.
                foreach (object[] order in new[] { new object[] { new DateTime(2024, 3, 5), "250-0000001", "本, 上巻", 1980.0, 2180.0 }, new object[] { new DateTime(2024, 4, 1), "250-0000002", "\"ペン\"", 120.0, 120.0 } })
                {
                    // Rows.Add returns the new row's index, which is then used with the column
                    // names to set each cell.
                    int r = window.Grid.Rows.Add();
                    window.Grid["注文日", r].Value = order[0];
                    window.Grid["注文番号", r].Value = order[1];
                    window.Grid["商品名", r].Value = order[2];
                    window.Grid["小計", r].Value = order[3];
                    window.Grid["請求金額", r].Value = order[4];
                }
            });
        }

        // Chooses the export and the desktop box, then clicks the button (To CSV / From CSV are shown first).
        static void Click(MainWindow window, string button, string choice = "optExcel", bool onDesktop = true)
        {
            MainWindow.Ui(() =>
            {
                // The radio button picks the export kind, and the checkbox decides between the
                // desktop and a folder dialog.
                window.Find<RadioButton>(choice).Checked = true;
                window.Find<CheckBox>("chkDeskTop").Checked = onDesktop;
                var click = window.Find<Button>(button);
                // PerformClick raises Click only on a control that can be selected, so a hidden
                // button is made visible first.
                click.Visible = true;
                // BeginInvoke queues the click so Ui returns at once; the click may open a modal
                // dialog, which would otherwise hold the test thread inside Invoke until it
                // closed.
                window.Form.BeginInvoke(new Action(() => click.PerformClick()));
            });
        }

        /// <summary>
        /// Finds the shown dialog by its type's name; null until one is visible.
        /// </summary>
        static Form Dialog() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible);

        // Answers the folder or file dialog with the path, as a user picking it would.
        static void Pick(MainWindow window, string path)
        {
            window.WaitFor(() => Dialog() != null, 30, "the dialog");
            MainWindow.Ui(() =>
            {
                Form dialog = Dialog();
                // A TreeView marks the folder dialog, whose SelectedPath is set by reflection;
                // otherwise the path is typed into the file dialog's one plain ComboBox of
                // DropDown style.
                Control tree = dialog.Controls.Cast<Control>().FirstOrDefault(c => c is TreeView);
                if (tree != null)
                    tree.GetType().GetProperty("SelectedPath", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(tree, path);
                else
                    dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                // Single fails unless exactly one button reads OK or Open.
                dialog.Controls.OfType<Button>().Single(b => b.Text == "OK" || b.Text == "Open").PerformClick();
            });
        }

        static string Written(MainWindow window, string folder, string extension)
        {
            // Waits up to 30 s for a message, then requires exactly one, carrying the completion
            // text, and exactly one file with the shop prefix and the extension.
            window.WaitFor(() => window.Messages.Any(), 30, "the export's message");
            Assert.Contains("ファイルへの出力が完了しました。", window.Messages.Single());
            return Directory.GetFiles(folder, "Amazon_*" + extension).Single();
        }

        [Fact]
        public void ExcelOnTheDesktopHoldsTheVisibleColumnsWithDatesAndNumbers()
        {
            using (var window = new MainWindow())
            {
                Fill(window);
                Click(window, "btnCaptureMap");
                string path = Written(window, desktop, ".xlsx");
                ISheet sheet;
                using (var stream = File.OpenRead(path))
                    sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                // Row 0 holds the header texts; their positions locate each column in the checks
                // below.
                var headers = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
                // The header must list the grid's visible columns in grid order, so hidden columns
                // are not written.
                Assert.Equal(MainWindow.Ui(() => window.Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToList()), headers);
                // Three physical rows: the header plus the two orders.
                Assert.Equal(3, sheet.PhysicalNumberOfRows);
                IRow row = sheet.GetRow(1);
                // DateCellValue returning the date shows the order date was stored as a date cell,
                // not as text.
                Assert.Equal(new DateTime(2024, 3, 5), row.GetCell(headers.IndexOf("注文日")).DateCellValue);
                Assert.Equal("250-0000001", row.GetCell(headers.IndexOf("注文番号")).StringCellValue);
                Assert.Equal("本, 上巻", row.GetCell(headers.IndexOf("商品名")).StringCellValue);
                Assert.Equal(1980, row.GetCell(headers.IndexOf("小計")).NumericCellValue);
                Assert.Equal(2180, row.GetCell(headers.IndexOf("請求金額")).NumericCellValue);
                Assert.Equal(120, sheet.GetRow(2).GetCell(headers.IndexOf("請求金額")).NumericCellValue);
            }
        }

        [Fact]
        public void CsvInThePickedFolderQuotesWhatNeedsIt()
        {
            // chkDeskTop is off in this test, so the folder dialog asks and this subfolder with a
            // Japanese name is picked.
            string folder = Directory.CreateDirectory(Path.Combine(desktop, "出力")).FullName;
            using (var window = new MainWindow())
            {
                Fill(window);
                Click(window, "btnCaptureMap", "optCsv", false);
                Pick(window, folder);
                string path = Written(window, folder, ".csv");
                // The file must begin with the UTF-8 byte order mark.
                Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, File.ReadAllBytes(path).Take(3));
                // The No column stays empty because Fill sets no number; the date is written as
                // yyyy/MM/dd, 1980.0 as 1980, the comma name is quoted, and "ペン" becomes """ペン"""
                // with its quotes doubled.
                Assert.Equal(new[]
                {
                    "No,注文日,注文番号,買物種類,商品名,単価,数量,小計,税別,消費税,送料,利用ポイント,ギフト券,PayPay利用,割引種類,割引額,請求金額,決済手数料,支払方法,請求日,カード番号の一部,配送会社,追跡番号,到着日,発送先",
                    ",2024/03/05,250-0000001,,\"本, 上巻\",,,1980,,,,,,,,,2180,,,,,,,,",
                    ",2024/04/01,250-0000002,,\"\"\"ペン\"\"\",,,120,,,,,,,,,120,,,,,,,,",
                }, File.ReadAllLines(path, Encoding.UTF8));
            }
        }

        [Fact]
        public void SpreadsheetNeedsTheClientSecretsThenHoldsTheGridWithAFrozenHeader()
        {
            string sheets = Path.Combine(desktop, "sheets");
            Environment.SetEnvironmentVariable("GOOGLE_SHEETS_DIR", sheets);
            // client_secrets.json is looked for beside the test binaries; the first click runs
            // before it exists.
            string secrets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "client_secrets.json");
            using (var window = new MainWindow())
            {
                Fill(window);
                Click(window, "btnCaptureMap", "optSpread");
                window.WaitFor(() => window.Messages.Any(), 30, "the missing secrets' message");
                Assert.Contains("client_secrets.json が見つかりません。", window.Messages[0]);
                // Without the secrets the export stops before creating the sheets folder.
                Assert.False(Directory.Exists(sheets));

                // A minimal installed-app secrets file; finally deletes it so later tests find it
                // missing again.
                File.WriteAllText(secrets, "{\"installed\": {\"client_id\": \"id\", \"client_secret\": \"secret\"}}");
                try
                {
                    Click(window, "btnCaptureMap", "optSpread");
                    // Two messages: the earlier missing-secrets one plus this export's.
                    window.WaitFor(() => window.Messages.Count == 2, 30, "the export's message");
                }
                finally
                {
                    File.Delete(secrets);
                }
                Assert.Contains("スプレッドシートへの出力が完了しました。", window.Messages[1]);
                // Exactly one JSON record must be written; its Title, FrozenRowCount and Values
                // are checked.
                JObject sheet = JObject.Parse(File.ReadAllText(Directory.GetFiles(sheets, "*.json").Single()));
                Assert.StartsWith("Amazon_", (string)sheet["Title"]);
                Assert.Equal(1, (int)sheet["FrozenRowCount"]);
                var values = sheet["Values"].Select(r => r.Select(c => (string)c).ToList()).ToList();
                Assert.Equal(3, values.Count);
                int date = values[0].IndexOf("注文日"), name = values[0].IndexOf("商品名"), billed = values[0].IndexOf("請求金額");
                // Values come back as strings: the date as 2024/03/05 and 2180.0 as "2180".
                Assert.Equal(new[] { "2024/03/05", "本, 上巻", "2180" }, new[] { values[1][date], values[1][name], values[1][billed] });
                Assert.Equal(new[] { "2024/04/01", "\"ペン\"", "120" }, new[] { values[2][date], values[2][name], values[2][billed] });
            }
        }

        [Fact]
        public void FromCsvReadsWhatToCsvWrote()
        {
            using (var window = new MainWindow())
            {
                Fill(window);
                // Captures each row's visible cell values before the export, for comparison after
                // the read-back.
                object[][] before = MainWindow.Ui(() => window.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible).Select(c => c.Value).ToArray()).ToArray());
                Click(window, "button3");
                string path = Written(window, desktop, ".csv");
                // Clearing the grid means any rows seen afterwards came from the file.
                MainWindow.Ui(() => window.Grid.Rows.Clear());

                Click(window, "button4");
                Pick(window, path);
                window.WaitFor(() => window.Grid.Rows.Count == 2, 30, "the rows read back");
                object[][] after = MainWindow.Ui(() => window.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible).Select(c => c.Value).ToArray()).ToArray());
                // Assert.Equal compares the cells with Equals, so the dates and amounts must come
                // back as DateTime and double, not as text.
                Assert.Equal(before, after);
                // The billed total after reading is 2180 + 120 = 2300, shown with a group
                // separator.
                Assert.Equal("2,300", MainWindow.Ui(() => window.Find<Control>("num請求金額").Text));
            }
        }
    }
}
