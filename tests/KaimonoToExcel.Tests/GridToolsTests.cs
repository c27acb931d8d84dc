/*
 * Exercises the grid's filter, totals, sort, row colours, column toggles, picture pane and row
 * double-click, and the window's own buttons, on three rows of which the first two share an order
 * number. Open waits for the shop and the browser's first page, Fill writes the Rows table into
 * the named Columns, and Shown reports which row indexes a filter leaves visible. Buttons are
 * clicked synchronously through Ui, and protected On handlers are raised by reflection where no
 * public trigger exists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    /// <summary>
    /// The grid's tools and the main window's buttons, on a grid holding two orders (the first one of two rows).
    /// </summary>
    public class GridToolsTests
    {
        /// <summary>
        /// Column names pair index by index with each entry of Rows, so a new column needs a value
        /// in every row.
        /// </summary>
        static readonly string[] Columns = { "No", "注文日", "注文番号", "商品名", "小計", "配送料_手数料", "利用ポイント", "ギフト券", "割引", "割引種類", "請求金額", "支払方法", "カード番号の一部", "追跡番号", "ItemUrl", "ImageUrl", "領収証URL" };
        /// <summary>
        /// Receipt sits in the second row's receipt column and Picture in the third row's image
        /// column; the tests expect the browser and the picture pane to show exactly these.
        /// </summary>
        const string Receipt = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=249-0000001-0000001";
        const string Picture = "https://m.media-amazon.com/images/I/kindle.jpg";
        /// <summary>
        /// Row 0 has only 小計 1000 and an item URL; row 1 carries shipping 300, points 200, discount
        /// 100 and billed 1500; row 2 carries gift 300 and billed 800.
        /// </summary>
        static readonly object[][] Rows =
        {
            new object[] { "00000001", "2024/03/05", "249-0000001-0000001", "USBケーブル Type-C", 1000, null, null, null, null, "タイムセール", null, null, null, null, "https://www.amazon.co.jp/dp/B000000001", null, null },
            new object[] { "00000002", "2024/03/05", "249-0000001-0000001", "マウス", 500, 300, 200, 0, 100, "クーポン", 1500, "Visa", "1234", "1234-5678-9012", null, null, Receipt },
            new object[] { "00000003", "2024/04/10", "D01-0000002-0000002", "Kindle本", 800, 0, 0, 300, 0, "定期便", 800, "Amazonギフト券", "", null, null, Picture, null },
        };

        static MainWindow Open()
        {
            var window = new MainWindow();
            // Waits for both the shop and a loaded shop page, so no filter runs before the browser
            // is ready.
            window.WaitFor(() => window.Find<ComboBox>("cboComp").Text == "Amazon" && window.Url.StartsWith("https://www.amazon.co.jp/"), 60, "the browser");
            return window;
        }

        static void Fill(MainWindow window) => MainWindow.Ui(() =>
        {
            // Adds all rows in one call, then sets each cell by column name and row index.
            window.Grid.Rows.Add(Rows.Length);
            for (int r = 0; r < Rows.Length; r++)
                for (int c = 0; c < Columns.Length; c++)
                    window.Grid[Columns[c], r].Value = Rows[r][c];
        });

        /// <summary>
        /// Comma-joined indexes of the visible rows, or "" when none are visible.
        /// </summary>
        static string Shown(MainWindow window) => MainWindow.Ui(() => string.Join(",", window.Grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Index)));

        /// <summary>
        /// A message box the handler shows runs its own loop, where MainWindow's timer answers it,
        /// so the synchronous call still returns.
        /// </summary>
        static void Click(MainWindow window, string button) => MainWindow.Ui(() => window.Find<Button>(button).PerformClick());

        /// <summary>
        /// Looks up the control's non-public instance method by name and invokes it with the args,
        /// as if the event had happened.
        /// </summary>
        static void Raise(object control, string method, EventArgs args) =>
            MainWindow.Ui(() => control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args }));

        static string Total(MainWindow window, string box) => MainWindow.Ui(() => window.Find<TextBox>(box).Text);

        /// <summary>
        /// Formats with the current culture's group separator, the form expected in the total
        /// boxes.
        /// </summary>
        static string N0(double value) => value.ToString("N0");

        [Fact]
        public void TheFilterKeysPickTheirRowsAndTheTotalsFollowTheShownRows()
        {
            using (var window = Open())
            {
                var key1 = window.Find<ComboBox>("cbo検索");
                var key2 = window.Find<ComboBox>("cbo検索2");
                var free = window.Find<ComboBox>("cbo無料");
                // Sets both keys and the free choice, clicks the filter button and returns the
                // visible rows.
                string Filter(string first, string second = "", int freeIndex = 0)
                {
                    MainWindow.Ui(() => { key1.Text = first; key2.Text = second; free.SelectedIndex = freeIndex; });
                    Click(window, "btn絞り込み");
                    return Shown(window);
                }

                // On an empty grid the filter shows nothing and the billed total reads 0.
                Assert.Equal("", Filter(""));
                Assert.Equal("0", Total(window, "num請求金額"));
                Fill(window);
                Assert.Equal("0,1,2", Filter(""));
                Assert.Equal("0,1", Filter("販売価格以下で支払(ポイントや割引等利用)"));
                // Row 1 is the only one with points (200), and the totals then follow that row
                // alone: 500 and 1500.
                Assert.Equal("1", Filter("ポイント利用で購入"));
                Assert.Equal(N0(500), Total(window, "num小計"));
                Assert.Equal(N0(1500), Total(window, "num請求金額"));
                // Row 2 is the only one with a gift amount (300).
                Assert.Equal("2", Filter("ギフト券利用で購入"));
                Assert.Equal("1", Filter("割引利用で購入"));
                Assert.Equal("1", Filter("クーポン利用で購入"));
                // Row 0 is the only one whose 割引種類 is タイムセール.
                Assert.Equal("0", Filter("セール時購入"));
                Assert.Equal("2", Filter("定期便購入"));
                Assert.Equal("2", Filter("デジタル販売製品(KINDLE書籍/Amazonアプリ)"));
                Assert.Equal("0,1", Filter("デジタル販売製品以外"));
                Assert.Equal("1", Filter("追跡番号有り"));
                // "type-C" finds "Type-C", so the match ignores case.
                Assert.Equal("0", Filter("type-C"));
                // An ideographic space separates two words, and row 1 holds both: Visa and 1234.
                Assert.Equal("1", Filter("visa\u30001234"));
                // Each word must appear in the same row; USB is in row 0 and マウス in row 1, so
                // nothing shows.
                Assert.Equal("", Filter("usb マウス"));
                // A row matching either key shows: マウス gives row 1, KINDLE gives row 2.
                Assert.Equal("1,2", Filter("マウス", "KINDLE"));
                Assert.Equal("0,1,2", Filter("", "", 1));
                // With row 2's billed amount set to 0, free choice 1 drops it and choice 2 keeps
                // only it.
                MainWindow.Ui(() => window.Grid["請求金額", 2].Value = 0);
                Assert.Equal("0,1", Filter("", "", 1));
                Assert.Equal("2", Filter("", "", 2));

                MainWindow.Ui(() => { key1.Text = "マウス"; free.SelectedIndex = 0; });
                // Enter in the first key box filters as the button does.
                Raise(key1, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal("1", Shown(window));

                Click(window, "btn全表示");
                Assert.Equal("0,1,2", Shown(window));
                Assert.Equal("", MainWindow.Ui(() => key1.Text));
                // All three rows count again: 小計 1000+500+800 = 2300, gift 300, and billed 1500
                // because row 2 was set to 0 above.
                Assert.Equal(new[] { N0(2300), N0(300), N0(200), N0(100), N0(300), N0(1500) },
                    new[] { "num小計", "num配送料_手数料", "num利用ポイント", "num割引", "numギフト券", "num請求金額" }.Select(b => Total(window, b)));

                // With another shop chosen, the gift filter is expected to show a message instead.
                MainWindow.Ui(() => window.Find<ComboBox>("cboComp").SelectedItem = "楽天市場");
                Filter("ギフト券利用で購入");
                Assert.Contains(window.Messages, m => m.Contains("Amazon製品以外でギフト券利用の絞り込みには対応しておりません。"));
            }
        }

        [Fact]
        public void TheGridSortsColoursTogglesColumnsShowsThePictureAndOpensTheRowsPage()
        {
            using (var window = Open())
            {
                Fill(window);
                var grid = window.Grid;
                string Orders() => MainWindow.Ui(() => string.Join(" ", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["No"].Value)));
                // Builds the form's private nested RowComparer with the sort order and sorts;
                // descending puts 00000003 (2024/04/10) first, while the two same-date rows keep
                // 00000001 before 00000002 in both directions.
                void Sort(SortOrder order) => MainWindow.Ui(() => grid.Sort((IComparer)Activator.CreateInstance(window.Form.GetType().GetNestedType("RowComparer", BindingFlags.NonPublic), order)));
                Sort(SortOrder.Descending);
                Assert.Equal("00000003 00000001 00000002", Orders());
                Sort(SortOrder.Ascending);
                Assert.Equal("00000001 00000002 00000003", Orders());

                Color Colour(int row) => MainWindow.Ui(() => grid.Rows[row].DefaultCellStyle.BackColor);
                Click(window, "btn全表示");
                // The two rows of the first order stay white, and the next order's row takes the
                // other colour.
                Assert.Equal(new[] { Color.White, Color.White, Color.FromArgb(211, 237, 251) }, new[] { Colour(0), Colour(1), Colour(2) });
                MainWindow.Ui(() => window.Find<CheckBox>("chk色付").Checked = false);
                Click(window, "btn全表示");
                // With chk色付 unchecked, every row is white after show-all.
                Assert.Equal(Color.White, Colour(2));

                MainWindow.Ui(() => window.Find<CheckBox>("chk追跡").Checked = false);
                // Unchecking chk追跡 hides all four shipping columns, and checking it shows them
                // again.
                Assert.False(MainWindow.Ui(() => grid.Columns["追跡番号"].Visible || grid.Columns["配送会社"].Visible || grid.Columns["到着日"].Visible || grid.Columns["発送先"].Visible));
                MainWindow.Ui(() => window.Find<CheckBox>("chk追跡").Checked = true);
                Assert.True(MainWindow.Ui(() => grid.Columns["追跡番号"].Visible && grid.Columns["発送先"].Visible));
                MainWindow.Ui(() => window.Find<CheckBox>("cbo店頭").Checked = true);
                Assert.True(MainWindow.Ui(() => grid.Columns["店頭"].Visible));

                var picture = window.Find<Control>("webPic");
                MainWindow.Ui(() => grid.CurrentCell = grid["注文日", 2]);
                // Selecting a row with an image URL shows webPic with that source; a row without
                // one hides it.
                window.WaitFor(() => picture.Visible && picture.GetType().GetProperty("Source").GetValue(picture).ToString() == Picture, 30, "the row's picture");
                MainWindow.Ui(() => grid.CurrentCell = grid["注文日", 0]);
                Assert.False(MainWindow.Ui(() => picture.Visible));

                // Hides the site pane first, so the double-click below must show it again.
                Click(window, "btnサイト情報表示");
                // Double-clicking 商品名 opens the row's item URL; double-clicking 注文番号 on row 1
                // opens its receipt URL.
                Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(grid.Columns["商品名"].Index, 0));
                Assert.Equal("https://www.amazon.co.jp/dp/B000000001", window.Url);
                Assert.True(MainWindow.Ui(() => window.Find<Control>("webB").Visible));
                Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(grid.Columns["注文番号"].Index, 1));
                Assert.Equal(Receipt, window.Url);
            }
        }

        [Fact]
        public void TheWindowsButtonsToggleTheSitePaneBlinkTheStatusAndCopeWithMissingFiles()
        {
            using (var window = Open())
            {
                var site = window.Find<Control>("webB");
                var pane = window.Find<Button>("btnサイト情報表示");
                // The first click hides the site pane and relabels the button; the second click
                // reverses both.
                Click(window, "btnサイト情報表示");
                Assert.False(MainWindow.Ui(() => site.Visible));
                Assert.Equal("サイト情報表示", MainWindow.Ui(() => pane.Text));
                Click(window, "btnサイト情報表示");
                Assert.True(MainWindow.Ui(() => site.Visible));
                Assert.Equal("サイト情報非表示", MainWindow.Ui(() => pane.Text));

                var status = window.Find<Button>("btnGetList");
                // timer1 is read from the form's private field and its OnTick raised once.
                var timer = (Timer)window.Form.GetType().GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.Form);
                Raise(timer, "OnTick", EventArgs.Empty);
                Color fore = MainWindow.Ui(() => status.ForeColor);
                // Expects each back-colour channel to be the fore colour's channel XOR 255; a
                // black fore colour gives white.
                Assert.Equal(Color.FromArgb(fore.R ^ 255, fore.G ^ 255, fore.B ^ 255), MainWindow.Ui(() => status.BackColor));

                Click(window, "btnHelp");
                // Help cannot start here, so its failure message is expected.
                Assert.Contains(window.Messages, m => m.Contains("ヘルプの起動に失敗しました。"));
                Click(window, "btnクレジットカード");
                // The credit-card button adds no message, so the help message remains the only
                // one.
                Assert.Single(window.Messages);
            }
        }
    }
}
