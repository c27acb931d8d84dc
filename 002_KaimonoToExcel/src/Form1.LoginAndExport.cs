/*
 * Fills order rows of the grid from a Rakuten order-detail page, drives the embedded WebView2 page
 * (year search, navigation), asks for login details, and moves the grid to and from Google Sheets,
 * xlsx and CSV files. Parsing relies on shared form state: currentRow must point at the first grid
 * row of the order before ParseRakutenOrderDetailAsync runs, and afterwards it points just past
 * every row that carries that order number. The parser writes item amounts to each item row and
 * order-level amounts to the order's last item row, while adding both into the num* total boxes.
 * Exports read the grid through GridRows, and imports turn text back into cell values through
 * CellValueOf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System.Text.RegularExpressions;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace KaimonoToExcel
{
 public partial class Form1 : Form
 {
  private async Task ParseRakutenOrderDetailAsync(string html, string orderType)
  {
   StringReader reader = new StringReader(html);
   new ParseState().Reset();
   double unitPrice = 0.0;
   double quantity = 0.0;
   double shippingFee = 0.0;
   double pointsUsed = 0.0;
   double coupon = 0.0;
   string cardLast4 = "";
   string payment = "";
   string carrier = "";
   string trackingNumber = "";
   DateTime paidDate = new DateTime(1900, 1, 1);
   int itemCount = 0;
   // The order's row count is found first. For example, if rows 5, 6 and 7 hold order A, row 8
   // holds order B and currentRow is 5, then itemCount ends at 3.
   string firstOrderNumber = dgv["注文番号", currentRow + itemCount].Value.ToString();
   do
   {
    itemCount++;
   }
   while (currentRow + itemCount < dgv.RowCount && !(dgv["注文番号", currentRow + itemCount].Value.ToString() != firstOrderNumber));
   int startRow = currentRow;
   Match match;

   // A cancelled order gets only its payment cell marked, and the cursor moves on by one row
   // rather than by itemCount.
   if (html.IndexOf("キャンセルされています") >= 0)
   {
    dgv["支払方法", currentRow].Value = "キャンセル";
    currentRow++;
    ShowCurrentRow(null, null);
    return;
   }

   bool isBooks = false;
   if (html.IndexOf("楽天ブックス</a>") >= 0)
   {
    isBooks = true;
   }

   // Tracking is fetched only when the feature is on and the checkbox is both visible and checked.
   // Pages for 楽天ブックス orders skip it.
   if (fetchShippingEnabled && chk追跡.Visible && chk追跡.Checked && !isBooks)
   {
    ForrmRakutenWait waitForm = null;
    if (html.IndexOf(">配送状況を確認する<") >= 0)
    {
     waitForm = new ForrmRakutenWait();
     waitForm.Show();
     waitForm.Top = this.Top + 20;
     waitForm.Left = this.Left + 20;
    }
    // The page is re-read every 500 ms until the 配送状況を確認する link text is gone, that is, until the
    // page has loaded the shipping details. The wait form exists only if that text was present at
    // the start.
    while (html.IndexOf(">配送状況を確認する<") >= 0)
    {
     waitForm.TopMost = false;
     await Task.Delay(500);
     await RefreshPageHtmlAsync();
     html = pageHtml;
    }
    if (waitForm != null)
    {
     waitForm.Close();
    }
    // The rendered page text is scanned here, not the HTML. It is copied to the clipboard and
    // pasted into the cleared txtHtml, and DoEvents lets the paste land before the text is read.
    txtHtml.Text = "";
    await Task.Delay(300);
    await CopyPageTextAsync();
    txtHtml.Paste();
    System.Windows.Forms.Application.DoEvents();
    StringReader textReader = new StringReader(txtHtml.Text);
    while (textReader.Peek() >= 0)
    {
     string text = textReader.ReadLine();
     // Only a line that holds all six table headings counts as the start of the shipping table.
     if (text.IndexOf("送付先") >= 0 && text.IndexOf("商品") >= 0 && text.IndexOf("単価") >= 0 && text.IndexOf("個数") >= 0 && text.IndexOf("税率") >= 0 && text.IndexOf("送料") >= 0)
     {
      // Within the next 7 lines, a line with 電話： is searched for. The third line after it is
      // stored as a status note, but only if it mentions ordering, shipping or delivery.
      for (int i = 0; i < 7; i++)
      {
       text = textReader.ReadLine();
       if (text.IndexOf("電話：") >= 0)
       {
        text = textReader.ReadLine();
        text = textReader.ReadLine();
        text = textReader.ReadLine();
        if (text.IndexOf("ご注文") >= 0 || text.IndexOf("発送") >= 0 || text.IndexOf("配送") >= 0 || text.IndexOf("配達") >= 0)
        {
         dgv["追跡番号", currentRow].Value = text;
        }
        break;
       }
      }
      // The carrier and the slip number are searched for in up to 25 further lines, and the first
      // of each is kept. Carrier text saying no status detail is offered becomes その他. Finding the
      // slip number ends the scan.
      for (int j = 0; j < 25; j++)
      {
       text = textReader.ReadLine();
       if (carrier == "" && (match = Regex.Match(text.ToLower(), "配送業者([^<]*)")) != Match.Empty)
       {
        carrier = match.Groups[1].Value.Trim();
        if (carrier.IndexOf("配送ステータス詳細を提供しておりません") >= 0)
        {
         carrier = "その他";
        }
        dgv["配送会社", currentRow].Value = carrier;
       }
       if (trackingNumber == "" && (match = Regex.Match(text.ToLower(), "伝票番号([^<]*)")) != Match.Empty)
       {
        trackingNumber = match.Groups[1].Value.Trim();
        dgv["追跡番号", currentRow].Value = trackingNumber;
        break;
       }
      }
      break;
     }
    }
   }

   // The main pass reads the HTML line by line until the line with the total billed amount.
   while (reader.Peek() >= 0)
   {
    string line = reader.ReadLine();
    if (line.IndexOf("order-info__number") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "order-info__number\">([^<]*)<")) != Match.Empty)
    {
     string orderNumber = match.Groups[1].Value;
     try
     {
      // Any exception from Add is swallowed, so the scan carries on.
      orderUrlTable.Add(orderNumber, orderType);
     }
     catch
     {
     }
    }
    // Quantity and unit price are only held here. They reach the grid when the item's total-price
    // line comes, so each item's total must follow its quantity and price.
    if (line.IndexOf("item-detail__order-num") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "item-detail__order-num\">([,0-9]+)<")) != Match.Empty)
    {
     quantity = Convert.ToDouble(match.Groups[1].Value);
    }
    if (line.IndexOf("item-detail__price-num") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "item-detail__price-num\">([,0-9]+)円<")) != Match.Empty)
    {
     unitPrice = Convert.ToDouble(match.Groups[1].Value);
    }
    if (line.IndexOf("item-detail__totalprice-num") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "item-detail__totalprice-num\">([,0-9]+)円<")) != Match.Empty)
    {
     // Each item total fills the current row and moves currentRow down one. For example, quantity
     // 2, price 1500 and total 3000 fill one row, and num小計 grows by 3000.
     double itemTotal = Convert.ToDouble(match.Groups[1].Value);
     dgv["数量", currentRow].Value = quantity;
     dgv["単価", currentRow].Value = unitPrice;
     dgv["小計", currentRow].Value = itemTotal;
     num小計.Text = (Convert.ToDouble(num小計.Text) + itemTotal).ToString("N0");
     currentRow++;
    }
    // A price-tax note without 税込 marks the row currentRow points to at that moment as
    // tax-exclusive at 10.
    if (line.IndexOf("item-detail__price-tax") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "item-detail__price-tax\">([^<]*)<")) != Match.Empty && match.Groups[1].Value.IndexOf("税込") == -1)
    {
     dgv["税別", currentRow].Value = "税別";
     dgv["消費税", currentRow].Value = 10;
    }
    if (line.IndexOf("receipt-table__heading\">お支払い方法<") >= 0)
    {
     string cardBrand = "";
     // Up to 10 lines after the payment heading are examined. Because payment is reset on each
     // pass, it stays empty unless a card-number div is found.
     for (int i = 0; i < 10; i++)
     {
      payment = "";
      if (line.IndexOf("クレジットカード決済") >= 0)
      {
       // The line after クレジットカード決済 holds the card brand, with its parentheses stripped. The
       // continue avoids reading another line.
       line = reader.ReadLine();
       cardBrand = line.Trim().Replace("(", "").Replace(")", "");
       continue;
      }
      if ((match = Regex.Match(line.Trim(), "<div>([^<]*)</div>")) != Match.Empty || (match = Regex.Match(line.Trim(), "<DIV>([^<]*)</DIV>")) != Match.Empty)
      {
       if (match.Groups[1].Value.ToString().IndexOf("カード番号") >= 0)
       {
        payment = match.Groups[1].Value.ToString().Trim();
        try
        {
         // The last four characters become cardLast4. A string shorter than four characters
         // throws, and that exception is swallowed.
         cardLast4 = payment.Substring(payment.Length - 4);
        }
        catch
        {
        }
        // For example, with brand VISA, the text カード番号 XXXX-XXXX-XXXX-1234 becomes カード番号 VISA下4桁
        // 1234.
        payment = payment.Replace("XXXX-XXXX-XXXX-", cardBrand + "下4桁 ");
        break;
       }
      }
      line = reader.ReadLine();
     }
    }
    if (line.Contains("【お支払い確定済み】"))
    {
     Match dateMatch = new Regex("(\\d{4})年(\\d{1,2})月(\\d{1,2})日").Match(line);
     if (dateMatch.Success)
     {
      int year = int.Parse(dateMatch.Groups[1].Value);
      int month = int.Parse(dateMatch.Groups[2].Value);
      int day = int.Parse(dateMatch.Groups[3].Value);
      // paidDate stays at year 1900 unless a confirmed-payment line carries a date. That year is
      // checked later to fall back to the order date.
      paidDate = new DateTime(year, month, day);
     }
    }
    if (line.IndexOf("receipt-table__row") >= 0 && line.IndexOf("送料") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "price\">([,0-9]+)円<")) != Match.Empty)
    {
     shippingFee = Convert.ToDouble(match.Groups[1].Value);
    }
    if (line.IndexOf("receipt-table__row") >= 0 && line.IndexOf("ポイント") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "price note\">-([,0-9]+)円<")) != Match.Empty)
    {
     // Points and coupon rows show negative amounts. The regexes capture the number without its
     // minus sign, so both are stored as positive amounts.
     pointsUsed = Convert.ToDouble(match.Groups[1].Value);
    }
    if (line.IndexOf("receipt-table__row") >= 0 && line.IndexOf("クーポン") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "price point\">-([,0-9]+)円<")) != Match.Empty)
    {
     coupon = Convert.ToDouble(match.Groups[1].Value);
    }
    if (line.IndexOf("receipt-table__row row-sum") >= 0 && (match = Regex.Match(line.Trim().ToLower(), "price sum\">([,0-9]+)円<")) != Match.Empty)
    {
     double billed = Convert.ToDouble(match.Groups[1].Value);
     // The sum row arrives after the last item total has already advanced currentRow. Stepping
     // back one row puts the order-level amounts on the order's last item row.
     currentRow--;
     dgv["配送料_手数料", currentRow].Value = shippingFee;
     dgv["請求金額", currentRow].Value = billed;
     dgv["利用ポイント", currentRow].Value = pointsUsed;
     if (coupon > 0.0)
     {
      dgv["割引種類", currentRow].Value = "クーポン";
      dgv["割引", currentRow].Value = coupon;
     }
     if (payment == "")
     {
      dgv["支払方法", currentRow].Value = "クレジットカード以外";
     }
     else
     {
      dgv["支払方法", currentRow].Value = payment;
     }
     dgv["カード番号の一部", currentRow].Value = cardLast4;
     if (paidDate.Year == 1900)
     {
      dgv["請求日", currentRow].Value = dgv["注文日", currentRow].Value;
     }
     else
     {
      dgv["請求日", currentRow].Value = paidDate;
     }
     num配送料_手数料.Text = (Convert.ToDouble(num配送料_手数料.Text) + shippingFee).ToString("N0");
     num請求金額.Text = (Convert.ToDouble(num請求金額.Text) + billed).ToString("N0");
     num利用ポイント.Text = (Convert.ToDouble(num利用ポイント.Text) + pointsUsed).ToString("N0");
     num割引.Text = (Convert.ToDouble(num割引.Text) + coupon).ToString("N0");
     lastOrderRow = currentRow;
     // The sum row ends the scan, and any later lines are not read.
     break;
    }
   }
   // However many rows the item totals advanced, the cursor is set to the row just after this
   // order's group.
   currentRow = startRow + itemCount;
   ShowCurrentRow(null, null);
  }

  private async Task SelectSearchYearAsync(int year)
  {
   try
   {
    // The script sets the searchYear dropdown and fires a bubbling change event so the page's own
    // handlers react. If a label.bkBtn exists, it is clicked to run the search. The doubled braces
    // are string.Format escapes for the literal JavaScript braces.
    await webB.ExecuteScriptAsync(string.Format("\r\n            // ドロップダウンを取得\r\n            var dropdown = document.getElementById('searchYear');\r\n\r\n            // 値を変更\r\n            dropdown.value = '{0}';\r\n\r\n            // イベントを発火させる\r\n            dropdown.dispatchEvent(new Event('change', {{ 'bubbles': true }}));\r\n\r\n            // 検索ボタンを明示的にクリック（必要に応じて）\r\n            var searchButton = document.querySelector('label.bkBtn');\r\n            if (searchButton) {{\r\n                searchButton.click();\r\n            }}\r\n        ", year));
   }
   catch (Exception ex)
   {
    Console.WriteLine("年度選択中にエラーが発生しました: " + ex.Message);
    // The error is logged to the console and then rethrown, so the caller still sees the failure.
    throw;
   }
  }

  private async Task<bool> ShowLoginAsync()
  {
   // The dialog title names the shop selected in cboComp.
   FormLogin loginForm = new FormLogin(loginId, loginPassword, loginSetting, cboComp.Items[cboComp.SelectedIndex] + " - ログイン画面");
   await DialogExt.ShowDialogAsync(loginForm);
   loginForm.Dispose();
   // A dialog that was not confirmed returns false and leaves the stored credentials unchanged.
   if (!loginForm.loginConfirmed)
   {
    return false;
   }
   loginId = loginForm.loginId;
   loginPassword = loginForm.password;
   // Confirmed credentials are saved under the shop name in cboComp.Text.
   SaveLogin(cboComp.Text, loginId, loginPassword);
   return true;
  }

  /// <summary>
  /// As an async void method, this returns to its caller at the first await, so completion is seen
  /// through the waiter and isNavigating rather than through a task.
  /// </summary>
  private async void NavigateAndWait(string url)
  {
   NavigationWaiter waiter = new NavigationWaiter();
   waiter.Owner = this;
   isNavigating = true;
   try
   {
    if (!webViewReady)
    {
     // isNavigating is already set when this early return skips navigation because the WebView is
     // not ready.
     return;
    }
    waiter.Html = "";
    webB.CoreWebView2.Navigate(url);
    // waiter.Wait runs on a thread-pool thread so the UI thread is not blocked while navigation
    // completes.
    await Task.Run(new Action(waiter.Wait));
   }
   catch
   {
   }
  }

  private async void ExportToGoogleSheets()
  {
   try
   {
    string secretsPath = FindClientSecretsPath();
    if (secretsPath == null)
    {
     MessageBox.Show("client_secrets.json が見つかりません。\n実行ファイルと同じフォルダに配置してください。", "Google Sheets エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
     return;
    }
    string title = cboComp.Text + "_" + dtFrom.Text + "～" + dtTo.Text;
    this.Cursor = Cursors.WaitCursor;
    this.Text = "Google Sheets に出力中...";
    // The OAuth token is cached under LocalApplicationData\KaimonoToExcel\GoogleAuth for the key
    // "user". Once the user has consented, later runs reuse that token instead of prompting again.
    string tokenFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KaimonoToExcel", "GoogleAuth");
    UserCredential credential;
    using (FileStream stream = new FileStream(secretsPath, FileMode.Open, FileAccess.Read))
    {
     credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.FromStream(stream).Secrets, new string[1] { SheetsService.Scope.Spreadsheets }, "user", CancellationToken.None, new FileDataStore(tokenFolder, fullPath: true));
    }
    BaseClientService.Initializer initializer = new BaseClientService.Initializer();
    initializer.HttpClientInitializer = credential;
    initializer.ApplicationName = "KaimonoToExcel";
    SheetsService service = new SheetsService(initializer);
    Spreadsheet request = new Spreadsheet
    {
     Properties = new SpreadsheetProperties
     {
      Title = title
     }
    };
    // Every export creates a new spreadsheet titled shop_from～to. It is filled and then formatted,
    // and the two steps run in that order.
    Spreadsheet spreadsheet = await service.Spreadsheets.Create(request).ExecuteAsync();
    await UploadGridToSheetAsync(service, spreadsheet.SpreadsheetId);
    await FormatSheetAsync(service, spreadsheet.SpreadsheetId);
    this.Cursor = Cursors.Default;
    this.Text = "KaimonoToExcel";
    if (MessageBox.Show("スプレッドシートへの出力が完了しました。\n\nURL: " + spreadsheet.SpreadsheetUrl + "\n\nブラウザで開きますか？", "Google Sheets 出力完了", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
    {
     Process.Start(spreadsheet.SpreadsheetUrl);
    }
   }
   catch (Exception ex)
   {
    // On failure, the wait cursor and the window title set at the start are restored before the
    // error is shown.
    this.Cursor = Cursors.Default;
    this.Text = "KaimonoToExcel";
    MessageBox.Show("Google Sheets 出力エラー:\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
   }
  }

  private void btnCaptureMap_Click(object sender, EventArgs e)
  {
   // The option buttons choose the target: Google Sheets first, otherwise xlsx when optExcel is
   // checked, and CSV in all other cases.
   if (optSpread.Checked)
   {
    ExportToGoogleSheets();
    return;
   }
   ExportToFile(optExcel.Checked ? ".xlsx" : ".csv");
  }

  private void button3_Click(object sender, EventArgs e)
  {
   // This handler always writes CSV, whatever the option buttons say.
   ExportToFile(".csv");
  }

  /// <summary>
  /// Writes the grid (GridRows) to an Excel workbook or a CSV file named after the shop and the
  /// period, on the desktop or in the folder the user picks.
  /// </summary>
  private void ExportToFile(string extension)
  {
   string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
   if (!chkDeskTop.Checked)
   {
    FolderBrowserDialog folderDialog = new FolderBrowserDialog();
    if (folderDialog.ShowDialog() != DialogResult.OK)
    {
     // Cancelling the folder dialog writes nothing.
     return;
    }
    folder = folderDialog.SelectedPath;
   }
   string path = Path.Combine(folder, cboComp.Text + "_" + dtFrom.Text + "～" + dtTo.Text + extension);
   try
   {
    // rows[0] is the header row, and the later rows are data.
    List<IList<object>> rows = GridRows();
    if (extension == ".csv")
    {
     // UTF-8 with a BOM, so Excel reads the Japanese text; a field holding a comma, quote or line
     // break is quoted.
     Func<object, string> field = value => Regex.IsMatch(value.ToString(), "[,\"\r\n]") ? "\"" + value.ToString().Replace("\"", "\"\"") + "\"" : value.ToString();
     // For example, a value of a"b is written as "a""b", and a value of 1,000 is written as
     // "1,000".
     File.WriteAllLines(path, rows.Select(row => string.Join(",", row.Select(field))), new UTF8Encoding(true));
    }
    else
    {
     // Fields are matched to columns by position, so this relies on GridRows giving one field per
     // visible column, in grid order.
     DataGridViewColumn[] columns = dgv.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).ToArray();
     IWorkbook workbook = new XSSFWorkbook();
     ISheet sheet = workbook.CreateSheet("購入履歴");
     ICellStyle dateStyle = workbook.CreateCellStyle();
     dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy/mm/dd");
     for (int r = 0; r < rows.Count; r++)
     {
      IRow sheetRow = sheet.CreateRow(r);
      for (int c = 0; c < rows[r].Count; c++)
      {
       // The header row stays text; dates become date cells and amounts numbers.
       object value = r == 0 ? rows[r][c] : CellValueOf(columns[c], rows[r][c].ToString());
       ICell cell = sheetRow.CreateCell(c);
       if (value is DateTime date)
       {
        cell.SetCellValue(date);
        cell.CellStyle = dateStyle;
       }
       else if (value is double amount)
       {
        cell.SetCellValue(amount);
       }
       else
       {
        cell.SetCellValue(Convert.ToString(value));
       }
      }
     }
     // FileMode.Create overwrites a file of the same name.
     using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
     {
      workbook.Write(stream);
     }
    }
    MessageBox.Show("ファイルへの出力が完了しました。\n\n" + path, "出力完了", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
   }
   catch (Exception ex)
   {
    MessageBox.Show("ファイル出力エラー:\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
   }
  }

  /// <summary>
  /// Reads a CSV written by To CSV back into the grid; each field goes to the column with its
  /// header text.
  /// </summary>
  private void button4_Click(object sender, EventArgs e)
  {
   openFileDialog1.FileName = "";
   openFileDialog1.Filter = "CSV|*.csv";
   if (openFileDialog1.ShowDialog() != DialogResult.OK)
   {
    return;
   }
   using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(openFileDialog1.FileName, Encoding.UTF8))
   {
    parser.SetDelimiters(",");
    // Each header text is mapped to the grid column with the same HeaderText. If no column
    // matches, First throws InvalidOperationException before the grid is cleared.
    DataGridViewColumn[] columns = parser.ReadFields().Select(header => dgv.Columns.Cast<DataGridViewColumn>().First(column => column.HeaderText == header)).ToArray();
    // Existing rows are removed only after the header row has been read, and each CSV line then
    // becomes a new row.
    dgv.Rows.Clear();
    while (!parser.EndOfData)
    {
     string[] fields = parser.ReadFields();
     int row = dgv.Rows.Add();
     for (int c = 0; c < columns.Length; c++)
     {
      dgv[columns[c].Index, row].Value = CellValueOf(columns[c], fields[c]);
     }
    }
   }
   // UpdateTotals runs once, after all rows have been loaded.
   UpdateTotals();
  }

  /// <summary>
  /// A cell's text as the grid holds it: empty is no value, a date column (header ending in 日, as
  /// GridRows writes them) a date, a right-aligned amount column a number.
  /// </summary>
  private object CellValueOf(DataGridViewColumn column, string text)
  {
   if (text == "")
   {
    return null;
   }
   if (column.HeaderText.EndsWith("日"))
   {
    // DateTime.Parse throws on text that is not a date, for example in a 日 column edited by hand.
    return DateTime.Parse(text);
   }
   // Text that does not parse as a number stays text. For example, 1200 in an amount column
   // becomes the double 1200, while 不明 is kept as the string.
   if (column.DefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleRight && double.TryParse(text, out double amount))
   {
    return amount;
   }
   return text;
  }
 }
}
