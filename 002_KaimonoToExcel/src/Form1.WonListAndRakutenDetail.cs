/*
 * Two async parsers read purchase data from the page currently shown and write it into the form's
 * grid dgv. The auction parser copies the page text through the clipboard into txtHtml. It treats
 * each 商品ID line as the end of an item block and looks backward from it for price, store marker,
 * date and name. The detail parser reads one order page's HTML line by line: it counts the grid
 * rows that share the current order number, optionally waits for delivery status and reads carrier
 * and tracking number from pasted text, then matches products to rows and writes quantities,
 * prices and order totals. Both depend on form state: currentRow is a cursor into dgv that the
 * detail parser moves and finally sets past the order group, and the num text boxes hold running
 * totals across calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace KaimonoToExcel
{
  public partial class Form1 : Form
  {
    /// <summary>
    /// Reads an auction purchase list pasted from the clipboard and records each store item whose
    /// trade date falls in the chosen range. Sets wonListEmpty when the page shows no purchases.
    /// </summary>
    private async Task ParseYahooAuctionWonListAsync()
    {
      string pageText = "";
      // Up to five attempts: each clears txtHtml, copies and pastes the page text, and stops early
      // once it looks complete, otherwise waits 500 ms. After five misses the last pasted text is
      // parsed anyway.
      for (int i = 0; i < 5; ++i)
      {
        this.txtHtml.Text = "";
        await Task.Delay(300);
        await this.CopyPageTextAsync();
        this.txtHtml.Paste();
        // Pending messages are processed so the paste has landed before Text is read.
        Application.DoEvents();
        pageText = this.txtHtml.Text;
        // && binds tighter than ||, so the test is the empty-list message OR both paging words 前へ
        // and 次へ.
        if (pageText.Contains("落札した商品はありません") || pageText.Contains("前へ") && pageText.Contains("次へ"))
          break;
        else
          await Task.Delay(500);
      }
      // wonListEmpty is cleared before the check, so a stale true from an earlier page never survives.
      this.wonListEmpty = false;
      if (pageText.Contains("落札した商品はありません"))
      {
        this.wonListEmpty = true;
      }
      else
      {
        DateTime fromDate = (DateTime) this.dtFrom.Value;
        DateTime toDate = (DateTime) this.dtTo.Value;
        // tradeDate is built with no time of day, so whether boundary days are included depends on
        // the times left in these bounds after this call.
        this.AdjustDateRange(ref fromDate, ref toDate);
        // Splitting on CR and LF separately with RemoveEmptyEntries keeps CRLF from producing
        // blank entries, so the backward offsets below count only non-empty lines.
        string[] lines = pageText.Split(new char[2]{ '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        string itemName = "";
        double price = 0.0;
        string itemId = "";
        DateTime tradeDate = DateTime.MinValue;
        bool hasStore = false;
        bool hasItemId = false;
        for (int lineIndex = 0; lineIndex < lines.Length; ++lineIndex)
        {
          // The ID line (full-width or ASCII colon) comes last in an item's block, so an item is
          // recorded only when the next ID appears or after the loop ends.
          Match match = Regex.Match(lines[lineIndex].Trim(), "商品ID[：:]([a-zA-Z0-9]+)");
          if (match.Success)
          {
            // 保存前のデータを記録（条件を満たす場合のみ）
            if (hasItemId && hasStore && itemId != "" && tradeDate >= fromDate && tradeDate <= toDate)
            {
              // Only items marked ストア, with a non-empty ID and a date inside the range, are
              // recorded; all others are dropped.
              this.YahooAuctionAddWonItem(itemId, itemName, price, tradeDate);
            }
            
            itemId = match.Groups[1].Value;
            
            // 新しいアイテムでフラグをリセット
            hasItemId = true;
            // Every field is reset so nothing from the previous item leaks into this one.
            hasStore = false;
            price = 0.0;
            tradeDate = DateTime.MinValue;
            itemName = "";
            
            // 送料・ストア・日時を上に検索
            for (int back = lineIndex - 1; back >= Math.Max(0, lineIndex - 10); --back)
            {
              string trimmedLine = lines[back].Trim();
              Match priceMatch = Regex.Match(trimmedLine, "^([0-9,]+)円$");
              if (priceMatch.Success && price == 0.0)
                price = Convert.ToDouble(priceMatch.Groups[1].Value.Replace(",", ""));
              if (trimmedLine == "ストア")
                hasStore = true;
              // Matches "M/d H:mm"; the time groups are read by the pattern but not used.
              Match dateMatch = Regex.Match(trimmedLine, "^(\\d{1,2})/(\\d{1,2})\\s+(\\d{1,2}):(\\d{2})$");
              if (dateMatch.Success && tradeDate == DateTime.MinValue)
              {
                int month = Convert.ToInt32(dateMatch.Groups[1].Value);
                int day = Convert.ToInt32(dateMatch.Groups[2].Value);
                int year = DateTime.Now.Year;
                // The list shows no year, so a month later than the current month is taken as last
                // year: in February, "12/25 10:00" becomes 25 December of the previous year.
                if (month > DateTime.Now.Month)
                  --year;
                tradeDate = new DateTime(year, month, day);
              }
            }
            
            // 購入者を上に検索（取引状況の行の直前）
            for (int back = lineIndex - 1; back >= Math.Max(0, lineIndex - 15); --back)
            {
              string trimmedLine = lines[back].Trim();
              if (trimmedLine.Contains("発送されました") || 
                  trimmedLine.Contains("発送連絡待ち") ||
                  trimmedLine.Contains("取引が完了しました") ||
                  trimmedLine.Contains("取引を開始") ||
                  trimmedLine.Contains("受け取り連絡") ||
                  trimmedLine.Contains("受取連絡") ||
                  trimmedLine.Contains("購入手続き") ||
                  trimmedLine.Contains("支払い手続き") ||
                  trimmedLine.Contains("落札しました") ||
                  trimmedLine.Contains("別の商品でまとめて購入手続き"))
              {
                // A status phrase on the very first line has nothing above it, so the name stays
                // empty and the fallback below runs.
                if (back <= 0)
                  break;
                itemName = lines[back - 1].Trim();
                break;
              }
            }
            
            // 取引状況の行が見つからない場合の代替手段
            if (string.IsNullOrEmpty(itemName))
            {
              // Fallback: the nearest line above, within 15 lines, that is longer than 5
              // characters and is not a date, price, store marker, ID or paging line.
              for (int back = lineIndex - 1; back >= Math.Max(0, lineIndex - 15); --back)
              {
                string lineTrim = lines[back].Trim();
                // 日時、金額、ページ要素をスキップ
                if (lineTrim.Length > 5 && 
                    !Regex.IsMatch(lineTrim, "^\\d{1,2}/\\d{1,2}\\s+\\d{1,2}:\\d{2}$") &&
                    !Regex.IsMatch(lineTrim, "^[0-9,]+円$") &&
                    lineTrim != "ストア" &&
                    !lineTrim.Contains("商品ID") &&
                    !lineTrim.Contains("前へ") &&
                    !lineTrim.Contains("次へ"))
                {
                  itemName = lineTrim;
                  break;
                }
              }
            }
          }
        }
        
        // 最後のデータを記録（条件を満たす場合のみ）
        if (hasItemId && hasStore && itemId != "" && tradeDate >= fromDate && tradeDate <= toDate)
        {
          // The last item has no following ID line to trigger it, so it is recorded here under the
          // same conditions.
          this.YahooAuctionAddWonItem(itemId, itemName, price, tradeDate);
        }
      }
    }

    /// <summary>
    /// Parses one mall order-detail page and fills the grid rows that share the order number at row
    /// currentRow, which moves as a cursor and is reset to the row after that order group at the end.
    /// </summary>
    private async Task ParseRakutenDetailViewAsync(string html, string url)
    {
      // Several blocks below call ReadLine on sr directly to consume the lines that follow a
      // marker.
      StringReader sr = new StringReader(html);
      new ParseState().Reset();
      string orderNo = "";
      double couponDiscount = 0.0;
      double pointsUsed = 0.0;
      double shippingFee = 0.0;
      double billedAmount = 0.0;
      string paymentMethod = "";
      string cardLast4 = "";
      Hashtable matchedProducts = new Hashtable();
      string carrier = "";
      string trackingNo = "";
      int rowCount = 0;
      int duplicateCount = 0;
      // Year 1900 marks that no confirmed payment date was found; it is checked when the totals
      // are written.
      DateTime paymentDate = new DateTime(1900, 1, 1);
      string firstOrderNo = this.dgv["注文番号", this.currentRow].Value.ToString();
      // Counts the consecutive rows that carry the same 注文番号 as row currentRow. The count is
      // always at least 1.
      do
      {
        ++rowCount;
      }
      while (this.currentRow + rowCount < this.dgv.RowCount && !(this.dgv["注文番号", this.currentRow + rowCount].Value.ToString() != firstOrderNo));
      // startRow is kept for the final cursor reset; searchRow is where each product search
      // restarts and moves to the row of a newly matched URL.
      int startRow = this.currentRow;
      int searchRow = this.currentRow;
      int maxRow = this.currentRow;
      if (html.IndexOf("キャンセルされています") >= 0)
      {
        // A cancelled order marks only its first row and advances the cursor by one row, not past
        // the whole group.
        this.dgv["支払方法", this.currentRow].Value = "キャンセル";
        ++this.currentRow;
        this.ShowCurrentRow(null, null);
      }
      else
      {
        bool isBooks = false;
        // For the books store, products are not matched through prodName, and the carrier comes
        // from the 配送方法 table cell instead of the pasted text.
        if (html.IndexOf("楽天ブックス</a>") >= 0)
          isBooks = true;
        if (this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked && !isBooks)
        {
          ForrmRakutenWait waitForm = null;
          // The wait window appears only when the delivery-status link text is present when the
          // page is first checked.
          if (html.IndexOf(">配送状況を確認する<") >= 0)
          {
            waitForm = new ForrmRakutenWait();
            waitForm.Show();
            waitForm.Top = this.Top + 20;
            waitForm.Left = this.Left + 20;
          }
          // Refreshes pageHtml every 500 ms until the delivery-status link text is gone from the
          // page.
          while (html.IndexOf(">配送状況を確認する<") >= 0)
          {
            if (waitForm != null)
            {
              waitForm.TopMost = false;
            }
            await Task.Delay(500);
            await this.RefreshPageHtmlAsync();
            html = this.pageHtml;
          }
          if (waitForm != null)
            waitForm.Close();
          this.txtHtml.Text = "";
          await Task.Delay(300);
          await this.CopyPageTextAsync();
          this.txtHtml.Paste();
          Application.DoEvents();
          StringReader pastedTextReader = new StringReader(this.txtHtml.Text);
          while (pastedTextReader.Peek() >= 0)
          {
            string headerLine = pastedTextReader.ReadLine();
            // Finds the item table header, which carries all six column labels, then reads up to 7
            // lines looking for the phone line.
            if (headerLine.IndexOf("送付先") >= 0 && headerLine.IndexOf("商品") >= 0 && headerLine.IndexOf("単価") >= 0 && headerLine.IndexOf("個数") >= 0 && headerLine.IndexOf("税率") >= 0 && headerLine.IndexOf("送料") >= 0)
            {
              for (int index = 0; index < 7; ++index)
              {
                headerLine = pastedTextReader.ReadLine();
                if (headerLine.IndexOf("電話：") >= 0)
                {
                  // Two lines after the phone line are skipped; the third is written to 追跡番号 as a
                  // status if it mentions ordering, shipping or delivery, and a tracking number
                  // found later overwrites it.
                  pastedTextReader.ReadLine();
                  pastedTextReader.ReadLine();
                  string statusLine = pastedTextReader.ReadLine();
                  if (statusLine.IndexOf("ご注文") >= 0 || statusLine.IndexOf("発送") >= 0 || statusLine.IndexOf("配送") >= 0 || statusLine.IndexOf("配達") >= 0)
                  {
                    this.dgv["追跡番号", this.currentRow].Value = statusLine;
                    break;
                  }
                  break;
                }
              }
              // Reads up to 25 more lines for the carrier and tracking-number labels, taking the
              // text after each label up to '<'; finding the tracking number ends the search.
              for (int index = 0; index < 25; ++index)
              {
                string deliveryLine = pastedTextReader.ReadLine();
                if (carrier == "")
                {
                  Match match = Regex.Match(deliveryLine.ToLower(), "配送業者([^<]*)");
                  if (match != Match.Empty)
                  {
                    carrier = match.Groups[1].Value.Trim();
                    // A carrier that provides no status details is recorded as その他.
                    if (carrier.IndexOf("配送ステータス詳細を提供しておりません") >= 0)
                      carrier = "その他";
                    this.dgv["配送会社", this.currentRow].Value = carrier;
                  }
                }
                if (trackingNo == "")
                {
                  Match match = Regex.Match(deliveryLine.ToLower(), "伝票番号([^<]*)");
                  if (match != Match.Empty)
                  {
                    trackingNo = match.Groups[1].Value.Trim();
                    this.dgv["追跡番号", this.currentRow].Value = trackingNo;
                    break;
                  }
                }
              }
              // Only the first matching header block is processed.
              break;
            }
          }
        }
        while (sr.Peek() >= 0)
        {
          string line = sr.ReadLine();
          // Two page layouts are handled: an orderID line or an order-info__number line; either
          // gives the order number used as the orderUrlTable key.
          if (line.IndexOf("orderID") >= 0)
          {
            Match match = Regex.Match(line.Trim().ToLower(), ">([^<]*)<");
            if (match != Match.Empty)
            {
              orderNo = match.Groups[1].Value;
              try
              {
                // Add throws on a duplicate order number. The empty catch keeps the first URL
                // recorded for that number.
                this.orderUrlTable.Add(orderNo, url);
              }
              catch
              {
              }
            }
          }
          if (line.IndexOf("order-info__number") >= 0)
          {
            Match match = Regex.Match(line.Trim().ToLower(), "order-info__number\">([^<]*)<");
            if (match != Match.Empty)
            {
              orderNo = match.Groups[1].Value;
              try
              {
                this.orderUrlTable.Add(orderNo, url);
              }
              catch
              {
              }
            }
          }
          // The confirmed payment date is read as yyyy年M月d日 and later used as the billing date.
          if (line.Contains("【お支払い確定済み】"))
          {
            Match match = new Regex("(\\d{4})年(\\d{1,2})月(\\d{1,2})日").Match(line);
            if (match.Success)
            {
              int year = int.Parse(match.Groups[1].Value);
              int month = int.Parse(match.Groups[2].Value);
              int day = int.Parse(match.Groups[3].Value);
              paymentDate = new DateTime(year, month, day);
            }
          }
          // rowIndex defaults to the cursor; product matching may change it, and the cursor is set
          // to it after every line.
          int rowIndex = this.currentRow;
          if (!isBooks && line.IndexOf("prodName") >= 0)
          {
            string productUrl = "";
            string productName = "";
            int matchedCount = 0;
            // Starting at the prodName line, up to 10 lines are examined; on each, a product URL
            // is tried first, then the link text.
            for (int index = 0; index < 10; ++index)
            {
              bool found = false;
              Match match;
              if ((match = Regex.Match(line.ToLower(), "href=\"([^<]*)\"")) != Match.Empty)
              {
                // The URL is entity-decoded, normalized and stripped of its query string before it
                // is compared with the オーダーID column.
                productUrl = this.NormalizeUrl(this.DecodeEntities(match.Groups[1].Value));
                try
                {
                  productUrl = productUrl.Split(new char[1]{ '?' })[0];
                }
                catch
                {
                }
                this.currentRow = searchRow;
                try
                {
                  for (int offset = 0; offset < rowCount; ++offset)
                  {
                    this.currentRow = searchRow;
                    for (int retry = 0; retry < 500; ++retry)
                    {
                      // A placeholder URL row stores this product URL in itemUrlTable under the
                      // row's No value and ends the search.
                      if (this.dgv["オーダーID", this.currentRow].Value.ToString() == "https://www.rakuten.co.jp/")
                      {
                        string key = this.dgv["No", this.currentRow].Value.ToString();
                        try
                        {
                          this.itemUrlTable[key] = productUrl;
                          break;
                        }
                        catch
                        {
                          break;
                        }
                      }
                      else if (this.dgv["オーダーID", this.currentRow + offset].Value.ToString() == productUrl)
                      {
                        found = true;
                        // The first match of a URL makes its row the new searchRow and the target
                        // row. A repeated URL moves duplicateCount+1 rows past the match: with the
                        // first match at row 10, the second occurrence lands on row 11 and the
                        // third on row 12.
                        if (matchedProducts[productUrl] == null)
                        {
                          searchRow = this.currentRow;
                          duplicateCount = 0;
                          matchedProducts.Add(productUrl, duplicateCount);
                          if (this.currentRow > maxRow)
                            maxRow = this.currentRow;
                          ++matchedCount;
                          rowIndex = this.currentRow + offset;
                          break;
                        }
                        this.currentRow = this.currentRow + (duplicateCount + 1);
                        ++duplicateCount;
                        for (int retry2 = 0; retry2 < 500; ++retry2)
                        {
                          if (this.dgv["オーダーID", this.currentRow].Value.ToString() == productUrl)
                          {
                            if (this.currentRow > maxRow)
                              maxRow = this.currentRow;
                            break;
                          }
                        }
                        ++matchedCount;
                        rowIndex = this.currentRow + offset;
                        break;
                      }
                    }
                    if (found)
                      break;
                    ++this.currentRow;
                  }
                }
                catch
                {
                  // An exception, such as a row index past the end of the grid, ends the
                  // product-line loop.
                  break;
                }
                if (found)
                  break;
              }
              if ((match = Regex.Match(line, ">([^<]*)</a>")) != Match.Empty || (match = Regex.Match(line, ">([^<]*)</A>")) != Match.Empty)
              {
                // The decoded link text must equal the 商品名 cell exactly; both lower- and
                // upper-case closing tags are accepted.
                productName = HttpUtility.HtmlDecode(match.Groups[1].Value);
                this.currentRow = searchRow;
                try
                {
                  for (int offset = 0; offset < rowCount; ++offset)
                  {
                    for (int retry = 0; retry < 500; ++retry)
                    {
                      if (this.dgv["商品名", this.currentRow + offset].Value.ToString() == productName)
                      {
                        if (this.currentRow > maxRow)
                          maxRow = this.currentRow;
                        ++matchedCount;
                        rowIndex = this.currentRow + offset;
                        found = true;
                        break;
                      }
                    }
                    if (found)
                      break;
                    ++this.currentRow;
                  }
                  // The name search ends the 10-line loop after its first attempt, whether or not
                  // a row matched.
                  break;
                }
                catch
                {
                  break;
                }
              }
              // After the loop, line holds the last line read, so the subtotal and payment checks
              // below run on it.
              line = sr.ReadLine();
            }
          }
          // Moving the cursor to the matched row makes quantity and price land on that product's
          // row.
          this.currentRow = rowIndex;
          if (line.Contains("小計"))
          {
            // The item details and totals sit on one long line; each aria-label before 小計 starts
            // one item, and items are written to consecutive rows from the cursor.
            int labelPos = line.IndexOf("注文日時");
            while (true)
            {
              int subtotalPos = line.IndexOf("小計", labelPos);
              labelPos = line.IndexOf("aria-label=", labelPos);
              if (labelPos != -1 && subtotalPos >= labelPos)
              {
                try
                {
                  Match itemMatch;
                  // Three numbers per item: unit price, quantity and a third value that is
                  // ignored. For example, 1,980 and 2 write 単価 1980, 数量 2 and 小計 3960.
                  if ((itemMatch = Regex.Match(line.Substring(labelPos).Trim().ToLower(), ">([,0-9]+)</div>.*?>([0-9]+)</div>.*?>([,0-9]+)</div>")) != Match.Empty)
                  {
                    double unitPrice = Convert.ToDouble(itemMatch.Groups[1].Value);
                    double quantity = Convert.ToDouble(itemMatch.Groups[2].Value);
                    this.dgv["数量", this.currentRow].Value = quantity;
                    this.dgv["単価", this.currentRow].Value = unitPrice;
                    this.dgv["小計", this.currentRow].Value = quantity * unitPrice;
                    ++this.currentRow;
                  }
                }
                catch
                {
                }
                // Stepping past the current label makes the next IndexOf find the following item.
                ++labelPos;
              }
              else
                break;
            }
            // The cursor steps back to the last row written so the order totals land on the last
            // item row.
            if (rowIndex < this.currentRow)
              --this.currentRow;
            Match totalMatch;
            if ((totalMatch = Regex.Match(line.Trim().ToLower(), "小計.*?>([,0-9]+)</div>")) != Match.Empty)
            {
              Convert.ToDouble(totalMatch.Groups[1].Value);
            }
            if ((totalMatch = Regex.Match(line.Trim().ToLower(), "送料.*?>([^<]*)</span>")) != Match.Empty)
            {
              // Free shipping gives 0; otherwise the first number after 送料 is used.
              shippingFee = 0.0;
              string shippingText = totalMatch.Groups[1].Value;
              if (shippingText.Contains("送料無料"))
                shippingFee = 0.0;
              else if ((totalMatch = Regex.Match(line.Trim().ToLower(), "送料.*?>([,0-9]+)</div>")) != Match.Empty)
              {
                shippingText = totalMatch.Groups[1].Value;
                shippingFee = Convert.ToDouble(shippingText);
              }
            }
            // Coupon and point amounts appear with a minus sign and are stored as positive values.
            if ((totalMatch = Regex.Match(line.Trim().ToLower(), "クーポン利用.*?>-([,0-9]+)</div>")) != Match.Empty)
              couponDiscount = Convert.ToDouble(totalMatch.Groups[1].Value);
            if ((totalMatch = Regex.Match(line.Trim().ToLower(), "ポイント利用.*?>-([,0-9]+)</div>")) != Match.Empty)
              pointsUsed = Convert.ToDouble(totalMatch.Groups[1].Value);
            if ((totalMatch = Regex.Match(line.Trim().ToLower(), "支払い金額.*?>([,0-9]+)</div>")) != Match.Empty)
              billedAmount = Convert.ToDouble(totalMatch.Groups[1].Value);
          }
          Match paymentMatch;
          if ((paymentMatch = Regex.Match(line.Trim(), "\"paymentMethodName\":\"([^\\\"]*)\"")) != Match.Empty)
            paymentMethod = paymentMatch.Groups[1].Value;
          // The rewritten name still contains クレジットカード, so later lines are still checked for card
          // details.
          if (paymentMethod.Contains("クレジットカード"))
          {
            if ((paymentMatch = Regex.Match(line.Trim(), "\"cardLast4\":\"(\\d{4})\"")) != Match.Empty)
              cardLast4 = paymentMatch.Groups[1].Value;
            if ((paymentMatch = Regex.Match(line.Trim(), "\"cardName\":\"([^\\\"]*)\"")) != Match.Empty)
            {
              string cardName = paymentMatch.Groups[1].Value;
              paymentMethod = $"クレジットカード決済 ({cardName})";
            }
          }
          // The privacy-policy text marks the end of the order, where totals are written to the
          // cursor row; the scan stops here unless tracking is enabled.
          if (line.Contains("個人情報保護方針"))
          {
            this.dgv["配送料_手数料", this.currentRow].Value = shippingFee;
            this.dgv["請求金額", this.currentRow].Value = billedAmount;
            this.dgv["利用ポイント", this.currentRow].Value = pointsUsed;
            if (couponDiscount > 0.0)
            {
              this.dgv["割引種類", this.currentRow].Value = "クーポン";
              this.dgv["割引", this.currentRow].Value = couponDiscount;
            }
            this.dgv["支払方法", this.currentRow].Value = paymentMethod;
            this.dgv["カード番号の一部", this.currentRow].Value = cardLast4;
            // With no confirmed payment date, the order date is used as the billing date.
            if (paymentDate.Year == 1900)
              this.dgv["請求日", this.currentRow].Value = this.dgv["注文日", this.currentRow].Value;
            else
              this.dgv["請求日", this.currentRow].Value = paymentDate;
            // Running totals across orders; the N0 text is converted back to a number on the next
            // call.
            this.num配送料_手数料.Text = (Convert.ToDouble(this.num配送料_手数料.Text) + shippingFee).ToString("N0");
            this.num請求金額.Text = (Convert.ToDouble(this.num請求金額.Text) + billedAmount).ToString("N0");
            this.num利用ポイント.Text = (Convert.ToDouble(this.num利用ポイント.Text) + pointsUsed).ToString("N0");
            this.num割引.Text = (Convert.ToDouble(this.num割引.Text) + couponDiscount).ToString("N0");
            this.lastOrderRow = this.currentRow;
            if (!(this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked))
              break;
          }
          // For the books store, the carrier is the first table-cell text within the next 7 lines,
          // after which the scan ends.
          if (this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked && isBooks && line.IndexOf("配送方法</td>") >= 0)
          {
            for (int index = 0; index < 7; ++index)
            {
              line = sr.ReadLine();
              Match match;
              if ((match = Regex.Match(line.Trim(), ">([^<]*)</td>")) != Match.Empty)
              {
                this.dgv["配送会社", this.currentRow].Value = match.Groups[1].Value;
                break;
              }
            }
            break;
          }
        }
        // Whatever matching did, the cursor ends just past the order group: startRow 10 with
        // rowCount 3 gives 13.
        this.currentRow = startRow + rowCount;
        this.ShowCurrentRow(null, null);
      }
    }
  }
}
