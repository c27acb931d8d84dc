using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Timers;
using System.Xml.Serialization;
using ClosedXML.Excel;
using CommunityToolkit.Maui.Storage;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using HtmlAgilityPack;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using Syncfusion.Licensing;
using Syncfusion.Maui.DataGrid;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.ViewModels;
using KaimonoToExcel.Maui.Services;
#if WINDOWS
using KaimonoToExcel.Maui.Platforms.Windows;
#endif

namespace KaimonoToExcel.Maui
{
    public partial class MainPage : ContentPage
    {
        private static readonly Color GridSelectionBackground = Color.FromArgb("#1E40AF");
        private static readonly Color GridSelectionForeground = Colors.White;
        private static readonly Color GridDefaultForeground = Color.FromArgb("#1E293B");

        // ── アカウント情報XML構造 ──
        [XmlRoot("ArrayOfUserinfo")]
        public class UserInfoArray
        {
            [XmlElement("userinfo")]
            public UserInfo[] Items { get; set; }
        }

        public class UserInfo
        {
            [XmlElement("shop")]
            public string Shop { get; set; }
            [XmlElement("uid")]
            public string Uid { get; set; }
            [XmlElement("pass")]
            public string Pass { get; set; }
        }

        // ── 一括検索: ヨドバシ再起動用バッチファイルで続行モードアプリを起動 ──
        // ファイルロック対策: WebView2起動待機(3秒)→移動(2秒)
        private async Task RestartAppForYodobashiAsync()
        {
            try
            {
                string appDir = AppContext.BaseDirectory;
                string exePath = Path.Combine(appDir, "KaimonoToExcel.Maui.exe");
                string batPath = Path.Combine(appDir, "Yodobashi.bat");
                string ebDir = Path.Combine(appDir, "KaimonoToExcel.Maui.exe.WebView2");
                string fromStr = ViewModel.FromDate.ToString("yyyy/MM/dd");
                string toStr = ViewModel.ToDate.ToString("yyyy/MM/dd");
                // バッチ内でバッチファイル自身のファイルをDELETEしない
                string batContent = 
                    "@echo off\r\n"+
                    "chcp 65001 > nul\r\n"+
                    "timeout /t 3 > nul\r\n"+
                    "set time2=%time: =0%\r\n"+
                    $"if exist \"{ebDir}\\EBWebView\" (\r\n"+
                    $"    move \"{ebDir}\\EBWebView\" \"{ebDir}\\EBWebView.%date:~0,4%%date:~5,2%%date:~8,2%.%time2:~0,2%%time2:~3,2%%time2:~6,2%\"\r\n"+
                    ")\r\n"+
                    "timeout /t 2 > nul\r\n"+
                    $"start \"\" \"{exePath}\" --auto --shop=yodobashi --from={fromStr} --to={toStr} --continue\r\n"+
                    "exit 0\r\n";

                await File.WriteAllTextAsync(batPath, batContent, new UTF8Encoding(false));
                WriteLog($"[Yodobashi] バッチファイル作成: {batPath}");

                // バッチを起動して即終了
                Process.Start(new ProcessStartInfo
                {
                    FileName = batPath,
                    UseShellExecute = true,
                    CreateNoWindow = true
                });
                WriteLog("[Yodobashi] アプリ終了");
                Application.Current?.Quit();
            }
            catch (Exception ex)
            {
                WriteLog($"[Yodobashi] 再起動エラー: {ex.Message}");
                await DisplayAlert("エラー", $"再起動処理に失敗しました: {ex.Message}", "OK");
            }
        }

        // ── au pay マーケット詳細ページ処理 ──
        private async Task HandleAuPayMarketDetailPageAsync()
        {
            if (_auPayMarketDetailProcessing) return;
            _auPayMarketDetailProcessing = true;
            WriteLog("[AuPayMarket] 詳細ページ処理開始");
            try
            {
                string detailText = "";
                // SPA描画待機: MiniProfile（au ID認証ページ）の場合は長めに待機
                for (int i = 0; i < 15; i++)  // 最大15回
                {
                    await Task.Delay(i == 0 ? 1500 : 2000);  // 1回目は1.5秒、以降2秒
                    // au ID認証ページ（MiniProfile）かチェック
                    try
                    {
                        var urlCheck = await webView.EvaluateJavaScriptAsync("window.location.href");
                        string currentUrl = DecodeJavaScriptString(urlCheck)?.Trim('"') ?? "";
                        if (currentUrl.Contains("connect.auone.jp") || currentUrl.Contains("login.kddi.com"))
                        {
                            WriteLog($"[AuPayMarket] 認証ページ上 ({i + 1}/15) → 認証完了待機中...");
                            ViewModel.StatusMessage = "au ID認証中... ログインしてください";
                            await Task.Delay(3000);
                            continue;
                        }
                    }
                    catch { }
                    detailText = await GetPageText() ?? "";
                    if (detailText.Contains("請求金額") || detailText.Contains("合計金額") || detailText.Contains("支払方法") || detailText.Contains("決済方法") || (detailText.Contains("送料") && detailText.Contains("円") && detailText.Length > 3000))
                    {
                        // SPA描画安定化: 1秒待ってテキスト再取得（商品リストのレンダリング待ち）
                        await Task.Delay(1000);
                        detailText = await GetPageText() ?? "";
                        WriteLog($"[AuPayMarket] SPA描画完了 (attempt={i}, len={detailText.Length})");
                        break;
                    }
                    WriteLog($"[AuPayMarket] SPA描画待機中... ({i + 1}/15) len={detailText.Length}");
                }
                // ページ内の商品画像URLを取得
                var imageUrlList = new List<string>();
                try
                {
                    for (int imgAttempt = 0; imgAttempt < 3; imgAttempt++)
                    {
                        if (imgAttempt > 0) await Task.Delay(1500);
                        var imgResult = await webView.EvaluateJavaScriptAsync(
                            "(function(){var r=[],seen={};var imgs=document.querySelectorAll('main img, [class*=\"delivery\"] img, [class*=\"item\"] img, [class*=\"product\"] img, [class*=\"order\"] img');if(imgs.length===0)imgs=document.querySelectorAll('#__next img');for(var i=0;i<imgs.length;i++){var s=imgs[i].src||imgs[i].currentSrc||imgs[i].getAttribute('data-src')||'';if(s.length<10||seen[s])continue;if(s.indexOf('sideMenu')>=0||s.indexOf('assets/img/')>=0||s.indexOf('apple-touch-icon')>=0||s.indexOf('storebadge')>=0||s.indexOf('qr_')>=0||s.indexOf('favicon')>=0||s.indexOf('ponta')>=0||s.indexOf('logo_o')>=0)continue;if(s.indexOf('ic4-a')>=0){seen[s]=1;r.push(s);continue;}if(s.indexOf('wowma')>=0&&s.indexOf('assets/')<0&&(s.indexOf('.jpg')>=0||s.indexOf('.jpeg')>=0||s.indexOf('.png')>=0||s.indexOf('.webp')>=0)){seen[s]=1;r.push(s);}}return r.join('|');})()");
                        string imgStr = DecodeJavaScriptString(imgResult)?.Trim('"') ?? "";
                        if (imgStr.Length > 10)
                        {
                            foreach (var img in imgStr.Split('|'))
                            {
                                var trimmed = img.Trim();
                                if (trimmed.Length > 10) imageUrlList.Add(trimmed);
                            }
                        }
                        if (imageUrlList.Count > 0)
                        {
                            WriteLog($"[AuPayMarket] 画像{imageUrlList.Count}件取得 (imgAttempt={imgAttempt})");
                            break;
                        }
                    }
                }
                catch (Exception imgEx)
                {
                    WriteLog($"[AuPayMarket] 画像取得エラー: {imgEx.Message}");
                }
                string detailUrl = (webView.Source as UrlWebViewSource)?.Url ?? "";
                _auPayMarketDetailProcessing = false;
                int beforeIdx = ViewModel.OrderItems.Count;
                await ViewModel.OnAuPayMarketDetailTextReceived(detailText);
                int afterIdx = ViewModel.OrderItems.Count;
                int added = afterIdx - beforeIdx;
                // 新規追加商品に画像URLをセット
                if (added > 0 && imageUrlList.Count > 0)
                {
                    for (int i = 0; i < added && i < imageUrlList.Count; i++)
                    {
                        ViewModel.OrderItems[beforeIdx + i].ImageUrl = imageUrlList[i];
                    }
                }
                for (int i = beforeIdx; i < afterIdx; i++)
                {
                    if (string.IsNullOrEmpty(ViewModel.OrderItems[i].OrderDetailUrl))
                    {
                        ViewModel.OrderItems[i].OrderDetailUrl = detailUrl;
                    }
                }
            }
            finally
            {
                if (_auPayMarketDetailProcessing) _auPayMarketDetailProcessing = false;
            }
        }
    }
}
