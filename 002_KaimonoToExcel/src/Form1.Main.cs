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
        // The designer's controls under the names the other parts use for them.
        private DataGridView lh => dgv;
        private DataGridView dgvOrders => dgv;
        private DataGridView ordersGrid => dgv;
        private DataGridView orderGrid => dgv;
        private WebView2 lg => webB;
        private WebView2 mainWebView => webB;
        private WebView2 navigationWebView => webB;
        private WebView2 webView => webB;
        private WebView2 siteInfoView => webB;
        private WebView2 nd => webPic;
        private NullableDateTimePicker md => dtFrom;
        private NullableDateTimePicker mf => dtTo;
        private DateTimePicker dtpFrom => dtFrom;
        private DateTimePicker dtpTo => dtTo;
        private NullableDateTimePicker startDatePicker => dtFrom;
        private NullableDateTimePicker endDatePicker => dtTo;
        private NullableDateTimePicker fromDateBox => dtFrom;
        private NullableDateTimePicker toDateBox => dtTo;
        private ComboBox cmbFromDay => cboDay1;
        private ComboBox cmbToDay => cboDay2;
        private ComboBox nh => cboDay1;
        private ComboBox ng => cboDay2;
        private ComboBox cmbSite => cboComp;
        private ComboBox siteComboBox => cboComp;
        private ComboBox lo => cboComp;
        private ComboBox siteNameBox => cboComp;
        private Button startButton => btnGetList;
        private Button lblStatus => btnGetList;
        private Button statusLabel => btnGetList;
        private Button lr => btnGetList;
        private ComboBox txtFilter1 => cbo検索;
        private ComboBox txtFilter2 => cbo検索2;
        private ComboBox cmbFreeFilter => cbo無料;
        private ComboBox lp => cboSort;
        private TextBox pj => txtURL;
        private TextBox mq => txtHtml;
        private TextBox clipboardText => txtHtml;
        private TextBox clipboardTextBox => txtHtml;
        private CheckBox chkShowShipping => chk追跡;
        private CheckBox ni => chk追跡;
        private CheckBox shippingInfoCheckBox => chk追跡;
        private CheckBox chkShowStore => cbo店頭;
        private CheckBox orderHistoryCheckBox => chkQ;
        private CheckBox pg => chkReAmazon;
        private CheckBox ph => chkQ;
        private SplitContainer splitContainerMain => splitContainer;
        private SplitContainer lf => splitContainer;
        private Button btnSiteInfo => btnサイト情報表示;
        private Button ls => btnサイト情報表示;
        private NumericTextBox lz => num請求金額;
        private NumericTextBox billedLabel => num請求金額;
        private NumericTextBox billedTotalLabel => num請求金額;
        private NumericTextBox ly => num利用ポイント;
        private NumericTextBox pointsLabel => num利用ポイント;
        private NumericTextBox pointsTotalLabel => num利用ポイント;
        private NumericTextBox mb => num割引;
        private NumericTextBox discountLabel => num割引;
        private NumericTextBox discountTotalLabel => num割引;
        private NumericTextBox mk => numギフト券;
        private NumericTextBox giftCardLabel => numギフト券;
        private NumericTextBox ma => num配送料_手数料;
        private NumericTextBox shippingTotalLabel => num配送料_手数料;
        private NumericTextBox subtotalLabel => num小計;
        private Timer timerDatePicker => Timer9_2;
        private IContainer ld => components;

        // State of a run, shared by the shops' handlers.
        private int hb;                         // row cursor: the grid row the detail pages are read into
        private int currentRow { get => hb; set => hb = value; }
        private int w3i4 { get => hb; set => hb = value; }
        private string hu = "";                 // HTML of the current page
        private string pageHtml { get => hu; set => hu = value; }
        private string bodyHtml = "";
        private string hs = "";                 // URL read from the page by GetCurrentUrl
        private string kh = "";                 // next URL of the run
        private string hy = "";                 // the shop's start page, loaded again on a busy or stray page
        private string hz = "";                 // last status URL (NTT-Xストア)
        private string hv = "";                 // URL of the page handled last, to tell a reload of the same page
        private string kx { get => m51sMokuroku; set => m51sMokuroku = value; }
        private string m51sMokuroku = "";       // order list URL
        private string currentUrl = "";
        private int hr;                         // pages in a row that were not history pages
        private int io;                         // steps that went on to navigate
        private int km;                         // history pages requested so far
        private int ga;                         // year of the history list being read, from To's year down
        private int jt;                         // visits of the sign-in page
        private int pageProc = 1;               // list page number of the f5xx builders
        private bool iy;                        // first pass of a run
        private bool js;
        private bool ju;                        // a navigation is pending; handling waits for it
        private bool jv;
        private bool iBackNavi;
        private bool fw = true;                 // the shop's shipping information is fetched
        private bool isShippingEnabled { get => fw; set => fw = value; }
        private bool fetchShippingEnabled { get => fw; set => fw = value; }
        private string jy = "";                 // item id of the detail link
        private int jz = -1;                    // row read last, to tell a second read of the same row
        private readonly List<object[]> ja = new List<object[]>();
        private Hashtable gi = new Hashtable();  // item URL by row number
        private Hashtable itemUrlTable { get => gi; set => gi = value; }
        private Hashtable it = new Hashtable();  // order URL by order number
        private Hashtable orderUrlTable { get => it; set => it = value; }
        private Hashtable orderTypes { get => it; set => it = value; }
        private Hashtable m51sDokiTama { get => it; set => it = value; }
        private string kb = "";                 // login id
        private string kc = "";                 // login password
        private string loginId { get => kb; set => kb = value; }
        private string loginPassword { get => kc; set => kc = value; }
        private IList<userinfo> gk = new List<userinfo>();
        private string loginSetting = "";        // the sign-in dialog's remember-me state
        private ComboBox.ObjectCollection siteNames => cboComp.Items;
        private int siteIndex => cboComp.SelectedIndex;
        private int kg;                          // sign-in kind: 1 and 4 up leave the sign-in to the user
        private int ig;                          // sign-in passes (ビックカメラ)
        private List<DateTime> kv = new List<DateTime>();  // period starts (Qoo10)
        private List<DateTime> kw = new List<DateTime>();  // period ends
        private int ku;                          // index into kv/kw
        private int kt;                          // year being read
        private int gt;                          // orders opened in this session (ヨドバシ.com)
        private int je;                          // last row of the last order read
        private int lastOrderRow { get => je; set => je = value; }
        private bool webViewReady;
        private bool iv;                         // the won list is empty (ヤフオク)
        private bool isNavigating;
        private bool processingStarted;
        private bool stopRequested;
        private bool skipRequested;
        private bool autoStart;
        private bool hn => autoStart;            // started by itself: no message that waits for the user
        private DateTimePicker currentDatePicker;
        private int pickerYear;
        private bool isDatePickerOpen;
        private bool isColorBlink;
        private bool licenseAvailable = true;
        private string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private string helpFilePath = "";
        private string yahooAuthCode = "";

        // State of the f5xx URL builders (Form1.cs).
        private int frilPageProc;
        private List<string> pPurchaserId = new List<string>();
        private List<bool> pIsKnown = new List<bool>();
        private Hashtable pKaimonoNo11No = new Hashtable();
        private Hashtable pKaimonoNo11Ht = new Hashtable();
        private int 年管理8;                     // year filter of the ビックカメラ history
        private int ページング34;
        private int kaimonoNoFirstNumber;        // page of the サンプル百貨店(dショッピング) list
        private string kaimonoNoFirstNumberHash = "";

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
                gk.Add(new userinfo { shop = shop.ToString(), uid = "", pass = "" });
            }
            await lg.EnsureCoreWebView2Async();
            cboComp.SelectedIndex = 0;
        }

        private void cboComp_SelectedIndexChanged(object sender, EventArgs e)
        {
            hy = ShopStartUrl(cboComp.Text);
            cbo店頭.Visible = cboComp.Text == "ビックカメラ";
            B(hy);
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

        // Designer handlers whose bodies stand under other names.
        private void btnURL_Click(object sender, EventArgs e) => OnTextSubmit(sender, e);
        private void btnクレジットカード_Click(object sender, EventArgs e) => btnCredit_Click(sender, e);
        private void txtContinue_LinkClicked(object sender, LinkClickedEventArgs e) => richText_LinkClicked(sender, e);
        private void btnGetList_Click(object sender, EventArgs e) => btnRun_Click(sender, e);
        private void cbo店頭_CheckedChanged(object sender, EventArgs e) => chkShowStore_CheckedChanged(sender, e);
        private void chk追跡_CheckedChanged(object sender, EventArgs e) => chkShowShipping_CheckedChanged(sender, e);
        private void btnサイト情報表示_Click(object sender, EventArgs e) => btnSiteInfo_Click(sender, e);
        private void btnClr_Click(object sender, EventArgs e) => btnSetting_Click(sender, e);
        private void cbo検索_KeyPress(object sender, KeyPressEventArgs e) => txtFilter_KeyPress(sender, e);
        private void btn全表示_Click(object sender, EventArgs e) => btnFilterReset_Click(sender, e);
        private void btn絞り込み_Click(object sender, EventArgs e) => btnFilter_Click(sender, e);
        private void dtFrom_DropDown(object sender, EventArgs e) => dtp_DropDown(sender, e);
        private void dtFrom_CloseUp(object sender, EventArgs e) => dtp_CloseUp(sender, e);
        private void dtFrom_ValueChanged(object sender, EventArgs e) => dtp_ValueChanged(sender, e);
        private void timer1_Tick(object sender, EventArgs e) => timerColor_Tick(sender, e);
        private void Timer9_2_Tick(object sender, EventArgs e) => timerDatePicker_Tick(sender, e);

        // Designer handlers whose jobs come with later work, or that the files give no job.
        private void Form1_FormClosing(object sender, FormClosingEventArgs e) { }
        private void button1_Click(object sender, EventArgs e) => btnSetting_Click(sender, e);
        private void button2_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Opens the row's page in the site pane: the item's page, else the receipt, else the trade page.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || lblStatus.Text == "処理中")
            {
                return;
            }
            foreach (string url in new[] { Convert.ToString(lh["ItemUrl", e.RowIndex].Value), Convert.ToString(gi[Convert.ToString(lh["No", e.RowIndex].Value)]), Convert.ToString(lh["領収証URL", e.RowIndex].Value), Convert.ToString(lh["取引ナビURL", e.RowIndex].Value) })
            {
                if (url != "")
                {
                    if (!siteInfoView.Visible)
                    {
                        btnSiteInfo_Click(sender, e);
                    }
                    B(url);
                    return;
                }
            }
        }

        /// <summary>
        /// The row's picture: the picture browser loads ImageUrl and shows itself once loaded (a); a row
        /// without one hides it.
        /// </summary>
        private void dgv_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            nd.Visible = false;
            if (Uri.TryCreate(Convert.ToString(lh["ImageUrl", e.RowIndex].Value), UriKind.Absolute, out Uri url))
            {
                nd.Source = url;
            }
        }

        private void lblギフト券計_Click(object sender, EventArgs e) { }
        private void lbl請求金額_Click(object sender, EventArgs e) { }
        private void num請求金額_TextChanged(object sender, EventArgs e) { }

        private void RunAggregate() => Btn_SD10_Click_Webwindow();

        // Each shop's step on the current page (the dispatcher Btn_SD10_Click_Webwindow picks one).
        private Task Amazon_URL_Syori() => ProcessAmazonPage();
        private void NTT_X_STORE__Syori() => NttxNavigationCompleted(null, null);
        private void Yahoauction_Syori() => l(null, (KeyPressEventArgs)null);
        private void Yahoo_Shopping_Syori() => d(null, (KeyPressEventArgs)null);
        private Task Rakuten_URL_Syori() => HandleOrderHistoryPageAsync();
        private void YodobashiCamera_Syori() => TimerYodobashi_Tick(null, null);
        private void PonPare_Syori() => OnHistoryPageLoaded();
        private void Au_PAY_Syori() => HandleWowmaPage();
        private void Qoo10_Syori() => HandleQoo10Page();
        private void Kumapon_Syori() => ProcessKumaponPage();
        private Task Mercari_Syori() => RunPendingStepAsync();
        private void Biccamera_Syori() => ProcessJspOrderHistoryPage();
        private void D_shopping_Syori() => i(null, (KeyPressEventArgs)null);
        private void Sample_Hyakkaten_ddepartment_Syori() => ProcessDocomoShoppingPage();
        private void Sample_Hyakkaten_Syori() => ProcessThreepleOrderPage();
        private void Monotaro_Syori() => TimerMonotaro_Tick(null, null);
        private void Hikari_TV_Syori() => ProcessOrderHistoryPage();
        private void Rakuma_Syori() => TimerRakuten_Tick(null, null);
        private void TowerRecords_Syori() => CollectDayOrders();

        private Task<bool> aA() => ShowLoginAsync();
        private Task C(int year) => SelectSearchYearAsync(year);
        private Task WriteOrdersToSheetAsync(Google.Apis.Sheets.v4.SheetsService service, string spreadsheetId) => UploadGridToSheetAsync(service, spreadsheetId);

        /// <summary>
        /// Keeps the entered id and password for the shop, for the rest of the program's run.
        /// </summary>
        private void SaveLogin(string shop, string id, string password)
        {
            foreach (userinfo login in gk)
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

        private void A(string message) => Console.WriteLine(message);
        private void A(int count) => A(count + "件目の注文を開きます");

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
        private void A(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            ju = false;
            isNavigating = false;
            if (lblStatus.Text == "処理中")
            {
                RunAggregate();
            }
        }

        /// <summary>
        /// The load message that every document posts (InitializeWebViews) marks the page as ready.
        /// </summary>
        private void A(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            pageLoaded = true;
        }

        private bool pageLoaded;

        /// <summary>
        /// The picture browser shows itself once its page has loaded.
        /// </summary>
        private void a(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            nd.Visible = true;
        }

        /// <summary>
        /// Moves the grid's selection to the row cursor, so the row being read stays in view.
        /// </summary>
        private void A(object sender, DataGridViewCellEventArgs e)
        {
            if (hb >= 0 && hb < lh.Rows.Count && lh.Rows[hb].Visible)
            {
                lh.CurrentCell = lh[lh.FirstDisplayedCell?.ColumnIndex ?? 0, hb];
            }
        }

        private void ProcessNextRow(object sender, DataGridViewCellEventArgs e) => A(sender, e);
        private void orderGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e) => A(sender, e);

        /// <summary>
        /// Navigates the main browser; false when the URL cannot be loaded.
        /// </summary>
        private bool B(string url)
        {
            try
            {
                lg.CoreWebView2.Navigate(url);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Navigate failed: " + ex.Message);
                return false;
            }
        }

        private bool NavigateTo(string url) => B(url);

        private Task l() => RotationVisibleban_Text_getNoAsync();
        private Task RefreshPageHtmlAsync() => l();
        private Task w() => Amazon_Select_Copy_GetInfo();
        private Task CopyPageTextAsync() => w();
        private Task x() => ContextMenuCopied();

        private async Task PrepareWebViewAsync()
        {
            await lg.EnsureCoreWebView2Async();
            webViewReady = true;
            await l();
        }

        /// <summary>
        /// Waits up to 30 seconds for the page to finish loading; false when it never does.
        /// </summary>
        private async Task<bool> IsPageReadyAsync()
        {
            for (int i = 0; i < 60; i++)
            {
                if (pageLoaded || await lg.ExecuteScriptAsync("document.readyState") == "\"complete\"")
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
            lh.Rows.Clear();
            gi.Clear();
            it.Clear();
            ja.Clear();
            hb = 0;
            jz = -1;
            km = 0;
            hr = 0;
            io = 0;
            jt = 0;
            ig = 0;
            // ログインし直す: the shop's login is asked for again.
            if (chkReLogin.Checked)
            {
                SaveLogin(cboComp.Text, "", "");
            }
            pageProc = 1;
            if (cboComp.Text == "ポンパレモール")
            {
                km = 11;                         // the first list page counts its orders from 1 (OnHistoryPageLoaded)
            }
            kh = "";
            hz = "";
            ga = ((DateTime)mf.Value).Year;
            iy = true;
            ju = false;
            // Qoo10 starts with its first period; 楽天市場 with the list of the period's first month;
            // au PAY マーケット is on page 1 of this year's list (its start page), ao goes on from page 2.
            if (cboComp.Text == "Qoo10") { ku = 0; km = 1; hv = ""; }
            if (cboComp.Text == "楽天市場") { km = 1; kl = (DateTime)md.Value; kh = b(kl); }
            if (cboComp.Text == "au PAY マーケット") { ga = DateTime.Today.Year; km = 2; }
            hp = 1;                              // ヤフオク: the won list starts on its first page
            if (cboComp.Text == "Yahoo!ショッピング") km = 1;   // ag() asks for list page km of year ga
            if (cboComp.Text == "dショッピング") pageProc = 2;   // the start page is list page 1
            if (cboComp.Text == "モノタロウ") { ij = -1; il = ""; }
            if (cboComp.Text == "ヨドバシ.com") { kr = false; hv = ""; }
            if (cboComp.Text == "ラクマ") { f537(); }
            ic = 0;
            if (cboComp.Text == "ビックカメラ")
            {
                ga = DateTime.Today.Year;       // the start page is page 1 of this year's list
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
        private void I()
        {
            processingStarted = false;
            timer1.Enabled = false;
            lblStatus.ForeColor = SystemColors.ControlText;
            lblStatus.BackColor = Color.PaleTurquoise;
            lblStatus.Text = "購入履歴取得";
            UpdateTotals();
            if (chk色付.Checked)
            {
                ColorRowsByOrder();
            }
        }

        private void FinishProcessing() => I();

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
                for (int r = 0; r < lh.Rows.Count; r++)
                {
                    if (lh.Rows[r].Visible && double.TryParse(Convert.ToString(lh[columns[c], r].Value), out double value))
                    {
                        sum += value;
                    }
                }
                totals[c].Text = sum.ToString("N0");
            }
        }

        private void RefreshHighlight()
        {
            lblStatus.Refresh();
        }

        /// <summary>
        /// Cuts the period to the day lists: From's day and To's day replace the pickers' days.
        /// </summary>
        private void getOrderDate(ref DateTime fromDate, ref DateTime toDate)
        {
            fromDate = new DateTime(fromDate.Year, fromDate.Month, cboDay1.SelectedIndex + 1);
            toDate = new DateTime(toDate.Year, toDate.Month, cboDay2.SelectedIndex + 1);
        }

        private void AdjustDateRange(ref DateTime fromDate, ref DateTime toDate) => getOrderDate(ref fromDate, ref toDate);
        private void A(ref DateTime fromDate, ref DateTime toDate) => getOrderDate(ref fromDate, ref toDate);

        private string H(string url) => NormalizeUrl(url);
        private string g(string text) => DecodeEntities(text);

        /// <summary>
        /// Reads the page that is already loaded, for the builders that handle their first page in
        /// place.
        /// </summary>
        private async void ReceiveOldPageProc()
        {
            await l();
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

        private class be : RowComparer
        {
            public be(SortOrder sortOrder) : base(sortOrder) { }
        }

        // One instance is made and reset before an order page is read.
        private class ParseState
        {
            public void Reset() { }
        }

        private class bd : ParseState
        {
            public void A() => Reset();
        }

        private class ParsePreparation : ParseState
        {
            public void Run() => Reset();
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
