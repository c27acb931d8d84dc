// Stand-in for the WebView2 browser control (Microsoft.Web.WebView2.Core): the real engine needs Windows and
// the Edge runtime, so this one hands the work to Debian's headless Chromium, started by Selenium's
// ChromeDriver. Only the members the project calls are here.
//
// How it works: one Chromium per process (two cannot share a --user-data-dir, and the real control shares one
// browser per user-data folder too); every CoreWebView2 is one tab of it, driven over Selenium's DevTools
// session rather than by WebDriver commands, which act on one "current" window at a time and block. Selenium's
// own network interception (driver.Manage().Network) only covers the first tab, so the requests are caught
// with the DevTools Fetch domain on the browser target, which covers every tab, and are answered from the
// folder WEBVIEW2_PAGES (see Browser.Answer). Selenium hands DevTools events over without the tab they belong
// to: a tab's events are known by its target id (= its main frame id) and by its own binding name. Commands
// are awaited, so the UI thread keeps pumping while a script runs; events come back on the control's UI thread.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.DevTools;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        readonly WinForms.WebView2 owner;
        readonly DevToolsSession cdp;
        readonly string target, session, binding;
        bool newDocument;
        Task typing = Task.CompletedTask;

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        CoreWebView2(WinForms.WebView2 owner, DevToolsSession cdp, string target, string session)
        {
            this.owner = owner;
            this.cdp = cdp;
            this.target = target;
            this.session = session;
            binding = "webview2_" + target;
        }

        // Opens a new tab, lets it report loads, posted messages and copies, and makes window.chrome.webview.
        internal static async Task<CoreWebView2> CreateAsync(WinForms.WebView2 owner)
        {
            DevToolsSession cdp = await Task.Run(() => Browser.Open());
            string target = (await cdp.SendCommand("Target.createTarget", (string)null, new JsonObject { ["url"] = "about:blank" })).Value.GetProperty("targetId").GetString();
            string session = (await cdp.SendCommand("Target.attachToTarget", (string)null, new JsonObject { ["targetId"] = target, ["flatten"] = true })).Value.GetProperty("sessionId").GetString();
            var core = new CoreWebView2(owner, cdp, target, session);
            Browser.Event += core.OnEvent;
            await core.Send("Page.enable", new JsonObject());
            // A background tab has no focus, and Chromium lets a page copy only while it has.
            await core.Send("Emulation.setFocusEmulationEnabled", new JsonObject { ["enabled"] = true });
            await core.Send("Runtime.enable", new JsonObject());
            await core.Send("Runtime.addBinding", new JsonObject { ["name"] = core.binding });
            await core.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome = window.chrome || {};" +
                "window.chrome.webview = { postMessage: function (m) { window." + core.binding + "(JSON.stringify(m)); } };" +
                "document.addEventListener('copy', function () { window.webview2Copied = String(getSelection()); }, true);");
            return core;
        }

        Task<JsonElement?> Send(string method, JsonObject parameters) => cdp.SendCommand(method, session, parameters);

        public void Navigate(string uri)
        {
            string url = new Uri(uri).AbsoluteUri;
            owner.SetSource(url);
            _ = Send("Page.navigate", new JsonObject { ["url"] = url });
        }

        // A key the control received, pressed in the page after the keys before it (text: what it types).
        internal void Press(string key, int code, string text)
        {
            Task before = typing;
            typing = PressAsync();
            async Task PressAsync()
            {
                await before;
                try
                {
                    await Send("Input.dispatchKeyEvent", new JsonObject { ["type"] = text == "" ? "rawKeyDown" : "keyDown", ["key"] = key, ["code"] = code == 0 ? "" : key, ["windowsVirtualKeyCode"] = code, ["text"] = text });
                    await Send("Input.dispatchKeyEvent", new JsonObject { ["type"] = "keyUp", ["key"] = key, ["code"] = code == 0 ? "" : key, ["windowsVirtualKeyCode"] = code });
                }
                catch (Exception) { } // the tab was closed meanwhile
            }
        }

        // Answers the JSON of the script's completion value ("null" for none or an exception), as the real
        // control does, once the keys typed before it are in; the text a "Copy" put aside in the page goes to
        // the system clipboard.
        public async Task<string> ExecuteScriptAsync(string javaScript)
        {
            await typing;
            string expression = "(function (s) { var r, c; try { r = JSON.stringify((0, eval)(s)); } catch (e) { }" +
                " c = window.webview2Copied; window.webview2Copied = undefined; return [r === undefined ? 'null' : r, c === undefined ? null : c]; })(" +
                JsonSerializer.Serialize(javaScript) + ")";
            JsonElement answer = (await Send("Runtime.evaluate", new JsonObject { ["expression"] = expression, ["returnByValue"] = true, ["userGesture"] = true })).Value.GetProperty("result").GetProperty("value");
            string copied = answer[1].GetString();
            if (!string.IsNullOrEmpty(copied))
                owner.OnUi(() => Clipboard.SetText(copied));
            return answer[0].GetString();
        }

        public async Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript) =>
            (await Send("Page.addScriptToEvaluateOnNewDocument", new JsonObject { ["source"] = javaScript })).Value.GetProperty("identifier").GetString();

        // A finished load of a new document (none for a #fragment or pushState within it, as with the real
        // control) first takes the URL from the tab's history (right for back/forward and error pages too,
        // however the events came in), then is told on the UI thread.
        async void OnEvent(object sender, DevToolsEventReceivedEventArgs e)
        {
            JsonElement data = e.EventData;
            switch (e.DomainName + "." + e.EventName)
            {
                case "Page.navigatedWithinDocument":
                    if (data.GetProperty("frameId").GetString() == target)
                        owner.SetSource(data.GetProperty("url").GetString());
                    break;
                case "Page.frameNavigated":
                    if (data.GetProperty("frame").GetProperty("id").GetString() == target)
                        newDocument = true;
                    break;
                case "Page.frameStoppedLoading":
                    if (data.GetProperty("frameId").GetString() != target || !newDocument)
                        break;
                    newDocument = false;
                    try
                    {
                        JsonElement history = (await Send("Page.getNavigationHistory", new JsonObject())).Value;
                        owner.SetSource(history.GetProperty("entries")[history.GetProperty("currentIndex").GetInt32()].GetProperty("url").GetString());
                    }
                    catch (Exception) { return; } // the tab was closed meanwhile
                    owner.OnUi(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs()));
                    break;
                case "Runtime.bindingCalled":
                    if (data.GetProperty("name").GetString() == binding && Settings.IsWebMessageEnabled)
                    {
                        string json = data.GetProperty("payload").GetString();
                        owner.OnUi(() => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json)));
                    }
                    break;
            }
        }

        internal void Close()
        {
            Browser.Event -= OnEvent;
            Browser.Close(target);
        }
    }

    public class CoreWebView2Settings
    {
        public bool IsWebMessageEnabled { get; set; } = true;
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string json) => WebMessageAsJson = json;

        public string WebMessageAsJson { get; }

        public string TryGetWebMessageAsString()
        {
            JsonElement message = JsonDocument.Parse(WebMessageAsJson).RootElement;
            if (message.ValueKind != JsonValueKind.String)
                throw new ArgumentException("The message posted is not a string.");
            return message.GetString();
        }
    }

    // The one headless Chromium of the process, shared by every control and ended with the last of them (or
    // with the process). Every request of every tab is answered from WEBVIEW2_PAGES, none leaves the machine.
    static class Browser
    {
        static readonly object gate = new object();
        static ChromeDriver driver;
        static DevToolsSession cdp;
        static int users;

        internal static event EventHandler<DevToolsEventReceivedEventArgs> Event;

        static Browser()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Quit();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Quit();
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Quit();
        }

        internal static DevToolsSession Open()
        {
            lock (gate)
            {
                users++;
                if (driver != null)
                    return cdp;
                ChromeDriverService service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
                service.SuppressInitialDiagnosticInformation = true;
                service.HideCommandPromptWindow = true;
                var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
                options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
                    "--disable-background-networking", "--disable-component-update", "--disable-sync", "--disable-dev-shm-usage",
                    "--user-data-dir=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KaimonoToExcel.exe.WebView2", "EBWebView"));
                driver = new ChromeDriver(service, options);
                cdp = driver.GetDevToolsSession();
                cdp.DevToolsEventReceived += OnEvent;
                cdp.SendCommand("Fetch.enable", (string)null, new JsonObject { ["patterns"] = new JsonArray(new JsonObject { ["urlPattern"] = "*" }) }).Wait();
                return cdp;
            }
        }

        internal static void Close(string target)
        {
            lock (gate)
                if (--users == 0)
                    Quit();
                else
                    _ = cdp.SendCommand("Target.closeTarget", (string)null, new JsonObject { ["targetId"] = target });
        }

        static void Quit()
        {
            lock (gate)
            {
                driver?.Quit();
                driver = null;
            }
        }

        static async void OnEvent(object sender, DevToolsEventReceivedEventArgs e)
        {
            if (e.DomainName + "." + e.EventName != "Fetch.requestPaused")
            {
                Event?.Invoke(sender, e);
                return;
            }
            byte[] body = Answer(new Uri(e.EventData.GetProperty("request").GetProperty("url").GetString()), out string type);
            var answer = new JsonObject
            {
                ["requestId"] = e.EventData.GetProperty("requestId").GetString(),
                ["responseCode"] = body == null ? 404 : 200,
                ["responseHeaders"] = new JsonArray(new JsonObject { ["name"] = "Content-Type", ["value"] = type }),
                ["body"] = Convert.ToBase64String(body ?? new byte[0]),
            };
            try { await ((DevToolsSession)sender).SendCommand("Fetch.fulfillRequest", (string)null, answer); }
            catch (Exception) { } // the tab was closed meanwhile
        }

        // https://host/path?query is the file <folder>/host/path?query, else <folder>/host/path; a path that
        // ends in / names index.html there. null (404) when there is no such file.
        static byte[] Answer(Uri url, out string type)
        {
            string folder = Environment.GetEnvironmentVariable("WEBVIEW2_PAGES");
            string path = Uri.UnescapeDataString(url.AbsolutePath) + (url.AbsolutePath.EndsWith("/") ? "index.html" : "");
            type = MimeMapping.GetMimeMapping(path);
            if (type == "application/octet-stream" || type == "text/asp")
                type = "text/html"; // order pages have no extension or a server one (.jsp, .php ...)
            if (string.IsNullOrEmpty(folder))
                return null;
            string file = Path.Combine(folder, url.Host) + path;
            foreach (string name in new[] { file + url.Query, file })
                if (File.Exists(name))
                    return File.ReadAllBytes(name);
            return null;
        }
    }
}
