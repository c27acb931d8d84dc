/*
 * Covers the shop sign-in dialog and the cache-profile screen. Page state is read by running
 * scripts in the WebView2 control through ExecuteScriptAsync, whose answers come back
 * JSON-encoded, so string answers are compared with their quotes. The sign-in tests find FormLogin
 * by type name and fill its boxes; the cache tests create profile folders beside the test
 * binaries, open FormSetting through btnClr, and check both its grid and the folders on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    /// <summary>Issue 16: the shop sign-in dialog and the cache-profile screen.</summary>
    public class LoginAndCacheTests
    {
        /// <summary>
        /// First open form with that type name, visible or not; null when none.
        /// </summary>
        static Form Open(string type) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type);

        /// <summary>
        /// Searches all children; Single fails if the name is missing or repeated.
        /// </summary>
        static Control In(Form form, string name) => form.Controls.Find(name, true).Single();

        // The page's answer to the script (as JSON), asked from the test's thread while the UI thread runs on.
        static string Script(Control webB, string script) =>
            MainWindow.Ui(() => (Task<string>)webB.GetType().GetMethod("ExecuteScriptAsync").Invoke(webB, new object[] { script })).Result;

        /// <summary>
        /// Polls every 200 ms for up to 60 s, comparing the whole JSON answer.
        /// </summary>
        static void WaitForPage(Control webB, string script, string answer, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (Script(webB, script) != answer)
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                System.Threading.Thread.Sleep(200);
            }
        }

        [Fact]
        public void ASignInPageAsksOnceAndIsFilledFromTheStoredLoginAfterwards()
        {
            using (var window = new MainWindow())
            {
                var webB = window.Find<Control>("webB");
                window.WaitFor(() => window.Find<ComboBox>("cboComp").Text == "Amazon", 60, "the browser");
                MainWindow.Ui(() => webB.GetType().GetProperty("Source").SetValue(webB, new Uri("https://www.amazon.co.jp/ap/signin")));
                // The answer is "complete" only once the page has loaded and the email box is
                // still empty.
                WaitForPage(webB, "document.readyState + ap_email.value", "\"complete\"", "the sign-in page");
                var button = window.Find<Button>("btnGetList");
                // Clicking the run button on the sign-in page is expected to open the sign-in
                // dialog, because no login is stored yet.
                MainWindow.Ui(() => button.PerformClick());

                // The empty login asks: the dialog's id and password go into the page, which is sent.
                window.WaitFor(() => Open("FormLogin")?.Visible == true, 60, "the sign-in dialog");
                MainWindow.Ui(() =>
                {
                    Form login = Open("FormLogin");
                    Assert.Equal("Amazon - ログイン画面", login.Text);
                    In(login, "txtID").Text = "taro@example.jp";
                    // The password holds a single and a double quote, to check how it is carried
                    // into the page.
                    In(login, "txtPass").Text = "p'w\"1";
                    ((Button)In(login, "cmdログイン")).PerformClick();
                });
                window.WaitFor(() => window.Url.Contains("?"), 60, "the page the sign-in leads to");
                // In the URL the submitted page leads to, the email's @ is percent-encoded as %40,
                // and the password appears as typed.
                Assert.Equal("https://www.amazon.co.jp/ap/signin?email=taro%40example.jp&password=p'w\"1", window.Url);

                // That page asks again: the stored login fills it without the dialog, and it waits for the typed characters.
                WaitForPage(webB, "ap_email.value", "\"taro@example.jp\"", "the id filled from the stored login");
                // The JSON answer escapes the double quote as \", hence the backslash in the
                // expected text.
                Assert.Equal("\"p'w\\\"1\"", Script(webB, "document.getElementById('ap-credential-autofill-hint').value"));
                // No dialog opens the second time.
                Assert.Null(MainWindow.Ui(() => Open("FormLogin")));
                Assert.Equal("https://www.amazon.co.jp/ap/signin?email=taro%40example.jp&password=p'w\"1", window.Url);
            }
        }

        [Fact]
        public void AKeyTypedSignInSendsTheDialogsLoginAndTheRunReadsTheOrders()
        {
            using (var window = new MainWindow())
            {
                // Keys go to the window that has the keyboard focus: a window manager would give it on a click.
                System.Diagnostics.Process.Start("xdotool", "windowfocus --sync " + MainWindow.Ui(() => window.Form.Handle)).WaitForExit();
                // Run blocks until the run ends, so it goes on a pool thread while this thread
                // answers the dialog.
                var run = Task.Run(() => window.Run("モノタロウ", "https://www.monotaro.com/order-history/", new DateTime(2024, 1, 10), new DateTime(2024, 12, 20), 120, "https://www.monotaro.com/login/"));
                window.WaitFor(() => Open("FormLogin")?.Visible == true, 60, "the sign-in dialog");
                MainWindow.Ui(() =>
                {
                    Form login = Open("FormLogin");
                    In(login, "txtID").Text = "taro-1";
                    In(login, "txtPass").Text = "Pass-2024";
                    ((Button)In(login, "cmdログイン")).PerformClick();
                });
                // Wait rethrows any failure from Run, wrapped in an AggregateException.
                run.Wait();
                Assert.Equal(4, MainWindow.Ui(() => window.Grid.Rows.Count));
            }
        }

        /// <summary>
        /// Each row becomes [clear date, name], sorted by the date text.
        /// </summary>
        static string[][] Profiles(Form setting) =>
            ((DataGridView)In(setting, "dgv")).Rows.Cast<DataGridViewRow>().Select(r => new[] { Convert.ToString(r.Cells["キャッシュクリア日"].Value), Convert.ToString(r.Cells["キャッシュ名"].Value) }).OrderBy(r => r[0]).ToArray();

        static void Choose(Form setting, string date)
        {
            var dgv = (DataGridView)In(setting, "dgv");
            // Makes the unique row with that date current; Single fails if there is none or
            // several.
            dgv.CurrentCell = dgv[0, dgv.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToString(r.Cells["キャッシュクリア日"].Value) == date).Index];
        }

        static Form OpenCacheScreen(MainWindow window)
        {
            window.WaitFor(() => window.Find<ComboBox>("cboComp").Text == "Amazon", 60, "the browser");
            var btnClr = window.Find<Button>("btnClr");
            // BeginInvoke keeps the cache screen from blocking Ui if it opens modally.
            MainWindow.Ui(() => window.Form.BeginInvoke(new Action(() => btnClr.PerformClick())));
            window.WaitFor(() => Open("FormSetting") != null, 30, "the cache screen");
            return MainWindow.Ui(() => Open("FormSetting"));
        }

        [Fact]
        public void TheCacheScreenListsRenamesAndDeletesTheKeptProfiles()
        {
            // The program works beside its exe, where the browser keeps its user data.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The folder suffix yyyyMMddHHmm is listed as a date: 202401011230 shows as 2024/01/01
            // 12:30.
            string kept1 = "KaimonoToExcel.exe.WebView2/EBWebView.202401011230", kept2 = "KaimonoToExcel.exe.WebView2/EBWebView.202402021545";
            Directory.CreateDirectory(kept1);
            Directory.CreateDirectory(kept2);
            // pao.txt holds the profile's name in Shift_JIS; kept2 has no such file, so its name
            // is listed empty.
            File.WriteAllText(kept1 + "/pao.txt", "買い物用\r\n", Encoding.GetEncoding("Shift_JIS"));
            try
            {
                using (var window = new MainWindow())
                {
                    Form setting = OpenCacheScreen(window);
                    MainWindow.Ui(() =>
                    {
                        // The screen also lists a row for the cache in use, with no name.
                        Assert.Equal(new[] { new[] { "2024/01/01 12:30", "買い物用" }, new[] { "2024/02/02 15:45", "" }, new[] { "現在のキャッシュ", "" } }, Profiles(setting));

                        Choose(setting, "2024/02/02 15:45");
                        In(setting, "txtName").Text = "仕事用";
                        ((Button)In(setting, "button2")).PerformClick();
                        // button2 renames the chosen profile by writing the name plus a newline to
                        // its pao.txt.
                        Assert.Equal("仕事用" + Environment.NewLine, File.ReadAllText(kept2 + "/pao.txt", Encoding.GetEncoding("Shift_JIS")));

                        Choose(setting, "現在のキャッシュ");
                        ((Button)In(setting, "button4")).PerformClick();
                        Choose(setting, "2024/01/01 12:30");
                        ((Button)In(setting, "button4")).PerformClick();
                        Assert.Equal(new[] { new[] { "2024/02/02 15:45", "仕事用" }, new[] { "現在のキャッシュ", "" } }, Profiles(setting));
                        setting.Close();
                    });
                    Assert.False(Directory.Exists(kept1));
                    // The cache in use stays on disk.
                    Assert.True(Directory.Exists("KaimonoToExcel.exe.WebView2/EBWebView"));
                    Assert.Contains("現在使用中のキャッシュは物理削除できません。", window.Messages[0]);
                    Assert.Contains("選択行のキャッシュ履歴情報を削除します。", window.Messages[1]);
                }
            }
            finally
            {
                // Deletes whatever profile folders remain, pass or fail.
                foreach (string kept in new[] { kept1, kept2 }.Where(Directory.Exists))
                    Directory.Delete(kept, true);
            }
        }

        [Fact]
        public void TheCacheScreenOpensEmptyBeforeTheBrowserHasACache()
        {
            // A folder with no browser data, so the screen lists no rows, not even the cache in
            // use.
            string empty = Path.Combine(Path.GetTempPath(), "KaimonoToExcel.Tests.NoCache");
            Directory.CreateDirectory(empty);
            Directory.SetCurrentDirectory(empty);
            try
            {
                using (var window = new MainWindow())
                {
                    Form setting = OpenCacheScreen(window);
                    MainWindow.Ui(() =>
                    {
                        Assert.Empty(Profiles(setting));
                        setting.Close();
                    });
                }
            }
            finally
            {
                // The working directory goes back beside the binaries, for later tests that use
                // relative paths.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                // A non-recursive delete, so it throws if anything was left inside.
                Directory.Delete(empty);
            }
        }
    }
}
