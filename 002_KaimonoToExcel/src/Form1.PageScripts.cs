/*
 * Drives a page in the embedded browser by running small scripts that fill date fields, pick a
 * search period, page through results and open single orders by number. A year counter steps from
 * the start date's year to the end date's year, and paging restarts for each year. Opened orders
 * are counted; at 90 the user may let the program write a batch file, start it with the current
 * settings and exit, so a new run begins after the browser cache is moved aside. A flag set, a
 * read state and a small prompt window are also defined here.
 */
using Google.Apis.Services;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using static KaimonoToExcel.Form1;
using HtmlAgilityPack;
using Microsoft.VisualBasic;

namespace KaimonoToExcel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// [Flags] lets these values be combined with |; the type is uint because 2147483648 (bit
        /// 31) is beyond int's range. OFFLINE and OFFLINEIFNOTCONNECTED share that value, so a
        /// combined value cannot tell them apart.
        /// </summary>
        [Flags]
        public enum WebBrowserDownloadControlFlags : uint
        {
            NO_DLACTIVEXCTLS = 1024,
            OFFLINE = 2147483648,
            DOWNLOADONLY = 2048,
            SILENT = 1073741824,
            OFFLINEIFNOTCONNECTED = 2147483648,
            FORCEOFFLINE = 268435456,
            NOFRAMES = 524288,
            NO_BEHAVIORS = 32768,
            NO_CLIENTPULL = 536870912,
            NO_FRAMEDOWNLOAD = 4096,
            NO_JAVA = 256,
            NO_METACHARSET = 65536,
            NO_RUNACTIVEXCTLS = 512,
            NO_SCRIPTS = 128,
            PRAGMA_NO_CACHE = 16384,
            RESYNCHRONIZE = 8192,
            URL_ENCODING_DISABLE_UTF8 = 131072,
            URL_ENCODING_ENABLE_UTF8 = 262144,
            DLIMAGES = 16,
            VIDEOS = 32,
            BGSOUNDS = 64
        }

        private enum ReadState
        {
            Idle,
            Reading,
            Done
        }

        /// <summary>
        /// Copies the start and end dates at position periodIndex into the site's date form, then submits
        /// it. Each script is awaited so the fields are set before the search click fires.
        /// </summary>
        private async void SetOrderPeriod()
        {
            // periodIndex is captured and written back after every await, so a change made to it while a
            // script runs cannot shift which date pair is used.
            int index = periodIndex;
            periodIndex = index;
            // The year is written as a quoted string, while month and day on the next lines are
            // assigned as bare numbers.
            await webB.ExecuteScriptAsync("document.getElementById('from_year').value = '" + periodStarts[periodIndex].Year.ToString() + "';");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('from_month').value = " + periodStarts[periodIndex].Month.ToString() + ";");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('from_day').value = " + periodStarts[periodIndex].Day.ToString() + ";");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('to_year').value = '" + periodEnds[periodIndex].Year.ToString() + "';");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('to_month').value = " + periodEnds[periodIndex].Month.ToString() + ";");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('to_day').value = " + periodEnds[periodIndex].Day.ToString() + ";");
            periodIndex = index;
            await webB.ExecuteScriptAsync("document.getElementById('mymenucal_search').click();");
            periodIndex = index;
        }

        /// <summary>
        /// Selects the next year and returns "" when there is one, or "?" once the end date's year
        /// is passed. With years 2021 to 2023 the calls read 2021, 2022 and 2023, then return "?";
        /// later calls keep incrementing and keep returning "?".
        /// </summary>
        private async Task<string> ReadNextYearAsync()
        {
            DateTime fromDate = (DateTime)dtFrom.Value;
            DateTime toDate = (DateTime)dtTo.Value;
            // readingYear is zero only before the first call; after that each call moves on one year until
            // it passes the year of the end date.
            if (readingYear != 0)
            {
                readingYear++;
                if (readingYear > toDate.Year)
                {
                    return "?";
                }
            }
            else
            {
                readingYear = fromDate.Year;
            }
            Console.WriteLine(string.Format("{0}年のデータを取得します...", readingYear));
            await SelectSearchYearAsync(readingYear);
            // The fixed 20-second pause gives the page time to show the chosen year's results
            // before its HTML is read again.
            await Task.Delay(20000);
            await RefreshPageHtmlAsync();
            // Paging restarts at 1 for each new year.
            historyPage = 1;
            return "";
        }

        /// <summary>
        /// Being async void, callers go on at the first await and cannot wait for these scripts. It
        /// picks the second entry of the period list, then clicks search.
        /// </summary>
        private async void SearchAllPeriod()
        {
            await webB.ExecuteScriptAsync("document.getElementById('selectedPeriod').selectedIndex = 1;");
            await webB.ExecuteScriptAsync("document.getElementById('js_i_search').click();");
        }

        private async void ClickNextPage()
        {
            await webB.ExecuteScriptAsync("document.getElementById('js_i_page_next_action').click();");
        }

        /// <summary>
        /// The counter rises before the check, so calls 1 to 89 open their order and the 90th shows
        /// the prompt instead. Declining ends processing; accepting writes the batch, starts it and
        /// exits without opening this order.
        /// </summary>
        private async void SearchOrderDetail(string orderNo)
        {
            ordersOpened += 1;
            LogOrderOpening(ordersOpened);
            if (ordersOpened >= 90)
            {
                string text = "ヨドバシ.com は、累積100注文程度で処理が止まってしまうため、";
                text += Environment.NewLine;
                text += "KaimonoToExcel1回の起動で90注文を超える場合継続して処理が行えません。";
                text += Environment.NewLine;
                text += "継続して処理を行う場合、自動で、キャッシュのクリアとプログラムの再起動を行います。";
                text += Environment.NewLine;
                text += "一旦、プログラムは終了しキャッシュはクリアされますが、";
                text += Environment.NewLine;
                text += "継続して「購入履歴取得」の処理を行ってもよろしいですか？";
                if (MessageBox.Show(this, text, "ヨドバシ.com 取得履歴の注文数オーバー", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    FinishProcessing();
                    return;
                }
                YodobashiWriteRestartBatch();
                // Passes the current dates, the two day boxes and currentRow to the batch file as
                // space-separated arguments, so the restarted run can pick up with the same
                // settings.
                string arguments = dtFrom.Text + " " + cboDay1.Text + " " + dtTo.Text + " " + cboDay2.Text + " " + currentRow.ToString();
                Process.Start("Yodobashi.bat", arguments);
                Application.Exit();
                return;
            }
            // JavaScriptStringEncode escapes quotes and backslashes in the order number so it
            // stays inside the single-quoted script literal.
            await webB.ExecuteScriptAsync("document.getElementById('orderNo').value = '" + HttpUtility.JavaScriptStringEncode(orderNo) + "';");
            await webB.ExecuteScriptAsync("document.getElementById('js_i_detailSearch').click();");
        }

        /// <summary>
        /// Writes Yodobashi.bat: once the program has ended it moves the browser cache aside (as
        /// EBWebView.YYYYMMDDhhmm, the name the cache screen lists) and starts the program again
        /// with the arguments it is given.
        /// </summary>
        private void YodobashiWriteRestartBatch()
        {
            string bat = "@echo off\r\n";
            // Pauses 3 seconds before touching the cache folder.
            bat += "timeout /t 3 > nul\r\n";
            // %time% pads hours under 10 with a space, as in " 9:05"; replacing spaces with 0
            // gives "09:05", so the folder name gets fixed-width digits.
            bat += "set time2=%time: =0%\r\n";
            // The substrings assume a YYYY/MM/DD style date: offsets 0,4 then 5,2 then 8,2 take
            // year, month and day, and time2 offsets 0,2 and 3,2 take hour and minute.
            bat += "if exist KaimonoToExcel.exe.WebView2\\EBWebView move KaimonoToExcel.exe.WebView2\\EBWebView KaimonoToExcel.exe.WebView2\\EBWebView.%date:~0,4%%date:~5,2%%date:~8,2%%time2:~0,2%%time2:~3,2%\r\n";
            // %* passes on every argument the batch received; the empty quotes are the window
            // title that start expects.
            bat += "start \"\" KaimonoToExcel.exe %*\r\n";
            // All the batch text is ASCII, so nothing is lost in this encoding.
            System.IO.File.WriteAllText("Yodobashi.bat", bat, System.Text.Encoding.ASCII);
        }
    }
}

namespace KaimonoToExcel
{
    /// <summary>
    /// A small window holding one instruction label, laid out by InitializeComponent.
    /// </summary>
    public class ForrmRakutenWait : Form
    {
        private IContainer components;

        private Label label1;

        public ForrmRakutenWait()
        {
            InitializeComponent();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is false, so the title bar has no close button; CenterParent centers the
        /// window over its owner when it is shown as a dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(-1, 9);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(458, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "ブラウザの「配送状況を確認する」をクリックしてください。";
            // 
            // ForrmRakutenWait
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.ClientSize = new System.Drawing.Size(453, 42);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.Name = "ForrmRakutenWait";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "お手数をおかけいたします。";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
