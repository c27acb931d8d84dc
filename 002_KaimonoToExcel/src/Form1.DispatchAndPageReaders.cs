/*
 * Drives the WebView2 control webB through the steps of reading a shop's order history. The copy
 * helpers select and copy the whole page to the clipboard. GotoAmazon navigates and waits for an
 * Amazon address. The readers fill the shared fields pageHtml and bodyHtml, or return the body
 * text, from script results. RunAggregate checks the button state and page readiness, handles a
 * sign-in page, and then hands off to one per-shop routine chosen by substring tests on
 * cboComp.Text, where the first matching branch wins.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace KaimonoToExcel
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Each pass waits 200 ms between SelectAll and Copy and 500 ms after Copy, so three passes
        /// take about 2.1 seconds plus script time.
        /// </summary>
        private async Task CopyPageThreeTimesAsync()
        {
            for (int i = 0; i < 3; i++)
            {
                await webB.ExecuteScriptAsync("document.execCommand(\"SelectAll\")");
                await Task.Delay(200);
                await webB.ExecuteScriptAsync("document.execCommand(\"Copy\")");
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// The 300 ms pause comes after Copy, before the method returns to its caller.
        /// </summary>
        private async Task CopyPageTextAsync()
        {
            await webB.ExecuteScriptAsync("document.execCommand(\"SelectAll\")");
            await webB.ExecuteScriptAsync("document.execCommand(\"Copy\")");
            await Task.Delay(300);
        }
        private async Task CopyPageTextAndSleepAsync(int sleepMilliseconds)
        {
            await webB.ExecuteScriptAsync("document.execCommand(\"SelectAll\")");
            await webB.ExecuteScriptAsync("document.execCommand(\"Copy\")");
            // Thread.Sleep blocks the calling thread for sleepMilliseconds after the copy,
            // unlike Task.Delay.
            Thread.Sleep(sleepMilliseconds);
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, and callers cannot
        /// await its completion or catch its exceptions.
        /// </summary>
        private async void GotoAmazon(string url)
        {
            webB.CoreWebView2.Navigate(url);
            bool onAmazon = false;
            await Task.Run(() =>
            {
                // Checks the address up to 1000 times at 10 ms apart, about 10 seconds. If it
                // never starts with the Amazon address, the zoom below is skipped.
                for (int attempt = 1; attempt <= 1000; attempt++)
                {
                    if (webB.Source.ToString().StartsWith("https://www.amazon.co.jp/"))
                    {
                        onAmazon = true;
                        break;
                    }
                    Thread.Sleep(10);
                }
            });
            if (onAmazon)
            {
                // The inner catch swallows script failures, so the loop repeats only while
                // Application.DoEvents itself throws.
                while (true)
                {
                    try
                    {
                        Application.DoEvents();
                        try
                        { await webB.CoreWebView2.ExecuteScriptAsync("document.body.style.zoom = 1.2;"); } catch { }
                        break;
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Async void, so callers continue as soon as the first await yields.
        /// </summary>
        private async void RunAggregate()
        {
            await PrepareWebViewAsync();
            // A page without 注文履歴 hides and unchecks chkQ before the rest of the run.
            if (pageHtml.IndexOf("注文履歴") == -1)
            {
                chkQ.Visible = false;
                chkQ.Checked = false;
            }
            // The run continues only while the button reads 処理中. Any other text just returns focus
            // to the button.
            if (btnGetList.Text != "処理中")
            {
                btnGetList.Focus();
                return;
            }
            stopRequested = false;
            ResetProcessingState();
            if (!await IsPageReadyAsync())
            {
                FinishProcessing();
                return;
            }
            skipRequested = false;
            string source = webB.Source.ToString();
            string completedPath = "mypage/purchases/completed";
            string purchasesPath = "mypage/purchases";
            // These are two separate tests because a URL ending in purchases/completed does not
            // end in mypage/purchases. Either one adds a 3 second wait.
            if (source.EndsWith(completedPath) || source.EndsWith(purchasesPath))
            {
                await Task.Delay(3000);
            }
            currentUrl = source;

            processingStarted = true;
            // On a sign-in page of a shop whose form AutoLoginAsync fills, the step is the sign-in;
            // the page it leads to is the next step. A declined sign-in ends the run.
            if (pageHtml.IndexOf("type=\"password\"") >= 0 && Array.Exists(new[] { "Amazon", "楽天", "ヨドバシ", "ビックカメラ", "モノタロウ" }, shop => cboComp.Text.Contains(shop)))
            {
                if (!await AutoLoginAsync())
                {
                    FinishProcessing();
                }
                return;
            }
            // Branch order decides ties. For example, a name that starts with dショッピング goes to
            // D_shopping_Syori even if it also contains サンプル百貨店. Any name whose lowercase form
            // contains au stops at the au branch, so later branches see only names without it.
            if (cboComp.Text.ToLower().IndexOf("amazon") >= 0)
            {
                await Amazon_URL_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("ヤフオク") >= 0)
            {
                Yahoauction_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("yahoo") >= 0 && cboComp.Text.ToLower().IndexOf("ショッピング") >= 0)
            {
                Yahoo_Shopping_Syori();
            }
            else if (cboComp.Text == "楽天市場")
            {
                await Rakuten_URL_Syori();
            }
            else if (cboComp.Text.IndexOf("ヨドバシ") >= 0)
            {
                YodobashiCamera_Syori();
            }
            else if (cboComp.Text.IndexOf("ポンパレ") >= 0)
            {
                PonPare_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("au") >= 0)
            {
                Au_PAY_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("qoo") >= 0)
            {
                Qoo10_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("ntt-x") >= 0)
            {
                NTT_X_STORE__Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("くまポン") >= 0)
            {
                Kumapon_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("メルカリ") >= 0)
            {
                await Mercari_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("ビックカメラ") >= 0)
            {
                Biccamera_Syori();
            }
            else if (cboComp.Text.ToLower().StartsWith("dショッピング"))
            {
                D_shopping_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("サンプル百貨店") >= 0 &&
               cboComp.Text.ToLower().IndexOf("dショッピング") >= 0)
            {
                Sample_Hyakkaten_ddepartment_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("サンプル百貨店") >= 0)
            {
                Sample_Hyakkaten_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("モノタロウ") >= 0)
            {
                Monotaro_Syori();
            }
            else if (cboComp.Text.IndexOf("ひかりTVショッピング") >= 0)
            {
                Hikari_TV_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("ラクマ") >= 0)
            {
                Rakuma_Syori();
            }
            else if (cboComp.Text.ToLower().IndexOf("タワー") >= 0)
            {
                TowerRecords_Syori();
            }
            // Runs after the chosen routine returns or reaches its first await. Branches called
            // without await may still be working at this point.
            if (autoStart)//自動起動
            {
                btnGetList.Focus();
            }
        }
        /// <summary>
        /// Polls once a second with no upper bound until the page holds 注文履歴 (the script returns
        /// the JSON literal true), then reads the whole document.
        /// </summary>
        private async Task WaitForOrderHistoryHtmlAsync()
        {
            bool found = false;
            while (!found)
            {
                // ExecuteScriptAsync returns the result as JSON, so a boolean true comes back as
                // the text "true".
                found = await webB.ExecuteScriptAsync("document.documentElement.outerHTML.indexOf('注文履歴') >= 0;") == "true";
                if (!found)
                {
                    await Task.Delay(1000);
                }
            }
            pageHtml = await webB.ExecuteScriptAsync("document.documentElement.outerHTML;");
            pageHtml = Regex.Unescape(pageHtml);
        }
        private async Task RefreshPageHtmlAsync()
        {
            // Reads the page the same way as WaitForOrderHistoryHtmlAsync but without waiting, so
            // pageHtml reflects whatever is loaded right now.
            pageHtml = await webB.ExecuteScriptAsync("document.documentElement.outerHTML;");
            pageHtml = Regex.Unescape(pageHtml);
        }
        /// <summary>
        /// Returns an empty string on an empty or null script result, or on any exception.
        /// Otherwise it strips the JSON quotes and then unescapes, so the text has no surrounding
        /// quotes.
        /// </summary>
        private async Task<string> GetBodyTextAsync()
        {
            try
            {
                string innerText = await webB.ExecuteScriptAsync("document.body.innerText");
                if (string.IsNullOrEmpty(innerText) || innerText == "null") return "";
                if (innerText.StartsWith("\"") && innerText.EndsWith("\""))
                {
                    innerText = innerText.Substring(1, innerText.Length - 2);
                    innerText = Regex.Unescape(innerText);
                }
                return innerText;
            }
            catch { return "";  }
        }
        private async Task ReadBodyHtmlAsync()
        {
            // Uses the same JSON-literal format as pageHtml, so bodyHtml also keeps its enclosing
            // quote marks.
            bodyHtml = await webB.ExecuteScriptAsync("document.querySelector('body').innerHTML;");
            bodyHtml = Regex.Unescape(bodyHtml);
        }
    }
}
