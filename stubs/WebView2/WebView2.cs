// Stand-in for the WebView2 browser control (Microsoft.Web.WebView2.WinForms): the real one needs Windows and
// the Edge runtime. The page runs in headless Chromium (see CoreWebView2.cs); the control itself draws nothing
// but its current URL. Only the members the project calls or the designer sets are here.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        readonly Thread uiThread = Thread.CurrentThread;
        readonly SynchronizationContext ui = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
        Task initialized;
        volatile Uri source = new Uri("about:blank");

        public Core.CoreWebView2 CoreWebView2 { get; private set; }

        public bool AllowExternalDrop { get; set; }

        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public Color DefaultBackgroundColor { get => BackColor; set => BackColor = value; }

        public double ZoomFactor { get; set; } = 1;

        // Read from any thread; setting it navigates, starting the browser first when needed.
        public Uri Source
        {
            get => source;
            set => NavigateAsync(value);
        }

        async void NavigateAsync(Uri uri)
        {
            await EnsureCoreWebView2Async();
            CoreWebView2.Navigate(uri.AbsoluteUri);
        }

        public Task EnsureCoreWebView2Async() => initialized ?? (initialized = InitializeAsync());

        async Task InitializeAsync() => CoreWebView2 = await Core.CoreWebView2.CreateAsync(this);

        public Task<string> ExecuteScriptAsync(string script) => CoreWebView2.ExecuteScriptAsync(script);

        internal void SetSource(string url)
        {
            source = new Uri(url);
            OnUi(Invalidate);
        }

        // Runs the action on the thread that made the control, at once when called there.
        internal void OnUi(Action action)
        {
            if (Thread.CurrentThread == uiThread)
                action();
            else
                ui.Post(_ => action(), null);
        }

        // Keys the control receives are typed into the page's focused element, as in a browser: Tab and Enter
        // too, which the form would otherwise take for focus moves and default buttons.
        protected override bool IsInputKey(Keys keyData) => true;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter)
                CoreWebView2?.Press(e.KeyCode.ToString(), (int)e.KeyCode, e.KeyCode == Keys.Enter ? "\r" : "");
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!char.IsControl(e.KeyChar))
                CoreWebView2?.Press(e.KeyChar.ToString(), 0, e.KeyChar.ToString());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, source.ToString(), Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                CoreWebView2?.Close();
            base.Dispose(disposing);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
