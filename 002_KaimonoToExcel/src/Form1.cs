/*
 * Builds the next page address for each shopping site's order-history crawl, and handles the
 * form's filtering, row colouring, date pickers and helper buttons. The list builders read and
 * advance pageProc, and the detail builders scan dgv from the shared cursor currentRow to the next
 * row with an order number. Several detail builders also store each order's address in
 * orderUrlTable so later steps can look it up. An empty string is returned when no address is
 * produced. The filter handler hides grid rows by two keyword boxes, a free or paid choice and a
 * date range, then refreshes totals and the alternating order colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Media;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Web.WebView2.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.Util;
using HtmlAgilityPack;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace KaimonoToExcel{
	public partial class Form1:Form{
	
		/// <summary>
		/// On the first call (pageProc 1), the page already shown is handed to ReceiveOldPageProc
		/// and no address is returned. Each later call returns the list page for pageProc and sets
		/// iBackNavi; for example, pageProc 2 gives curPage=2 and leaves pageProc at 3.
		/// </summary>
		private string Qoo10NextOrderListUrl(){//Qoo10	次ページがあれば開く　ページ遷移時は、iBackNavi=trueとする
			DateTime fDate=System.Convert.ToDateTime(dtpFrom.Value);
			DateTime tDate=System.Convert.ToDateTime(dtpTo.Value);
			AdjustDateRange(ref fDate,ref tDate);					//対象期間の開始日/終了日を取得
			
			if(pageProc == 1){
				ReceiveOldPageProc();
				pageProc++;
				iBackNavi=false;
				return "";
			}
			string url="https://www.qoo10.jp/gmkt.inc/My/OrderContractList.aspx?curPage="+pageProc.ToString();
			pageProc++;
			iBackNavi=true;
			return url;
		}

		/// <summary>
		/// Never yields an address. From the second page on, it hands the page already loaded to
		/// ReceiveOldPageProc, and it always clears iBackNavi.
		/// </summary>
		private string AmazonNextOrderListUrl(){//amazon
			System.DateTime fDate=Convert.ToDateTime(dtpFrom.Value);
			System.DateTime tDate=Convert.ToDateTime(dtpTo.Value);
			AdjustDateRange(ref fDate,ref tDate);					//対象期間の開始日/終了日を取得
			if(pageProc > 1){
				ReceiveOldPageProc();
			}
			iBackNavi=false;
			return "";
		}
		private string RakutenNextOrderPageUrl(){//樂天市場	キャンセル以外の注文番号を探す
			string orderNo = "";
			// currentRow is a shared row cursor. After a break it still points at the found row, so the
			// caller must advance it, or the same order is returned again. Rows with no number, or
			// with a product marked cancelled, are passed over.
			for(; currentRow<dgv.Rows.Count; currentRow++){
				object orderNoValue = dgv["注文番号",currentRow].Value;
				if(orderNoValue != null && orderNoValue.ToString() != ""){
					orderNo = orderNoValue.ToString();
					if(!(dgv["商品名",currentRow].Value?.ToString()??"").StartsWith("×キャンセル×")){
						break;
					} else{
						orderNo = "";
						continue;
					}
				} else{
						continue;
				}
			}
			// A found order number that has no entry in orderUrlTable yields an empty string, just
			// as running out of rows does.
			if(orderNo != ""){
				if(orderUrlTable[orderNo] == null){
					return "";
				}else{
					return orderUrlTable[orderNo]?.ToString()??"";
				}
			} else {
				return "";
			}
		}
		
		/// <summary>
		/// Starts the crawl from the fixed member history page, remembers it as orderListUrl and
		/// adds 3000 to pageProc; for example, pageProc 1 becomes 3001.
		/// </summary>
		private string NttxOrderHistoryUrl(){//nttXstore（Fドコモ)自動取得ページ_1
			string url= "https://nttxstore.jp/memberRegist/memberOrderHistory.asp";
			orderListUrl = url ;
			pageProc += 3000;
			return url;
		}

		/// <summary>
		/// Returns the order-mail page for the first row at or after currentRow that has an order
		/// number, without moving currentRow, so the caller must step the cursor past that row.
		/// </summary>
		private string NttxNextOrderMailUrl(){//nttXstore（Fドコモ)自動取得ページ_11
			string orderNo = "";
			for(; currentRow<dgv.Rows.Count; currentRow++){
				if(dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != ""){
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}

			if (orderNo == "") {return "";}
			string mailUrl;
			mailUrl="https://nttxstore.jp/memberRegist/memberTyumonMail.asp?OrderNo="+orderNo ;
			
			// The address is stored under its order number. If Add throws, for example for a
			// repeated order number, the empty catch keeps the earlier entry and the address is
			// still returned.
			try{
				orderUrlTable.Add(orderNo, mailUrl);	//集計値の注文番号も
			}catch{
			}
			
			return mailUrl;
		}

		/// <summary>
		/// Uses the same scan as the mail builder but stores nothing in orderUrlTable, so this
		/// address exists only in the return value.
		/// </summary>
		private string NttxNextOrderStatusUrl(){//nttXstore（Fドコモ)　注文状況ページ

			string orderNo = "";
			for ( ; currentRow<dgv.Rows.Count; currentRow++ ){
				if ( dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != ""){
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}
			if (orderNo == "") {return "";}
				return "https://nttxstore.jp/memberRegist/memberOrderStatus.asp?OrderNo="+orderNo ;	//集計用のURL
		}

		private string KumaponNextListPageUrl(){//KUMAPON 												ページング
			string url= "https://kumapon.jp/member";
			if (pageProc >1){
				url = url + "&page="+pageProc.ToString();
			}
			// This assignment replaces whatever the pageProc test built above. Every call
			// therefore returns the list with l=1 and page=pageProc; for example, pageProc 3 gives
			// ?l=1&page=3, and the counter then moves on by one.
			url= "https://kumapon.jp/member?l="+"1&page="+pageProc.ToString();
			pageProc++;
			return url;
		} 

		/// <summary>
		/// Returns the receipt page for the next row that has an order number and registers it in
		/// orderUrlTable. currentRow is left on that row.
		/// </summary>
		private string KumaponNextReceiptUrl(){//KUMAPON 												レシートページ
			string orderNo = "";

			dgv.Refresh();

			for (; currentRow<dgv.Rows.Count; currentRow++){
				if(dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != ""){
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}
			if (orderNo == "") {
				return "";
			}
			string receiptUrl= "https://kumapon.jp/purchases/"+ orderNo +"/receipt";
			try{
				orderUrlTable.Add(orderNo, receiptUrl);
			}catch{
			}
			return receiptUrl;
		}

		/// <summary>
		/// Returns the same fixed purchase-list address as MercariPurchasesUrl. Neither method
		/// reads or moves the page counters.
		/// </summary>
		private string MercariPurchaseListUrl(){//Kmercari
			return "https://jp.mercari.com/mypage/purchases";
		} 

		private string MercariPurchasesUrl(){//Kmercari
			return "https://jp.mercari.com/mypage/purchases";
		} 

		/// <summary>
		/// Starts a new purchase-list run by resetting the list page to 1 and replacing the item id
		/// list, the receipt flags and both hashtables with empty ones. RakumaNextPurchaseDetailUrl
		/// reads rakumaItemIds and rakumaNoReceipt side by side by index, so the two lists must
		/// grow together.
		/// </summary>
		private string RakumaStartPurchaseList(){//fril
			string url= "https://fril.jp/buy";
			rakumaListPage = 1;				//最初に常時回るタイマー用
			rakumaItemIds = new System.Collections.Generic.List<string>();
			pKaimonoNo11No = new System.Collections.Hashtable();
			pKaimonoNo11Ht = new System.Collections.Hashtable();
			rakumaNoReceipt = new System.Collections.Generic.List<bool>();
			return url;
		}

		/// <summary>
		/// The page number is appended as given; for example, page 2 gives buy?page=2.
		/// </summary>
		private string RakumaPurchaseListPageUrl(int page){//fril
			return "https://fril.jp/buy"+"?page="+page;
		}
		
		private string BicCameraOrderHistoryUrl(){//bicCamera_1
			// The year filter is the first four characters of dtpTo.Text, so the picker's text
			// must start with a four-digit year. Shorter text makes Substring throw.
			return "https://www.biccamera.com/bc/member/CMmOrderHistory.jsp?p=1&filterRs=ALL&filterTp=ALL&filterDm="+ dtpTo.Text.Substring(0, 4);
		}

		/// <summary>
		/// Clears the ページング flag and builds the page numbered by pageProc, filtered by the year
		/// held in 年管理. pageProc then moves on by one.
		/// </summary>
		private string BicCameraNextHistoryPageUrl(){//bicCamera_11
			ページング = 0;
			string url="https://www.biccamera.com/bc/member/MemOrderHistory.jsp?p="+pageProc.ToString()+"&filterDm="+年管理.ToString()+"&filterRs=ALL&filterTp=ALL&#history";
			pageProc++;
			return url;
		}
		
		/// <summary>
		/// Returns the history page for pageProc and advances the counter; for example, pageProc 1
		/// gives page=1 and leaves 2.
		/// </summary>
		private string DShoppingNextHistoryPageUrl(){//NTT Docomo
			string url= "https://dshopping.docomo.ne.jp/history/purchase?page="+ pageProc.ToString();
			pageProc++;
			return url;
		}

		/// <summary>
		/// Follows the same scan-and-register pattern as the other detail builders: it takes the
		/// first row from currentRow that has an order number, leaves the cursor on it and keeps
		/// one address per order number.
		/// </summary>
		private string DShoppingNextOrderDetailUrl(){//NTT Docomo cs
			string orderNo = "";
			for(; currentRow<dgv.Rows.Count; currentRow++){
				if(dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != ""){
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}
			if (orderNo == "") {return "";}

			string detailUrl;
			detailUrl="https://dshopping.docomo.ne.jp/history/purchase/detail?order_number=" + orderNo;
			
			try{
				orderUrlTable.Add(orderNo, detailUrl);	//集計値の注文番号も
			}catch{
			}
			
			return detailUrl;
		}

		/// <summary>
		/// Follows the same pattern again. Each order number's status page is registered once, and
		/// later duplicates are dropped by the empty catch.
		/// </summary>
		private string MercariNextOrderStatusUrl(){//メルカリ 											明細単位
			string orderNo = "";
			for(; currentRow<dgv.Rows.Count; currentRow++){
				if(dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != ""){
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}
			if (orderNo == "") {return "";}
			string statusUrl="https://www.mercari.com/jp/transaction/order_status/" + orderNo + "/";

			try{
				orderUrlTable.Add(orderNo, statusUrl);
			}catch{
			}	

			return statusUrl;

		}	
		//////////////fril/////////////
		private string RakumaNextPurchaseDetailUrl(){//fril 通販
			string itemId = "";
			// This uses currentRow directly, with no bounds check, so it must stay below the count of
			// rakumaItemIds. rakumaNoReceipt runs parallel to it. This method advances the cursor itself.
			itemId = rakumaItemIds[currentRow];
			string kaimonoNoFril;
			// A false flag selects the receipt page; a true flag selects the plain purchase page
			// for the same item id.
			if (rakumaNoReceipt[currentRow] == false){
				kaimonoNoFril = "https://web.fril.jp/v2/purchase/receipt/item?is_web=1&item_id="+itemId;
			}else{
				kaimonoNoFril = "https://web.fril.jp/v2/purchase/item?is_web=1&item_id="+itemId;
			}
			currentRow++;
			
			
			// The key is the item id rather than an order number. A repeated item id keeps its
			// first address.
			try{
				orderUrlTable.Add(itemId, kaimonoNoFril);
			}catch{
			}
			
			return kaimonoNoFril;
		}

		private string BicCameraNextOrderDetailUrl(){//bicCamera 												明細ページ　"/"を含む注文番号は除く
			string orderNo = "";
			for(; currentRow<dgv.Rows.Count; currentRow++){
				// Order numbers that contain a slash are passed over like empty ones, so those
				// rows never get a detail page.
				if(dgv["注文番号",currentRow].Value != null && dgv["注文番号",currentRow].Value.ToString() != "" && dgv["注文番号",currentRow].Value.ToString().IndexOf("/") == -1){ 
					orderNo = dgv["注文番号",currentRow].Value.ToString() ;
					break;
				}
			}
			if (orderNo == "") {return "";}
			return "https://www.biccamera.com/bc/member/MemBcOrderHistoryDtl.jsp?ordno=" + orderNo;
		}	
		
		private string SampleHyakkatenDShoppingMyPageUrl(){//mnp
			return "https://shopping-3ple.dmkt-sp.jp/mypage/";
		} 
		
		private string SampleHyakkatenDShoppingListPageUrl(){//mnp	注文一覧のページ送り
				// Uses the list page and user id fields as they stand. perPage is fixed at 10 and
				// type at 1.
				return "https://shopping-3ple.dmkt-sp.jp/mypage/pagingAjax"	+"?page="+sampleHyakkatenDShoppingListPage.ToString()+"&perPage=10"	+"&type=1"+"&userId="+sampleHyakkatenDShoppingUserId;
		}              

		/// <summary>
		/// Asks the auction web service for one auction and deserialises the XML reply into
		/// ResultSet. It writes the item URL back through itemUrl, and the first image's URL
		/// through imageUrl only when that image is present. Any failure is swallowed, leaving the
		/// ref values as they were before the failing step.
		/// </summary>
		private void GetAuctionItemInfo(string auctionId, ref string imageUrl, ref string itemUrl){//ヤフオク商品情報取得
			string requestUrl="http://auctions.yahooapis.jp/AuctionWebService/V2/auctionItem?appid=YOUR_YAHOO_APP_ID&auctionID="+auctionId;
			try{
				WebRequest request=WebRequest.Create(requestUrl);
				request.Proxy=WebProxy.GetDefaultProxy();
				using(WebResponse response=request.GetResponse())
				using(StreamReader reader=new StreamReader(response.GetResponseStream())){
					System.Xml.Serialization.XmlSerializer serializer=new System.Xml.Serialization.XmlSerializer(typeof(ResultSet));
					ResultSet resultSet=(ResultSet)serializer.Deserialize(reader);
					itemUrl=resultSet.Result.AuctionItemUrl;
					if(resultSet.Result.Img.Image1 != null){
						imageUrl=resultSet.Result.Img.Image1.Value;
					}
				}
			}catch{
			}
		}

		/// <summary>
		/// Hiding the browser moves the splitter past the container width, which collapses the
		/// right panel. Showing it sets the splitter 600 pixels from the right edge. When the site
		/// name contains メルカリ, the browser stays hidden even though the splitter and the caption
		/// switch to the shown state.
		/// </summary>
		private void btnサイト情報表示_Click(object sender, EventArgs e){//サイト情報の表示/非表示
			if(webB.Visible){
				webB.Visible=false;
				splitContainer.SplitterDistance=splitContainer.Width+20;
				btnサイト情報表示.Text="サイト情報表示";
				return;
			}
			if(cboComp.Text.IndexOf("メルカリ") == -1){
				webB.Visible=true;
			}
			splitContainer.SplitterDistance=splitContainer.Width-600;
			btnサイト情報表示.Text="サイト情報非表示";
		}

		private void menuDummy1_Click(object sender, EventArgs e){
		}

		private void menuDummy2_Click(object sender, EventArgs e){
		}

		/// <summary>
		/// On each tick the fetch button gets a random text colour and the inverse of it as
		/// background. Random.Next excludes its upper bound, so each channel falls in 0 to 254.
		/// </summary>
		private void timerColor_Tick(object sender, EventArgs e){
			System.Random rnd=new System.Random();
			int red=rnd.Next(0,255);
			int green=rnd.Next(0,255);
			int blue=rnd.Next(0,255);
			btnGetList.ForeColor=Color.FromArgb(255, red, green, blue);
			btnGetList.BackColor=InvertColor(btnGetList.ForeColor);
			if(isColorBlink){
				RefreshHighlight();
			}
		}

		private Color InvertColor(Color color){//反転色
			// XOR with 255 flips each 8-bit channel; for example, (10, 200, 255) becomes (245, 55,
			// 0). The three-argument FromArgb makes the result opaque, whatever alpha the input
			// had.
			return Color.FromArgb(color.R ^ 255, color.G ^ 255, color.B ^ 255);
		}

		/// <summary>
		/// Watches for navigation to the developer site and copies the value of the code parameter
		/// into yahooAuthCode. Any parameter whose name starts with code matches, so the last such
		/// parameter wins. A URL with no '?' is split from its start, because IndexOf returns -1
		/// and the substring starts at 0.
		/// </summary>
		private void webBrowserAuth_Navigated(object sender, WebBrowserNavigatedEventArgs e){//認可コードを取得
			string url=e.Url.ToString();
			if(url.StartsWith("http://developer.yahoo.co.jp")){
				int queryIndex=url.IndexOf('?');
				foreach(string param in url.Substring(queryIndex+1).Split(new char[]{'&'})){
					if(param.StartsWith("code")){
						string[] keyValue=param.Split(new char[]{'='});
						yahooAuthCode=keyValue[1];
					}
				}
			}
		}

		private void btnYahooAuth_Click(object sender, EventArgs e){
			// The authorisation code from this flow is read back by webBrowserAuth_Navigated when
			// the redirect reaches the developer site.
			NavigateTo("https://auth.login.yahoo.co.jp/yconnect/v1/authorization?response_type=code&client_id=YOUR_YAHOO_APP_ID&redirect_uri=http://developer.yahoo.co.jp/start/&scope=openid");
		}

		/// <summary>
		/// Remembers which picker opened and the year it showed, and starts Timer9_2.
		/// isDatePickerOpen and pickerYear let dtp_ValueChanged tell a year change apart from a
		/// month pick while the calendar is open.
		/// </summary>
		private void dtp_DropDown(object sender, EventArgs e){
			currentDatePicker=(DateTimePicker)sender;
			Timer9_2.Enabled=true;
			isDatePickerOpen=true;
			pickerYear=currentDatePicker.Value.Year;
		}

		private void dtp_CloseUp(object sender, EventArgs e){
			Timer9_2.Enabled=false;
			isDatePickerOpen=false;
		}

		/// <summary>
		/// Runs once per drop-down: it stops its own timer, then sends Ctrl+Up to the picker so the
		/// open calendar steps out of the day view.
		/// </summary>
		private void timerDatePicker_Tick(object sender, EventArgs e){//月選択表示に切り替える
			Timer9_2.Enabled=false;
			currentDatePicker.Select();
			SendKeys.SendWait("^{UP}");
		}

		/// <summary>
		/// While the calendar is open, a change within the same year counts as a month pick, and
		/// Enter closes the calendar; a year change only updates pickerYear. The matching day list
		/// is then rebuilt for that month. For example, a 30-day month gives 1日 to 30日, with the
		/// From list set to its first day and the other to its last.
		/// </summary>
		private void dtp_ValueChanged(object sender, EventArgs e){//日の選択肢を作り直す
			currentDatePicker=(DateTimePicker)sender;
			if(isDatePickerOpen){
				if(pickerYear != currentDatePicker.Value.Year){
					pickerYear=currentDatePicker.Value.Year;
				}else{
					currentDatePicker.Select();
					SendKeys.SendWait("{ENTER}");
				}
			}
			pickerYear=currentDatePicker.Value.Year;
			int month=currentDatePicker.Value.Month;
			int days=DateTime.DaysInMonth(pickerYear, month);
			ComboBox dayCombo;
			if(currentDatePicker.Name.IndexOf("From") >= 0){
				dayCombo=cboDay1;
			}else{
				dayCombo=cboDay2;
			}
			dayCombo.Items.Clear();
			for(int d=0; d<days; d++){
				dayCombo.Items.Add((d+1).ToString()+"日");
			}
			if(currentDatePicker.Name.IndexOf("From") >= 0){
				dayCombo.SelectedIndex=0;
				return;
			}
			dayCombo.SelectedIndex=dayCombo.Items.Count-1;
		}

		private void menuDummy3_Click(object sender, EventArgs e){
		}

		private void btn絞り込み_Click(object sender, EventArgs e){//絞り込み
			// Full-width spaces become plain spaces so that either kind separates keywords. An
			// empty box splits into one empty word.
			string filterText=cbo検索.Text.ToLower().Replace("\u3000"," ");
			string[][] keywords=new string[2][];
			keywords[0]=filterText.ToLower().Split(new char[]{' '});
			filterText=cbo検索2.Text.ToLower().Replace("\u3000"," ");
			keywords[1]=filterText.ToLower().Split(new char[]{' '});
			bool[][] isMatch=new bool[2][];
			isMatch[0]=new bool[dgv.Rows.Count];
			isMatch[1]=new bool[dgv.Rows.Count];
			for(int r=0; r<dgv.Rows.Count; r++){
				dgv.Rows[r].Visible=true;
				isMatch[0][r]=true;
				isMatch[1][r]=true;
			}
			string prevOrderNo="";
			double subTotal=0;
			// The running subtotal for the payment preset starts from row 0, so row 0 must hold an
			// order number and a subtotal.
			if(dgv.Rows.Count > 0){
				prevOrderNo=dgv["注文番号",0].Value.ToString();
				subTotal=Convert.ToDouble(dgv["小計",0].Value);
			}
			// Day index 0 means day 1, and both ends fall at midnight. An order date with a time
			// part on the last day therefore lies after toDate.
			DateTime fromDate=new DateTime(dtpFrom.Value.Year, dtpFrom.Value.Month, cboDay1.SelectedIndex+1);
			DateTime toDate=new DateTime(dtpTo.Value.Year, dtpTo.Value.Month, cboDay2.SelectedIndex+1);
			bool isDateFilter;
			// The date filter is off only when the day lists cover the whole months, from the
			// first day to the last.
			if(cboDay1.SelectedIndex == 0 && cboDay2.SelectedIndex == cboDay2.Items.Count-1){
				isDateFilter=false;
			}else{
				isDateFilter=true;
			}
			bool[] isCondition=new bool[2];
			int lastRow=dgv.Rows.Count-1;
			for(int r=0; r<dgv.Rows.Count; r++){
				for(int k=0; k<keywords.Length; k++){
					string work="";
					isCondition[k]=false;
					// A single word may name a preset condition, and an unknown one falls to
					// default and is matched as text. An empty box's single empty word is found in
					// every row, so it hides nothing.
					if(keywords[k].Length == 1){
						isCondition[k]=true;
						switch(keywords[k][0]){
						// Adds up 小計 over consecutive rows of one order. At the order's last row,
						// if subtotal plus that row's fee equals the billed amount, every row of
						// the order is marked unmatched. For example, subtotals 1000 and 500 with
						// fee 300 hide the order when billing is 1800 and keep it when billing is
						// 1500.
						case "販売価格以下で支払(ポイントや割引等利用)":
							if(r != lastRow && dgv["注文番号",r+1].Value.ToString() == prevOrderNo){
								subTotal+=Convert.ToDouble(dgv["小計",r+1].Value);
								prevOrderNo=dgv["注文番号",r+1].Value.ToString();
								break;
							}
							double shippingFee=Convert.ToDouble(dgv["配送料_手数料",r].Value);
							double billing=Convert.ToDouble(dgv["請求金額",r].Value);
							if(subTotal+shippingFee == billing){
								string orderNo=dgv["注文番号",r].Value.ToString();
								for(int j=r; j>=0 && orderNo == dgv["注文番号",j].Value.ToString(); j--){
									isMatch[k][j]=false;
								}
							}
							if(r != lastRow){
								subTotal=Convert.ToDouble(dgv["小計",r+1].Value);
								prevOrderNo=dgv["注文番号",r+1].Value.ToString();
							}
							break;
						case "ポイント利用で購入":
							if(Convert.ToDouble(dgv["利用ポイント",r].Value) == 0){
								isMatch[k][r]=false;
							}
							break;
						case "ギフト券利用で購入":
							// Returning here skips the totals and colour updates and leaves every
							// row visible, because visibility was already reset above.
							if(cboComp.Text.ToLower().IndexOf("amazon") == -1){
								MessageBox.Show("Amazon製品以外でギフト券利用の絞り込みには対応しておりません。");
								return;
							}
							if(Convert.ToDouble(dgv["ギフト券",r].Value) == 0){
								isMatch[k][r]=false;
							}
							break;
						case "割引利用で購入":
							if(Convert.ToDouble(dgv["割引",r].Value) == 0){
								isMatch[k][r]=false;
							}
							break;
						case "クーポン利用で購入":
							work=Convert.ToString(dgv["割引種類",r].Value);
							if(work.IndexOf("クーポン") == -1){
								isMatch[k][r]=false;
							}
							break;
						case "セール時購入":
							work=Convert.ToString(dgv["割引種類",r].Value);
							if(work.IndexOf("セール") == -1){
								isMatch[k][r]=false;
							}
							break;
						case "定期便購入":
							if(cboComp.Text.ToLower().IndexOf("amazon") == -1){
								MessageBox.Show("Amazon製品以外で定期便購入の絞り込みには対応しておりません。");
								return;
							}
							work=Convert.ToString(dgv["割引種類",r].Value);
							if(work.IndexOf("定期便") == -1){
								isMatch[k][r]=false;
							}
							break;
						case "デジタル販売製品(kindle書籍/amazonアプリ)":
							if(cboComp.Text.ToLower().IndexOf("amazon") == -1){
								MessageBox.Show("Amazon製品以外でデジタル販売製品の絞り込みには対応しておりません。");
								return;
							}
							work=Convert.ToString(dgv["注文番号",r].Value);
							if(!work.StartsWith("D")){
								isMatch[k][r]=false;
							}
							break;
						case "デジタル販売製品以外":
							if(cboComp.Text.ToLower().IndexOf("amazon") == -1){
								MessageBox.Show("Amazon製品以外でデジタル販売製品の絞り込みには対応しておりません。");
								return;
							}
							work=Convert.ToString(dgv["注文番号",r].Value);
							if(work.StartsWith("D")){
								isMatch[k][r]=false;
							}
							break;
						case "追跡番号有り":
							// Only rows with an empty tracking number are marked unmatched, and
							// only when tracking fetch is enabled and the tracking column is shown
							// and ticked; otherwise every row passes.
							if(fetchShippingEnabled && chk追跡.Visible && chk追跡.Checked && (dgv["追跡番号",r].Value == null || dgv["追跡番号",r].Value.ToString() == "")){
								isMatch[k][r]=false;
							}
							break;
						default:
							isCondition[k]=false;
							break;
						}
					}
					// In the text match, each word must appear somewhere in the lower-cased
					// product name, payment method and card digits, which are joined by tabs. A
					// missing product name is searched as 商品名不明.
					if(!isCondition[k]){
						for(int w=0; w<keywords[k].Length; w++){
							if(dgv["商品名",r].Value == null){
								work="商品名不明";
							}else{
								work=dgv["商品名",r].Value.ToString();
							}
							work=work+"\t"+Convert.ToString(dgv["支払方法",r].Value);
							work=work+"\t"+Convert.ToString(dgv["カード番号の一部",r].Value);
							if(work.ToLower().IndexOf(keywords[k][w]) == -1){
								isMatch[k][r]=false;
							}
						}
					}
				}
			}
			for(int r=0; r<dgv.Rows.Count; r++){
				// With the second box empty, only the first box's result counts. Otherwise a row
				// stays visible when it matches either box.
				if(keywords[1][0] == ""){
					if(dgv.Rows[r].Visible){
						dgv.Rows[r].Visible=isMatch[0][r];
					}
				}else if(!isMatch[0][r] && !isMatch[1][r]){
					dgv.Rows[r].Visible=false;
				}
				// The free or paid choice hides whole orders by walking up and down from the row
				// while the order number stays the same. 無料以外 compares the billed text with "0"
				// exactly, while 無料のみ converts it to a number.
				string freeFilter=cbo無料.Text;
				if(freeFilter == "無料以外" && Convert.ToString(dgv["請求金額",r].Value) == "0"){
					for(int j=r; j>=0; j--){
						if(dgv["注文番号",j].Value.ToString() != dgv["注文番号",r].Value.ToString()){
							break;
						}
						dgv.Rows[j].Visible=false;
					}
					for(int j=r; j<dgv.RowCount; j++){
						if(dgv["注文番号",j].Value.ToString() != dgv["注文番号",r].Value.ToString()){
							break;
						}
						dgv.Rows[j].Visible=false;
					}
				}else if(freeFilter == "無料のみ" && Convert.ToDouble(dgv["請求金額",r].Value) != 0){
					for(int j=r; j>=0; j--){
						if(dgv["注文番号",j].Value.ToString() != dgv["注文番号",r].Value.ToString()){
							break;
						}
						dgv.Rows[j].Visible=false;
					}
					for(int j=r; j<dgv.RowCount; j++){
						if(dgv["注文番号",j].Value.ToString() != dgv["注文番号",r].Value.ToString()){
							break;
						}
						dgv.Rows[j].Visible=false;
					}
				}
			}
			if(cboComp.Text.IndexOf("メルカリ") >= 0){
				for(int r=0; r<dgv.RowCount; r++){
					if(dgv["注文日",r].Value == null || dgv["注文日",r].Value.ToString() == ""){
						dgv.Rows[r].Visible=false;
					}
				}
				dgv.Refresh();
			}
			for(int r=0; r<dgv.Rows.Count; r++){
				// Only rows that are still visible and have an order date of at least ten
				// characters are tested. Rows with shorter dates are kept.
				if(isDateFilter && dgv.Rows[r].Visible && dgv["注文日",r].Value != null && dgv["注文日",r].Value.ToString().Length >= 10){
					DateTime orderDate=Convert.ToDateTime(dgv["注文日",r].Value);
					if(!(orderDate >= fromDate) || !(orderDate <= toDate)){
						dgv.Rows[r].Visible=false;
					}
				}
			}
			UpdateTotals();
			ColorRowsByOrder();
		}

		private void btn全表示_Click(object sender, EventArgs e){//絞り込み解除
			// Both day lists go back to the first and the last day, which turns the date filter off.
			cboDay1.SelectedIndex=0;
			cboDay2.SelectedIndex=cboDay2.Items.Count-1;
			for(int r=0; r<dgv.Rows.Count; r++){
				dgv.Rows[r].Visible=true;
			}
			cbo検索.Text="";
			cbo検索2.Text="";
			cbo無料.SelectedIndex=0;
			UpdateTotals();
			ColorRowsByOrder();
		}

		/// <summary>
		/// Switches colour at each change of order number among the visible rows only, so hidden
		/// rows don't break the alternation. The first visible order gets colorA, and with chk色付
		/// off both colours are white.
		/// </summary>
		private void ColorRowsByOrder(){//注文番号ごとに背景色を交互に変える
			Color colorA=Color.White;
			Color colorB=chk色付.Checked ? Color.FromArgb(211, 237, 251) : Color.White;
			bool isColorA=false;
			string prevOrderNo="";
			for(int r=0; r<dgv.Rows.Count; r++){
				if(dgv.Rows[r].Visible){
					string orderNo=dgv["注文番号",r].Value.ToString();
					if(orderNo != prevOrderNo){
						isColorA=!isColorA;
					}
					prevOrderNo=orderNo;
					if(isColorA){
						dgv.Rows[r].DefaultCellStyle.BackColor=colorA;
					}else{
						dgv.Rows[r].DefaultCellStyle.BackColor=colorB;
					}
				}
			}
		}

		/// <summary>
		/// Writes a file named like the input but with a .dll extension. It holds a 16-byte salt, a
		/// 16-byte IV and then the AES-128-CBC ciphertext of the Deflate-compressed input, and the
		/// input is deleted afterwards. The key comes from the password through PBKDF2, with a
		/// fresh random 16-byte salt and the default iteration count, which DecryptFile must match.
		/// </summary>
		private bool EncryptFile(string filePath, string password){//圧縮して暗号化し、.dllとして保存
			int readSize;
			byte[] buffer=new byte[4096];
			using(FileStream outStream=new FileStream(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath))+".dll", FileMode.Create, FileAccess.Write)){
				using(AesManaged aes=new AesManaged()){
					aes.BlockSize=128;
					aes.KeySize=128;
					aes.Mode=CipherMode.CBC;
					aes.Padding=PaddingMode.PKCS7;
					Rfc2898DeriveBytes deriveBytes=new Rfc2898DeriveBytes(password, 16);
					byte[] salt=deriveBytes.Salt;
					aes.Key=deriveBytes.GetBytes(16);
					aes.GenerateIV();
					ICryptoTransform encryptor=aes.CreateEncryptor(aes.Key, aes.IV);
					using(CryptoStream cryptoStream=new CryptoStream(outStream, encryptor, CryptoStreamMode.Write)){
						// The salt and IV go straight to outStream before any encrypted bytes, so
						// they sit unencrypted at the start of the file.
						outStream.Write(salt, 0, 16);
						outStream.Write(aes.IV, 0, 16);
						using(DeflateStream deflateStream=new DeflateStream(cryptoStream, CompressionMode.Compress)){
							using(FileStream inStream=new FileStream(filePath, FileMode.Open, FileAccess.Read)){
								while((readSize=inStream.Read(buffer, 0, 4096)) > 0){
									deflateStream.Write(buffer, 0, readSize);
								}
							}
						}
					}
				}
			}
			// The input is deleted only after every stream has been closed and the output has been
			// fully written.
			File.Delete(filePath);
			return true;
		}

		/// <summary>
		/// Reverses EncryptFile: it reads the salt and IV from the first 32 bytes and rebuilds the
		/// key from the password. It then decrypts and inflates into a file with the .dll extension
		/// removed, replacing any existing file. Nothing here catches exceptions, so a wrong
		/// password or a damaged file reaches the caller and the output may be left partly written.
		/// </summary>
		private bool DecryptFile(string filePath, string password){//.dllを復号して展開
			int readSize;
			byte[] buffer=new byte[4096];
			// The extension check ignores case. Any file not ending in .dll is refused before an
			// output file is created.
			if(string.Compare(Path.GetExtension(filePath), ".dll", true) != 0){
				MessageBox.Show("暗号化されたファイルではありません！"+Environment.NewLine+"復号に失敗しました。", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			using(FileStream outStream=new FileStream(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)), FileMode.Create, FileAccess.Write)){
				using(FileStream inStream=new FileStream(filePath, FileMode.Open, FileAccess.Read)){
					using(AesManaged aes=new AesManaged()){
						aes.BlockSize=128;
						aes.KeySize=128;
						aes.Mode=CipherMode.CBC;
						aes.Padding=PaddingMode.PKCS7;
						byte[] salt=new byte[16];
						inStream.Read(salt, 0, 16);
						byte[] iv=new byte[16];
						inStream.Read(iv, 0, 16);
						aes.IV=iv;
						aes.Key=new Rfc2898DeriveBytes(password, salt).GetBytes(16);
						ICryptoTransform decryptor=aes.CreateDecryptor(aes.Key, aes.IV);
						using(CryptoStream cryptoStream=new CryptoStream(inStream, decryptor, CryptoStreamMode.Read)){
							using(DeflateStream deflateStream=new DeflateStream(cryptoStream, CompressionMode.Decompress)){
								while((readSize=deflateStream.Read(buffer, 0, 4096)) > 0){
									outStream.Write(buffer, 0, readSize);
								}
							}
						}
					}
				}
			}
			return true;
		}

		private void btnHelp_Click(object sender, EventArgs e){
			try{
				Process.Start(helpFilePath);
			}catch{
				// Any failure to start the help file is reported as the file not being found.
				MessageBox.Show("ヘルプの起動に失敗しました。"+helpFilePath+"がみつかりません。");
			}
		}

		private void btnVideo_Click(object sender, EventArgs e){
			try{
				Process.Start("https://www.youtube.com/watch?v=kFukV_iv0dk");
			}catch{
				MessageBox.Show("ブラウザの起動に失敗しました。");
			}
		}

		private void cbo検索_KeyPress(object sender, KeyPressEventArgs e){//Enterで絞り込み
			// Enter runs the filter directly and is marked handled, so the combo box does not also
			// process the key.
			if(e.KeyChar == '\r'){
				e.Handled=true;
				btn絞り込み_Click(null, null);
			}
		}

		private void btnGetList_Click(object sender, EventArgs e){
			btnGetList.Text="処理中";
			btnGetList.Refresh();
			RunAggregate();
		}

		/// <summary>
		/// Clears the read-only attribute before each delete, because File.Delete refuses read-only
		/// files. It recurses into subfolders so that each folder is empty when the non-recursive
		/// Directory.Delete runs.
		/// </summary>
		private void DeleteDirectory(string dirPath){//読み取り専用ファイルも含めて削除
			if(!Directory.Exists(dirPath)){
				return;
			}
			foreach(string file in Directory.GetFiles(dirPath)){
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}
			foreach(string dir in Directory.GetDirectories(dirPath)){
				DeleteDirectory(dir);
			}
			Directory.Delete(dirPath, false);
		}

		private void btnSetting_Click(object sender, EventArgs e){
			// The browser is sent to a blank page before the modal settings dialog opens. The
			// dialog is disposed once it closes.
			NavigateTo("about:blank");
			FormSetting formSetting=new FormSetting();
			formSetting.ShowDialog();
			formSetting.Dispose();
		}

		/// <summary>
		/// Acts only when the cache folder exists: it starts the batch file and exits the
		/// application at once, without waiting for the batch to finish.
		/// </summary>
		private void MoveWebViewCache(){//WebView2のキャッシュを移動して終了
			if(Directory.Exists("./KaimonoToExcel.exe.WebView2/EBWebView")){
				new Process(){ StartInfo={ FileName="MoveCache.bat" } }.Start();
				Application.Exit();
			}
		}

		private void chk追跡_CheckedChanged(object sender, EventArgs e){//配送情報列の表示切替
			// The four delivery columns are always shown or hidden together.
			if(chk追跡.Checked){
				dgv.Columns["配送会社"].Visible=true;
				dgv.Columns["追跡番号"].Visible=true;
				dgv.Columns["到着日"].Visible=true;
				dgv.Columns["発送先"].Visible=true;
				return;
			}
			dgv.Columns["配送会社"].Visible=false;
			dgv.Columns["追跡番号"].Visible=false;
			dgv.Columns["到着日"].Visible=false;
			dgv.Columns["発送先"].Visible=false;
		}

		private void btnDisplaySetting_Click(object sender, EventArgs e){
			Process.Start("ms-settings:easeofaccess-display");
		}

		private void txtContinue_LinkClicked(object sender, LinkClickedEventArgs e){
			Process.Start(e.LinkText);
		}

		private void menuActionA_Click(object sender, EventArgs e){
			MenuActionA();
		}

		private void menuActionB_Click(object sender, EventArgs e){
			MenuActionB();
		}

		/// <summary>
		/// Looks in the application folder for the license module, first as an .exe and then as a
		/// .dll; with neither present, licenseAvailable is cleared. The module is loaded by
		/// reflection, using the file name after the last backslash as its module name. A type is
		/// then created with one string argument and a method is invoked on it. Any failure is
		/// swallowed, and only the cursor is restored.
		/// </summary>
		private void btnクレジットカード_Click(object sender, EventArgs e){//ライセンスモジュールのクレジット画面を開く
			Cursor.Current=Cursors.WaitCursor;
			string licensePath="";
			if(File.Exists(appDirectory+"Pelrira.License.exe")){
				licensePath=appDirectory+"Pelrira.License.exe";
			}else if(File.Exists(appDirectory+"Pelrira.License.dll")){
				licensePath=appDirectory+"Pelrira.License.dll";
			}else{
				licenseAvailable=false;
				Cursor.Current=Cursors.Default;
				return;
			}
			try{
				string[] pathParts=licensePath.Split(new char[]{'\\'});
				string moduleName=pathParts[pathParts.Length-1];
				Type licenseType=Assembly.LoadFrom(licensePath).GetModule(moduleName).GetType("Pelrira.Util.License");
				object license=Activator.CreateInstance(licenseType, BindingFlags.CreateInstance, null, new object[]{"Kaim"}, null);
				licenseType.GetMethod("JumpCreditKaiC").Invoke(license, null);
			}catch{
			}
			Cursor.Current=Cursors.Default;
		}

		private void cbo店頭_CheckedChanged(object sender, EventArgs e){//店頭列の表示切替
			if(cbo店頭.Checked){
				dgv.Columns["店頭"].Visible=true;
				return;
			}
			dgv.Columns["店頭"].Visible=false;
		}
	}
}
