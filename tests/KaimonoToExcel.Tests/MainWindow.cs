using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// One UI thread and one browser serve all tests, one window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KaimonoToExcel.Tests
{
    /// <summary>
    /// Drives the program's main window on one UI thread, with pages served by the browser
    /// stand-in from the pages folder beside the tests. Message boxes the program shows are
    /// answered with OK and their texts kept.
    /// </summary>
    public sealed class MainWindow : IDisposable
    {
        static readonly Control marshal = StartUiThread();
        public readonly Form Form;
        public readonly List<string> Messages = new List<string>();

        static Control StartUiThread()
        {
            Environment.SetEnvironmentVariable("WEBVIEW2_PAGES", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pages"));
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static T Ui<T>(Func<T> f) => (T)marshal.Invoke(f);
        public static void Ui(Action a) => marshal.Invoke(a);

        public MainWindow()
        {
            Form = Ui(() =>
            {
                var form = new Form1();
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) => AnswerMessageBoxes();
                timer.Start();
                form.FormClosed += (s, e) => timer.Dispose();
                form.Show();
                return (Form)form;
            });
        }

        void AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // Mono's box draws its text itself: it is kept in the box's msgbox_text.
                string text = Convert.ToString(box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box));
                Messages.Add(string.Join(" ", new[] { text }.Concat(box.Controls.Cast<Control>().Select(c => c.Text)).Concat(new[] { box.Text })));
                box.DialogResult = DialogResult.OK;
                box.Close();
            }
        }

        public T Find<T>(string name) where T : Control => Ui(() => (T)Form.Controls.Find(name, true).Single());

        public string Url => Ui(() => Find<Control>("webB").GetType().GetProperty("Source").GetValue(Find<Control>("webB"))?.ToString() ?? "");

        public DataGridView Grid => Find<DataGridView>("dgv");

        /// <summary>Waits until the condition holds on the UI thread, failing after the timeout.</summary>
        public void WaitFor(Func<bool> condition, int seconds, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Ui(condition))
            {
                if (DateTime.Now >= end)
                    Assert.True(false, "timed out waiting for " + what + "; messages: " + Ui(() => string.Join(" | ", Messages)));
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Chooses the shop, waits for its start page (then the sign-in page, when one is given), sets the period
        /// and runs 購入履歴取得 to its end.
        /// </summary>
        public void Run(string shop, string startUrl, DateTime from, DateTime to, int seconds = 120, string signIn = null)
        {
            WaitFor(() => Find<ComboBox>("cboComp").SelectedIndex >= 0, 60, "the browser (the first shop is chosen once it is ready)");
            // The start page counts as there once its load has completed: a run started before would
            // be started again by that completion.
            var web = Find<Microsoft.Web.WebView2.WinForms.WebView2>("webB");
            bool loaded = false;
            EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs> done = (s, e) => loaded |= Url.StartsWith(startUrl);
            Ui(() =>
            {
                web.CoreWebView2.NavigationCompleted += done;
                var dtFrom = Find<DateTimePicker>("dtFrom");
                var dtTo = Find<DateTimePicker>("dtTo");
                dtFrom.Value = new DateTime(from.Year, from.Month, 1);
                dtTo.Value = new DateTime(to.Year, to.Month, 1);
                Find<ComboBox>("cboDay1").SelectedIndex = from.Day - 1;
                Find<ComboBox>("cboDay2").SelectedIndex = to.Day - 1;
                var shops = Find<ComboBox>("cboComp");
                if ((string)shops.SelectedItem == shop)
                {
                    shops.SelectedIndex = -1; // choosing the shop again loads its start page again
                }
                shops.SelectedItem = shop;
            });
            WaitFor(() => loaded, 60, "the start page " + startUrl);
            if (signIn != null)
            {
                loaded = false;
                startUrl = signIn;
                Ui(() => web.Source = new Uri(signIn));
                WaitFor(() => loaded, 60, "the sign-in page " + signIn);
            }
            Ui(() => web.CoreWebView2.NavigationCompleted -= done);
            Thread.Sleep(1000);
            var button = Find<Button>("btnGetList");
            Ui(() => button.PerformClick());
            WaitFor(() => button.Text != "処理中", seconds, "the end of the run");
        }

        public string Cell(string column, int row) => Ui(() => Convert.ToString(Grid[column, row].Value));

        /// <summary>The row's cells in the given columns, joined by spaces.</summary>
        public string Row(int row, params string[] columns) => string.Join(" ", columns.Select(c => Cell(c, row)));

        public void Dispose()
        {
            Ui(() => Form.Close());
        }
    }
}
