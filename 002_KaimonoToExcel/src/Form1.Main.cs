using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using InputControls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using NullableDateTimePicker = KaimonoToExcel.PelriraDateTimePicker;

namespace KaimonoToExcel
{
    /// <summary>
    /// The start of the main window and the run that the other parts share: the designer's
    /// handlers, the names the parts use for the designer's controls, and the step that runs after
    /// each navigation while the status says 処理中.
    /// </summary>
    public partial class Form1 : Form
    {
        // The date pickers as plain DateTimePickers (the base class's Value).
        private DateTimePicker dtpFrom => dtFrom;
        private DateTimePicker dtpTo => dtTo;

        // State of a run, shared by the shops' handlers.
        private int currentRow;                 // row cursor: the grid row the detail pages are read into
        private string pageHtml = "";           // HTML of the current page
        private string bodyHtml = "";
        private string pageUrl = "";            // URL read from the page by GetCurrentUrl
        private string nextUrl = "";            // next URL of the run
        private string startUrl = "";           // the shop's start page, loaded again on a busy or stray page
        private string lastStatusUrl = "";      // last status URL (NTT-Xストア)
        private string lastPageUrl = "";        // URL of the page handled last, to tell a reload of the same page
        private string orderListUrl = "";       // order list URL
        private string currentUrl = "";
        private int strayPageCount;             // pages in a row that were not history pages
        private int navigationCount;            // steps that went on to navigate
        private int historyPage;                // history pages requested so far
        private int listYear;                   // year of the history list being read, from To's year down
        private int signInVisits;               // visits of the sign-in page
        private int pageProc = 1;               // list page number of the URL builders
        private bool firstPass;                 // first pass of a run
        private bool detailPageNext;
        private bool navigationPending;         // a navigation is pending; handling waits for it
        private bool historyPageRead;
        private bool iBackNavi;
        private bool fetchShippingEnabled = true; // the shop's shipping information is fetched
        private string detailItemId = "";       // item id of the detail link
        private int lastReadRow = -1;           // row read last, to tell a second read of the same row
        private readonly List<object[]> queuedRows = new List<object[]>();
        private Hashtable itemUrlTable = new Hashtable(); // item URL by row number
        private Hashtable orderUrlTable = new Hashtable(); // order URL by order number
        private string loginId = "";            // login id
        private string loginPassword = "";      // login password
        private IList<userinfo> logins = new List<userinfo>();
        private string loginSetting = "";       // the sign-in dialog's remember-me state
        private int signInKind;                 // sign-in kind: 1 and 4 up leave the sign-in to the user
        private int signInPasses;               // sign-in passes (ビックカメラ)
        private List<DateTime> periodStarts = new List<DateTime>(); // period starts (Qoo10)
        private List<DateTime> periodEnds = new List<DateTime>(); // period ends
        private int periodIndex;                // index into periodStarts/periodEnds
        private int readingYear;                // year being read
        private int ordersOpened;               // orders opened in this session (ヨドバシ.com)
        private int lastOrderRow;               // last row of the last order read
        private bool webViewReady;
        private bool wonListEmpty;              // the won list is empty (ヤフオク)
        private bool isNavigating;
        private bool processingStarted;
        private bool stopRequested;
        private bool skipRequested;
        private bool autoStart;
        private DateTimePicker currentDatePicker;
        private int pickerYear;
        private bool isDatePickerOpen;
        private bool isColorBlink;
        private bool licenseAvailable = true;
        private string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private string helpFilePath = "";
        private string yahooAuthCode = "";

        // State of the URL builders (Form1.cs).
        private int rakumaListPage;
        private List<string> rakumaItemIds = new List<string>();
        private List<bool> rakumaNoReceipt = new List<bool>();
        private Hashtable pKaimonoNo11No = new Hashtable();
        private Hashtable pKaimonoNo11Ht = new Hashtable();
        private int 年管理;                        // year filter of the ビックカメラ history
        private int ページング;
        private int sampleHyakkatenDShoppingListPage; // page of the サンプル百貨店(dショッピング) list
        private string sampleHyakkatenDShoppingUserId = "";

        public Form1()
        {
            InitializeComponent();
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            InitializeWebViews(null, null);
            currentDatePicker = dtFrom;
            dtFrom.Value = new DateTime(DateTime.Today.Year, 1, 1);
            dtTo.Value = DateTime.Today;
            dtp_ValueChanged(dtFrom, e);
            dtp_ValueChanged(dtTo, e);
            cboSort.SelectedIndex = 0;
            cbo無料.SelectedIndex = 0;
            foreach (object shop in cboComp.Items)
            {
                logins.Add(new userinfo { shop = shop.ToString(), uid = "", pass = "" });
            }
            await webB.EnsureCoreWebView2Async();
            cboComp.SelectedIndex = 0;
        }

        private void cboComp_SelectedIndexChanged(object sender, EventArgs e)
        {
            startUrl = ShopStartUrl(cboComp.Text);
            cbo店頭.Visible = cboComp.Text == "ビックカメラ";
            NavigateTo(startUrl);
        }

        /// <summary>
        /// The page each shop's handler expects to start on: its order history, or the sign-in page
        /// that leads there.
        /// </summary>
        private static string ShopStartUrl(string shop)
        {
            switch (shop)
            {
                case "Amazon": return "https://www.amazon.co.jp/your-orders/orders";
                case "ヤフオク": return "https://auctions.yahoo.co.jp/my/won";
                case "Yahoo!ショッピング": return "https://odhistory.shopping.yahoo.co.jp/order-history/list";
                case "楽天市場": return "https://order.my.rakuten.co.jp/?page=myorder";
                case "ヨドバシ.com": return "https://order.yodobashi.com/yc/orderhistory/index.html";
                case "ポンパレモール": return "https://www.ponparemall.com/mypage/history/list/";
                case "au PAY マーケット": return "https://wowma.jp/orders?year=" + DateTime.Today.Year + "&page=1";
                case "Qoo10": return "https://www.qoo10.jp/gmkt.inc/My/OrderContractList.aspx";
                case "NTT-Xストア": return "https://nttxstore.jp/memberRegist/memberOrderHistory.asp";
                case "くまポン": return "https://kumapon.jp/member";
                case "メルカリ": return "https://jp.mercari.com/mypage/purchases";
                case "ビックカメラ": return "https://www.biccamera.com/bc/member/MemOrderHistory.jsp?p=1&filterDm=" + DateTime.Today.Year + "&filterRs=ALL&filterTp=ALL&#history";
                case "dショッピング": return "https://dshopping.docomo.ne.jp/history/purchase?page=1";
                case "サンプル百貨店(dショッピング)": return "https://dshopping-3ple.docomo.ne.jp/mypage/";
                case "サンプル百貨店(本家)": return "https://www.3ple.jp/mypage/orderHistory/?page=1";
                case "ひかりTVショッピング": return "https://shop.hikaritv.net/mypage/order_history";
                case "モノタロウ": return "https://www.monotaro.com/order-history/";
                case "ラクマ": return "https://fril.jp/buy";
                case "タワーレコード": return "https://tower.jp/ec/Customer/OrderList";
                default: return "about:blank";
            }
        }

        // Designer handlers whose jobs come with later work, or that the files give no job.
        private void Form1_FormClosing(object sender, FormClosingEventArgs e) { }
        private void button2_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Opens the row's page in the site pane: the item's page, else the receipt, else the trade page.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || btnGetList.Text == "処理中")
            {
                return;
            }
            foreach (string url in new[] { Convert.ToString(dgv["ItemUrl", e.RowIndex].Value), Convert.ToString(itemUrlTable[Convert.ToString(dgv["No", e.RowIndex].Value)]), Convert.ToString(dgv["領収証URL", e.RowIndex].Value), Convert.ToString(dgv["取引ナビURL", e.RowIndex].Value) })
            {
                if (url != "")
                {
                    if (!webB.Visible)
                    {
                        btnサイト情報表示_Click(sender, e);
                    }
                    NavigateTo(url);
                    return;
                }
            }
        }

        /// <summary>
        /// The row's picture: the picture browser loads ImageUrl and shows itself once loaded (webPic_NavigationCompleted); a row
        /// without one hides it.
        /// </summary>
        private void dgv_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            webPic.Visible = false;
            if (Uri.TryCreate(Convert.ToString(dgv["ImageUrl", e.RowIndex].Value), UriKind.Absolute, out Uri url))
            {
                webPic.Source = url;
            }
        }

        private void lblギフト券計_Click(object sender, EventArgs e) { }
        private void lbl請求金額_Click(object sender, EventArgs e) { }
        private void num請求金額_TextChanged(object sender, EventArgs e) { }

        // Each shop's step on the current page (the dispatcher RunAggregate picks one).
        private Task Amazon_URL_Syori() => ProcessAmazonPage();
        private void NTT_X_STORE__Syori() => NttxNavigationCompleted(null, null);
        private void Yahoauction_Syori() => HandleYahooAuctionPage(null, null);
        private void Yahoo_Shopping_Syori() => HandleYahooShoppingPage(null, null);
        private Task Rakuten_URL_Syori() => HandleOrderHistoryPageAsync();
        private void YodobashiCamera_Syori() => TimerYodobashi_Tick(null, null);
        private void PonPare_Syori() => OnHistoryPageLoaded();
        private void Au_PAY_Syori() => HandleWowmaPage();
        private void Qoo10_Syori() => HandleQoo10Page();
        private void Kumapon_Syori() => ProcessKumaponPage();
        private Task Mercari_Syori() => RunPendingStepAsync();
        private void Biccamera_Syori() => ProcessJspOrderHistoryPage();
        private void D_shopping_Syori() => HandleDShoppingPage(null, null);
        private void Sample_Hyakkaten_ddepartment_Syori() => ProcessDocomoShoppingPage();
        private void Sample_Hyakkaten_Syori() => ProcessThreepleOrderPage();
        private void Monotaro_Syori() => TimerMonotaro_Tick(null, null);
        private void Hikari_TV_Syori() => ProcessOrderHistoryPage();
        private void Rakuma_Syori() => TimerRakuten_Tick(null, null);
        private void TowerRecords_Syori() => CollectDayOrders();

        /// <summary>
        /// Keeps the entered id and password for the shop, for the rest of the program's run.
        /// </summary>
        private void SaveLogin(string shop, string id, string password)
        {
            foreach (userinfo login in logins)
            {
                if (login.shop == shop)
                {
                    login.uid = id;
                    login.pass = password;
                }
            }
        }

        /// <summary>
        /// The client secrets of the Google export, beside the program; null when missing.
        /// </summary>
        private string FindClientSecretsPath()
        {
            string path = System.IO.Path.Combine(appDirectory, "client_secrets.json");
            return System.IO.File.Exists(path) ? path : null;
        }

        private void Log(string message) => Console.WriteLine(message);
        private void LogOrderOpening(int count) => Log(count + "件目の注文を開きます");

        /// <summary>
        /// Waits, off the UI thread, until the owner's navigation has completed (at most 30 seconds).
        /// </summary>
        private class NavigationWaiter
        {
            public Form1 Owner;
            public string Html = "";

            public void Wait()
            {
                for (int i = 0; i < 300 && Owner.isNavigating; i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// After each navigation of the main browser, the run's next step handles the new page while
        /// the status says 処理中.
        /// </summary>
        private void webB_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            navigationPending = false;
            isNavigating = false;
            if (btnGetList.Text == "処理中")
            {
                RunAggregate();
            }
        }

        /// <summary>
        /// The load message that every document posts (InitializeWebViews) marks the page as ready.
        /// </summary>
        private void webB_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            pageLoaded = true;
        }

        private bool pageLoaded;

        /// <summary>
        /// The picture browser shows itself once its page has loaded.
        /// </summary>
        private void webPic_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            webPic.Visible = true;
        }

        /// <summary>
        /// Moves the grid's selection to the row cursor, so the row being read stays in view.
        /// </summary>
        private void ShowCurrentRow(object sender, DataGridViewCellEventArgs e)
        {
            if (currentRow >= 0 && currentRow < dgv.Rows.Count && dgv.Rows[currentRow].Visible)
            {
                dgv.CurrentCell = dgv[dgv.FirstDisplayedCell?.ColumnIndex ?? 0, currentRow];
            }
        }

        /// <summary>
        /// Navigates the main browser; false when the URL cannot be loaded.
        /// </summary>
        private bool NavigateTo(string url)
        {
            try
            {
                webB.CoreWebView2.Navigate(url);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Navigate failed: " + ex.Message);
                return false;
            }
        }

        private async Task PrepareWebViewAsync()
        {
            await webB.EnsureCoreWebView2Async();
            webViewReady = true;
            await RefreshPageHtmlAsync();
        }

        /// <summary>
        /// Waits up to 30 seconds for the page to finish loading; false when it never does.
        /// </summary>
        private async Task<bool> IsPageReadyAsync()
        {
            for (int i = 0; i < 60; i++)
            {
                if (pageLoaded || await webB.ExecuteScriptAsync("document.readyState") == "\"complete\"")
                {
                    pageLoaded = false;
                    return true;
                }
                await Task.Delay(500);
            }
            return false;
        }

        /// <summary>
        /// The first step of a run starts from an empty grid and zero totals; later steps keep
        /// the run's state.
        /// </summary>
        private void ResetProcessingState()
        {
            if (processingStarted)
            {
                return;
            }
            dgv.Rows.Clear();
            itemUrlTable.Clear();
            orderUrlTable.Clear();
            queuedRows.Clear();
            currentRow = 0;
            lastReadRow = -1;
            historyPage = 0;
            strayPageCount = 0;
            navigationCount = 0;
            signInVisits = 0;
            signInPasses = 0;
            // ログインし直す: the shop's login is asked for again.
            if (chkReLogin.Checked)
            {
                SaveLogin(cboComp.Text, "", "");
            }
            pageProc = 1;
            if (cboComp.Text == "ポンパレモール")
            {
                historyPage = 11;               // the first list page counts its orders from 1 (OnHistoryPageLoaded)
            }
            nextUrl = "";
            lastStatusUrl = "";
            listYear = ((DateTime)dtTo.Value).Year;
            firstPass = true;
            navigationPending = false;
            // Qoo10 starts with its first period; 楽天市場 with the list of the period's first month;
            // au PAY マーケット is on page 1 of this year's list (its start page), WowmaListUrl goes on from page 2.
            if (cboComp.Text == "Qoo10") { periodIndex = 0; historyPage = 1; lastPageUrl = ""; }
            if (cboComp.Text == "楽天市場") { historyPage = 1; rakutenListMonth = (DateTime)dtFrom.Value; nextUrl = RakutenListUrl(rakutenListMonth); }
            if (cboComp.Text == "au PAY マーケット") { listYear = DateTime.Today.Year; historyPage = 2; }
            yahooAuctionWonPage = 1;            // ヤフオク: the won list starts on its first page
            if (cboComp.Text == "Yahoo!ショッピング") historyPage = 1; // YahooShoppingListUrl asks for list page historyPage of year listYear
            if (cboComp.Text == "dショッピング") pageProc = 2; // the start page is list page 1
            if (cboComp.Text == "モノタロウ") { monotaroDetailRow = -1; monotaroPendingUrl = ""; }
            if (cboComp.Text == "ヨドバシ.com") { yodobashiDetailPass = false; lastPageUrl = ""; }
            if (cboComp.Text == "ラクマ") { RakumaStartPurchaseList(); }
            towerRecordsEmptyTries = 0;
            if (cboComp.Text == "ビックカメラ")
            {
                listYear = DateTime.Today.Year; // the start page is page 1 of this year's list
                pageProc = 2;
            }
            foreach (NumericTextBox total in new[] { num小計, num配送料_手数料, num利用ポイント, num割引, numギフト券, num消費税, num決済手数料, num請求金額 })
            {
                total.Text = "0";
            }
            timer1.Enabled = true;
        }

        /// <summary>
        /// Ends the run: the status goes back to the start button's text and the totals are summed.
        /// </summary>
        private void FinishProcessing()
        {
            processingStarted = false;
            timer1.Enabled = false;
            btnGetList.ForeColor = SystemColors.ControlText;
            btnGetList.BackColor = Color.PaleTurquoise;
            btnGetList.Text = "購入履歴取得";
            UpdateTotals();
            if (chk色付.Checked)
            {
                ColorRowsByOrder();
            }
        }

        /// <summary>
        /// Sums the visible rows into the totals boxes.
        /// </summary>
        private void UpdateTotals()
        {
            string[] columns = { "小計", "配送料_手数料", "利用ポイント", "割引", "ギフト券", "消費税", "決済手数料", "請求金額" };
            NumericTextBox[] totals = { num小計, num配送料_手数料, num利用ポイント, num割引, numギフト券, num消費税, num決済手数料, num請求金額 };
            for (int c = 0; c < columns.Length; c++)
            {
                double sum = 0;
                for (int r = 0; r < dgv.Rows.Count; r++)
                {
                    if (dgv.Rows[r].Visible && double.TryParse(Convert.ToString(dgv[columns[c], r].Value), out double value))
                    {
                        sum += value;
                    }
                }
                totals[c].Text = sum.ToString("N0");
            }
        }

        private void RefreshHighlight()
        {
            btnGetList.Refresh();
        }

        /// <summary>
        /// Cuts the period to the day lists: From's day and To's day replace the pickers' days.
        /// </summary>
        private void AdjustDateRange(ref DateTime fromDate, ref DateTime toDate)
        {
            fromDate = new DateTime(fromDate.Year, fromDate.Month, cboDay1.SelectedIndex + 1);
            toDate = new DateTime(toDate.Year, toDate.Month, cboDay2.SelectedIndex + 1);
        }

        /// <summary>
        /// Reads the page that is already loaded, for the builders that handle their first page in
        /// place.
        /// </summary>
        private async void ReceiveOldPageProc()
        {
            await RefreshPageHtmlAsync();
        }

        private void MenuActionA() { }
        private void MenuActionB() { }

        /// <summary>
        /// Orders the grid's rows by order date, then order number, keeping rows of one order in
        /// their order.
        /// </summary>
        private class RowComparer : IComparer
        {
            private readonly int direction;

            public RowComparer(SortOrder sortOrder)
            {
                direction = sortOrder == SortOrder.Descending ? -1 : 1;
            }

            public int Compare(object x, object y)
            {
                DataGridViewRow row1 = (DataGridViewRow)x;
                DataGridViewRow row2 = (DataGridViewRow)y;
                string date1 = Convert.ToString(row1.Cells["注文日"].Value);
                string date2 = Convert.ToString(row2.Cells["注文日"].Value);
                int result = DateTime.TryParse(date1, out DateTime d1) && DateTime.TryParse(date2, out DateTime d2) ? d1.CompareTo(d2) : string.CompareOrdinal(date1, date2);
                if (result == 0)
                {
                    result = string.CompareOrdinal(Convert.ToString(row1.Cells["注文番号"].Value), Convert.ToString(row2.Cells["注文番号"].Value));
                }
                if (result == 0)
                {
                    return row1.Index.CompareTo(row2.Index);
                }
                return result * direction;
            }
        }

        // One instance is made and reset before an order page is read.
        private class ParseState
        {
            public void Reset() { }
        }

    }

    /// <summary>
    /// The auction item answer read by GetAuctionItemInfo.
    /// </summary>
    [XmlRoot("ResultSet", Namespace = "urn:yahoo:jp:auc:auctionItem")]
    public class ResultSet
    {
        public ResultSetResult Result;
    }

    public class ResultSetResult
    {
        public string AuctionItemUrl;
        public ResultSetImg Img;
    }

    public class ResultSetImg
    {
        public ResultSetImage Image1;
    }

    public class ResultSetImage
    {
        [XmlText]
        public string Value;
    }
}
