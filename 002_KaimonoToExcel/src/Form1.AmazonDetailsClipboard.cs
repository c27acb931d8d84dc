/*
 * Pages through an order list in the webB browser control and reads order detail text into the dgv
 * grid. LoadMoreOrdersAsync reads pageHtml, compares the last order date on the page with a start
 * date built from dtFrom and cboDay1, and clicks the display-more label when more orders exist.
 * ReadOrderDetailsAsync copies a detail page into txtHtml through the clipboard, scans it line by
 * line for payment method, shipping, points, gift card, discount and billed amounts, and writes
 * them to the rows of one order. ClickAvailableReceiptLinkAsync clicks a receipt link by script
 * and refreshes txtHtml the same way. The methods share currentRow, lastReadRow, detailItemId and
 * txtHtml; whenever currentRow equals lastReadRow, the slower triple copy is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;


namespace KaimonoToExcel
{
    public partial class Form1 : Form
    {
        #region 領収書自動取得関連
        /// <summary>
        /// Returns true only after it has clicked the display-more label and waited. Every other
        /// outcome returns false, which means no further page should be requested: empty HTML, no
        /// parsable order date, a last date before the start date, no display-more control, or any
        /// exception.
        /// </summary>
        private async Task<bool> LoadMoreOrdersAsync(DateTime targetDate)
        {
            // The whole step is inside one try, so an exception from the page refresh, the date
            // construction or the script call is logged and ends paging in the same way as the
            // other stop conditions.
            try
            {
                // HTMLを取得
                await this.RefreshPageHtmlAsync();
                // RefreshPageHtmlAsync is expected to refresh pageHtml with the current page HTML.
                // An empty result stops paging rather than clicking blindly.
                if (string.IsNullOrEmpty(pageHtml))
                {
                    Console.WriteLine("HTML取得に失敗しました");
                    return false;
                }

                // 現在の期間をチェック
                DateTime selectedDate = (DateTime)dtFrom.Value;
                // The start date takes its year and month from dtFrom and its day from cboDay1,
                // where SelectedIndex 0 means day 1 and index 14 means the 15th. An index past the
                // month's end, such as 30 in a 30-day month, makes the DateTime constructor throw,
                // and the catch turns that into false.
                DateTime startDate = new DateTime(selectedDate.Year, selectedDate.Month, cboDay1.SelectedIndex + 1);

                // 注文日の要素を正規表現で検索
                var targetOrderDates = new List<DateTime>();
                // Matches a label cell reading 注文日 or 購入日 followed by a cell that starts with a
                // full-width colon. The lazy capture stops at the first whitespace or at </td>, so
                // a value such as "Y/M/D hh:mm" yields only the "Y/M/D" part.
                var orderDateMatches = Regex.Matches(pageHtml, @"<td class=""ttl"">(?:注文日|購入日)</td><td>：([^<]*?)(?:\s|</td>)");
                foreach (Match match in orderDateMatches)
                {
                    // TryParse uses the current culture. A capture that does not parse is skipped
                    // without a message, so a page with only unparsable dates ends up in the
                    // empty-list case below.
                    if (DateTime.TryParse(match.Groups[1].Value.Trim(), out DateTime orderDate))
                    {
                        targetOrderDates.Add(orderDate);
                        Console.WriteLine($"注文日を検出: {orderDate}");
                    }
                }

                // When no order date could be read, the page cannot be placed relative to the
                // start date, so paging stops.
                if (targetOrderDates.Count == 0)
                {
                    Console.WriteLine("注文日の取得に失敗しました");
                    return false;
                }

                // 日付範囲を保存
                DateTime newestOrderDate = targetOrderDates[targetOrderDates.Count - 1];
                // 日付のみでの比較用に時刻をリセット
                DateTime startDateOnly = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                // The date compared is the last match in page order. Both sides are cut to the
                // date alone, so an order placed on the start day at any time still counts as in
                // range. For example, with a start on the 10th and a last order on the 10th,
                // paging goes on; with a last order on the 9th, it stops.
                DateTime endDateOnly = new DateTime(newestOrderDate.Year, newestOrderDate.Month, newestOrderDate.Day);

                // 注文日のみをベースに過去データかどうか判定
                if (endDateOnly < startDateOnly)
                {
                    Console.WriteLine($"最古の注文年月日({newestOrderDate:yyyy/MM/dd}) < 指定開始年月日({startDate:yyyy/MM/dd})のため、この年度の検索を終了します");
                    // Once the last listed order is earlier than the start date, later pages can
                    // only hold older orders, so no further loading is requested.
                    return false;
                }


                // 「もっと見る」ボタンをクリックするかどうかを確認
                if (!pageHtml.Contains("class=\"display-more\"") || !pageHtml.Contains("もっと見る"))
                {
                    // Both the display-more class and the もっと見る text must appear somewhere in the
                    // HTML. If either is missing, paging is treated as complete.
                    Console.WriteLine("「もっと見る」ボタンがありません。すべて読み込み完了");
                    return false;
                }

                // 読み込む前に「もっと見る」ボタンをクリック（JavaScriptを使用）
                Console.WriteLine("「もっと見る」ボタンをクリックして続きを読み込みます");
                // Clicks the first label element that has the display-more class. The string
                // checks above only confirm that the class and the text occur in the page, not
                // that they belong to this element.
                await this.webB.ExecuteScriptAsync(@"
            document.querySelector('label.display-more').click();
        ");

                // 少し待機して続きのページが読み込まれるのを待つ
                await Task.Delay(10000);

                // The fixed ten-second delay is the only wait before reporting success. Any later
                // read of the page relies on the extra orders having loaded within that time.
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the false return stops paging as the
                // other exit paths do.
                Console.WriteLine($"エラーが発生しました: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Reads one order's detail text through txtHtml and writes its amounts into the dgv row at
        /// this.currentRow, then moves currentRow forward. Running totals in num請求金額,
        /// num配送料_手数料, num利用ポイント, numギフト券 and num割引 are updated once per order.
        /// </summary>
        private async Task ReadOrderDetailsAsync(string detailLink)
        {
            // detailItemId is set only when fetchShippingEnabled holds and chk追跡 is both visible
            // and checked. Otherwise it keeps its previous value.
            if (this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked)
            {
                // detailItemId is taken from the text between itemId= and the orderId separator. A
                // link without itemId= clears it.
                int indexItem = detailLink.IndexOf("itemId=");
                if (indexItem == -1)
                {
                    this.detailItemId = "";
                }
                else
                {
                    // The link may carry either the HTML-escaped "&amp;" or a plain "&". The
                    // escaped form is tried first because a plain search would also match inside
                    // it. The +7 skips the length of "itemId=".
                    int indexOrder = detailLink.IndexOf("&amp;orderId=", (indexItem + 7));
                    if (indexOrder == -1)
                    {
                        indexOrder = detailLink.IndexOf("&orderId=", (indexItem + 7));
                    }

                    try
                    {
                        // If neither separator is found, indexOrder is -1, the length turns
                        // negative and Substring throws, so detailItemId is cleared. For
                        // "itemId=ABC&orderId=…", this extracts "ABC".
                        this.detailItemId = detailLink.Substring(indexItem + "itemId=".Length, (indexOrder - indexItem - "itemId=".Length));
                    }
                    catch
                    {
                        this.detailItemId = "";
                    }
                }
            }

            // When currentRow has not moved since the last read, the same row is being read again.
            // The path waits 3 seconds and uses CopyPageThreeTimesAsync instead of
            // CopyPageTextAsync before pasting.
            if (this.currentRow == this.lastReadRow)
            {
                await Task.Delay(3000);
                // Clearing the box first means Paste leaves only the clipboard text in it.
                // Otherwise Paste would insert at the caret next to the previous page's text.
                this.txtHtml.Text = "";
                await this.CopyPageThreeTimesAsync();
                // Paste takes whatever text is on the clipboard, so this step depends on the copy
                // helper having put the page text there.
                this.txtHtml.Paste();
            }
            else
            {
                this.txtHtml.Text = "";
                await this.CopyPageTextAsync();
                this.txtHtml.Paste();
            }


            // Recording currentRow here is what lets the next call detect a repeat of the same row.
            this.lastReadRow = this.currentRow;
            // All parsing below works on this one string, both through IndexOf position checks and
            // through a StringReader that reads it line by line.
            string content = this.txtHtml.Text;
            // キャンセル注文かどうかを判定
            // キャンセル注文の場合の処理
            if (content.Contains("この注文はキャンセルされました"))
            {
                // A cancelled order sets unit price and subtotal to zero, marks the payment cell
                // and moves forward exactly one row. The running totals are left unchanged and
                // AmazonKeepItemUrl is not called.
                this.dgv["単価", this.currentRow].Value = 0;
                this.dgv["小計", this.currentRow].Value = 0;
                this.dgv["支払方法", this.currentRow].Value = "キャンセル済み";
                this.currentRow += 1;
                this.ShowCurrentRow(null, null);
            }
            else
            {
                // 通常の注文の処理
                var reader = new StringReader(content);
                ParseState state = new ParseState();
                state.Reset();
                // Each of these lists receives at most one amount per call, because the block that
                // adds to them also leaves the line loop. The totals at the end read the single
                // charge and the last entry of each of the other lists.
                var shippingAmounts = new List<double>();
                var chargeAmounts = new List<double>();
                var pointAmounts = new List<double>();
                var giftCardAmounts = new List<double>();
                var discountAmounts = new List<double>();
                double giftWrappingCost = -1;
                // A chargeAmount of -1 means no billed total has been found yet. It decides
                // whether the write-out block runs and whether the order is marked as failed after
                // the loop.
                double chargeAmount = -1;
                double shippingAmount = 0;
                var paymentMethod = "";
                var cardDigits = "";
                double giftCardAmount = 0;
                double amazonPoints = 0;
                double partnerPoints = 0;
                double couponDiscount = 0;
                string orderId = "";
                int index = -1;
                int amazonPointIndex = -1;
                int shoppingCardIndex = -1;
                // The position of the order-number heading, or else the order-detail heading, is
                // the start point. Each keyword check below counts a keyword only when it appears
                // after this position. If neither heading exists, the start is -1 and any keyword
                // that is found passes.
                var indexStartLine = content.IndexOf("注文番号");
                if (indexStartLine == -1)
                {
                    indexStartLine = content.IndexOf("注文の詳細");
                }

                var isTeikiBinFlag = false;
                // Example: if the subscription text is at 500 and the start is at 120, the flag is
                // set. If the text is absent, IndexOf gives -1, which is not greater than 120, so
                // the flag stays false.
                index = content.IndexOf("定期おトク便を表示する");
                if (indexStartLine < index)
                {
                    isTeikiBinFlag = true;
                }

                index = content.IndexOf("Amazonギフト券・Amazonショッピングカードの金額");
                shoppingCardIndex = content.IndexOf("Amazonショッピングカード");
                // The combined gift-card amount label itself contains Amazonショッピングカード after its
                // own start. So the card counts only when a separate occurrence appears before
                // that label, since the first occurrence is then earlier than the label position.
                if (indexStartLine < index && indexStartLine < shoppingCardIndex && shoppingCardIndex < index)
                {
                    paymentMethod = paymentMethod + "Amazonショッピングカード";
                }

                // The keyword names are added in a fixed order with comma separators. If all three
                // are present, paymentMethod becomes "Amazonショッピングカード,パートナーポイント,Amazonポイント" before
                // any card text is read.
                index = content.IndexOf("パートナーポイント：");
                if (indexStartLine < index)
                {
                    if (paymentMethod != "")
                    {
                        paymentMethod = paymentMethod + ",";
                    }

                    paymentMethod = paymentMethod + "パートナーポイント";
                }

                index = content.IndexOf("Amazonポイント:");
                amazonPointIndex = content.IndexOf("Amazonポイント：");
                // Both the half-width and the full-width colon forms of the points label are
                // accepted.
                if (indexStartLine < index || indexStartLine < amazonPointIndex)
                {
                    if (paymentMethod != "")
                    {
                        paymentMethod = paymentMethod + ",";
                    }

                    paymentMethod = paymentMethod + "Amazonポイント";
                }

                // firstRow keeps the first row of this order. Unit prices are later written to
                // every row from firstRow up to the row currentRow settles on.
                var firstRow = this.currentRow;
                // Reads until the text ends or a line equal to おすすめ商品 appears. The label blocks
                // below may read further lines themselves, so one pass of this loop can use up
                // several lines.
                while (reader.Peek() >= 0)
                {
                    Match numberMatch;
                    var line = reader.ReadLine();
                    if (line == "おすすめ商品")
                    {
                        break;
                    }

                    // A line with an order-number marker sets orderId and moves currentRow. The
                    // label parsing below starts only once orderId is set.
                    if (line.IndexOf("注文 #") >= 0 || line.IndexOf("注文番号") >= 0)
                    {
                        // The pattern expects 3-7-7 digit groups with an optional leading D. The
                        // grid is then scanned from currentRow, and currentRow is moved to the
                        // last consecutive row carrying this order number. Example: rows 4, 5 and
                        // 6 share the number and row 7 differs, so currentRow becomes 6.
                        numberMatch = Regex.Match(line, "([D0-9]{3}-[0-9]{7}-[0-9]{7})");
                        if (numberMatch != Match.Empty)
                        {
                            // 注文番号を取得した際に、注文番号の一致する行数から1行前を基準行に設定
                            orderId = numberMatch.Groups[0].Value;
                            int i = this.currentRow;
                            for (; i < this.dgv.Rows.Count; i++)
                            {
                                if (this.dgv["注文番号", i].Value.ToString() != orderId)
                                {
                                    this.currentRow = (i - 1);
                                    break;
                                }
                            }

                            // If every remaining row matches, the last grid row becomes currentRow.
                            if (i >= this.dgv.Rows.Count)
                            {
                                this.currentRow = (this.dgv.Rows.Count - 1);
                            }
                        }
                        numberMatch = Regex.Match(line, "([0-9]+)年([0-9]+)月([0-9]+)日");
                        if (numberMatch != Match.Empty)
                        {
                            int year = int.Parse(numberMatch.Groups[1].Value);
                            int month = int.Parse(numberMatch.Groups[2].Value);
                            int day = int.Parse(numberMatch.Groups[3].Value);
                            DateTime orderDate = new DateTime(year, month, day);
                        }
                    }

                    // Until an order number has been matched, every line is skipped. Labels that
                    // appear earlier in the text are therefore never parsed.
                    if (!(orderId == ""))
                    {
                        // Looks at up to five following lines. It stops at 注文概要, at the receipt
                        // link text, at the gift-card balance text, or at any line containing 変更,
                        // and it ignores blank lines and lines that start with ￥.
                        if (line.IndexOf("支払い方法") >= 0)
                        {
                            for (int i2 = 0; i2 < 5; i2++)
                            {
                                line = reader.ReadLine();
                                if (line == "注文概要" || line.IndexOf("領収書/購入明細書") != -1 || line.IndexOf("Amazonギフト券残高を使用する") != -1 || line.IndexOf("変更") != -1)
                                {
                                    break;
                                }

                                if (!(line.Trim() == "") && !line.StartsWith("￥"))
                                {
                                    // A masked card line gives its last digits from the four
                                    // characters that start five past the mask. For "VISA ****
                                    // 1234", maskIndex is 5, the digits are Substring(10, 4) =
                                    // "1234", and the name is Substring(0, 4) = "VISA".
                                    int maskIndex = line.IndexOf("****");
                                    if (maskIndex != -1)
                                    {
                                        try
                                        {
                                            cardDigits = line.Substring(maskIndex + 5, 4);
                                        }
                                        catch
                                        {
                                            cardDigits = "";
                                        }

                                        if (paymentMethod != "")
                                        {
                                            paymentMethod = paymentMethod + ",";
                                        }

                                        try
                                        {
                                            // If the mask starts the line, the length is -1,
                                            // Substring throws, and only the separator just added
                                            // remains. A trailing comma is removed before the
                                            // value is written.
                                            paymentMethod = paymentMethod + "クレジットカード(" + line.Substring(0, maskIndex - 1) + ")";
                                        }
                                        catch
                                        {
                                        }

                                        // After a card line, the next line is read and goes on to
                                        // the parsing below in the same pass, unless it is 注文概要,
                                        // which ends the section.
                                        line = reader.ReadLine();
                                        if (line == "注文概要")
                                        {
                                            break;
                                        }
                                    }

                                    // When no method was collected yet, AmazonToHalfWidthWords(line, 5)
                                    // supplies the text. A "•" split gives the name before the first
                                    // bullet and the digits after the last one. A "下4桁 NNNN" form is
                                    // the other accepted layout.
                                    if (paymentMethod == "")
                                    {
                                        paymentMethod = AmazonToHalfWidthWords(line, 5);
                                        var parts = paymentMethod.Split('•');
                                        if (parts.Length >= 2)
                                        {
                                            paymentMethod = parts[0];
                                            cardDigits = parts[parts.Length - 1];
                                        }
                                        else if ((numberMatch = Regex.Match(paymentMethod, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
                                        {
                                            paymentMethod = this.AmazonNormalizeCardName(numberMatch.Groups[1].Value.Trim());
                                            cardDigits = numberMatch.Groups[2].Value;
                                        }
                                    }
                                    else
                                    {
                                        // Names already collected by the keyword checks above are
                                        // removed from this line, so they are not added to
                                        // paymentMethod a second time.
                                        if (paymentMethod.IndexOf("Amazonギフト券") >= 0)
                                        {
                                            line = line.Replace("Amazonギフト券", "");
                                        }

                                        if (paymentMethod.IndexOf("Amazonショッピングカード") >= 0)
                                        {
                                            line = line.Replace("Amazonショッピングカード", "");
                                        }

                                        if (paymentMethod.IndexOf("パートナーポイント") >= 0)
                                        {
                                            line = line.Replace("パートナーポイント", "");
                                        }

                                        if (paymentMethod.IndexOf("Amazonポイント") >= 0)
                                        {
                                            line = line.Replace("Amazonポイント", "");
                                        }

                                        // After removals, leftover double commas are collapsed to
                                        // one, and a separator is added only when something follows.
                                        line = line.Replace(",,", ",");
                                        if (paymentMethod != "" && line != "" && !paymentMethod.EndsWith(","))
                                        {
                                            paymentMethod = paymentMethod + ",";
                                        }

                                        // Uses the same bullet-split and 下4桁 forms as the empty
                                        // case, but adds the result to the text already collected
                                        // instead of replacing it.
                                        var paymentText = AmazonToHalfWidthWords(line, 5);
                                        var paymentTextParts = paymentText.Split('•');
                                        if (paymentTextParts.Length >= 2)
                                        {
                                            paymentMethod = paymentMethod + paymentTextParts[0];
                                            cardDigits = paymentTextParts[paymentTextParts.Length - 1];
                                        }
                                        else if ((numberMatch = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
                                        {
                                            paymentMethod = paymentMethod + this.AmazonNormalizeCardName(numberMatch.Groups[1].Value.Trim());
                                            cardDigits = numberMatch.Groups[2].Value;
                                        }
                                        else
                                        {
                                            // When neither card form matches, the converted line
                                            // is added as it is.
                                            paymentMethod = paymentMethod + paymentText;
                                        }
                                    }
                                }
                            }
                        }

                        if (line.IndexOf("配送料・手数料：") >= 0 || line.IndexOf("配送料・手数料:") >= 0)
                        {
                            for (int i3 = 0; i3 < 5; i3++)
                            {
                                if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                {
                                    shippingAmount = Convert.ToDouble(numberMatch.Groups[1].Value);
                                    break;
                                }

                                line = reader.ReadLine();
                            }
                        }

                        // The billed total may appear up to 29 lines after its label, and the scan
                        // stops early at the end of the text. Finding it causes the write-out
                        // block in this same pass.
                        if (line.IndexOf("ご請求額：") >= 0 || line.IndexOf("ご請求額:") >= 0)
                        {
                            for (int i4 = 0; i4 < 30; i4++)
                            {
                                if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                {
                                    chargeAmount = Convert.ToDouble(numberMatch.Groups[1].Value);
                                    break;
                                }

                                line = reader.ReadLine();
                                if (line == null)
                                {
                                    break;
                                }
                            }
                        }

                        // The partner-points amount is taken from the label line or from one of
                        // the next four lines, with spaces removed first.
                        if (0 <= paymentMethod.IndexOf("") && line.IndexOf("パートナーポイント: ") >= 0 || line.IndexOf("パートナーポイント:") >= 0 || line.IndexOf("パートナーポイント：") >= 0)
                        {
                            for (int i5 = 0; i5 < 5; i5++)
                            {
                                if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                {
                                    partnerPoints = Convert.ToDouble(numberMatch.Groups[1].Value);
                                    break;
                                }

                                line = reader.ReadLine();
                            }
                        }

                        // The Amazon-points amount is found the same way. It is added to the
                        // partner points when the points cell is written.
                        if (0 <= paymentMethod.IndexOf("") && line.IndexOf("Amazonポイント: ") >= 0 || line.IndexOf("Amazonポイント:") >= 0 || line.IndexOf("Amazonポイント：") >= 0)
                        {
                            for (int i6 = 0; i6 < 5; i6++)
                            {
                                if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                {
                                    amazonPoints = Convert.ToDouble(numberMatch.Groups[1].Value);
                                    break;
                                }

                                line = reader.ReadLine();
                            }
                        }

                        // The combined gift-card and shopping-card amount is read from the label
                        // line or from one of the next four lines.
                        if (line.IndexOf("Amazonギフト券・Amazonショッピングカードの金額：") >= 0 || line.IndexOf("Amazonギフト券・Amazonショッピングカードの金額:") >= 0)
                        {
                            for (int i7 = 0; i7 < 5; i7++)
                            {
                                if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                {
                                    giftCardAmount = Convert.ToDouble(numberMatch.Groups[1].Value);
                                    break;
                                }

                                line = reader.ReadLine();
                            }
                        }

                        // A row whose discount cell already has a value keeps it, so
                        // couponDiscount stays 0 and no discount is added to the totals.
                        if (this.dgv["割引", this.currentRow].Value == null)
                        {
                            if (line.IndexOf("割引：") >= 0 || line.IndexOf("割引:") >= 0)
                            {
                                for (int i8 = 0; i8 < 5; i8++)
                                {
                                    if ((numberMatch = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
                                    {
                                        couponDiscount = Convert.ToDouble(numberMatch.Groups[1].Value);
                                        break;
                                    }

                                    line = reader.ReadLine();
                                }
                            }
                        }

                        // Runs in the same pass in which the billed total was found. The loop then
                        // breaks, so any label that appears only after the billed-total line is
                        // never parsed.
                        if (chargeAmount != -1)
                        {
                            // The reader is replaced by one over the text not yet read, so the
                            // unit-price scan continues from where the label scan stopped.
                            reader = new StringReader(reader.ReadToEnd());

                            // Each row of this order takes, as its unit price, the last ￥ amount
                            // seen before a 再度購入 or 商品を表示 line, so the Nth item block fills the
                            // Nth row. Example: the lines "￥1,980" and then "再度購入" give that row
                            // 1980. A marker reached before any amount is passed over.
                            for (int row = firstRow; row <= this.currentRow; row++)
                            {
                                double unitCost = -1;
                                int scannedLines = 0;
                                while (scannedLines < 10000)
                                {
                                    // line can be null when an earlier scan reached the end.
                                    // Treating it as empty lets the loop read on and exit at the
                                    // next null.
                                    if (line == null)
                                    {
                                        line = "";
                                    }

                                    if ((numberMatch = Regex.Match(line, "￥([,0-9]+)")) != Match.Empty)
                                    {
                                        if (line.Contains("ギフトラッピング"))
                                        {
                                            var cost = Convert.ToDouble(numberMatch.Groups[1].Value);
                                            unitCost += cost;
                                            // The wrapping cost is put in front of the payment
                                            // text. A cost of 300 gives "ラッピング300円含む / " followed
                                            // by the methods already collected.
                                            paymentMethod = "ラッピング" + cost.ToString() + "円含む / " + paymentMethod;
                                        }
                                        else
                                        {
                                            unitCost = Convert.ToDouble(numberMatch.Groups[1].Value);
                                        }
                                    }

                                    if (line.Contains("再度購入") || line.Contains("商品を表示"))
                                    {
                                        if (unitCost != -1)
                                        {
                                            // After the break, the next row starts from this same
                                            // marker line. The marker does not count again there,
                                            // because that row's unitCost is back to -1.
                                            this.dgv["単価", row].Value = unitCost;
                                            break;
                                        }
                                    }

                                    line = reader.ReadLine();
                                    if (line == null)
                                    {
                                        break;
                                    }

                                    scannedLines++;
                                }
                            }

                            // Summary amounts go only to currentRow, the last row of the order,
                            // while unit prices were written to every row of it.
                            this.dgv["配送料_手数料", this.currentRow].Value = shippingAmount;
                            shippingAmounts.Add(shippingAmount);
                            if (0d < giftWrappingCost)
                            {
                                this.dgv.Columns["ギフトラッピング"].Visible = true;
                                this.dgv["ギフトラッピング", this.currentRow].Value = giftWrappingCost;
                            }

                            if (0d < amazonPoints || 0d < partnerPoints)
                            {
                                // The two point kinds are stored as one value. For example, 100
                                // Amazon points plus 50 partner points gives 150.
                                var sumPoints = amazonPoints + partnerPoints;
                                this.dgv["利用ポイント", this.currentRow].Value = sumPoints;
                                pointAmounts.Add(sumPoints);
                            }

                            if (0d < giftCardAmount)
                            {
                                this.dgv["ギフト券", this.currentRow].Value = giftCardAmount;
                                giftCardAmounts.Add(giftCardAmount);
                            }

                            // The discount type is 定期便 when the subscription text was found.
                            // Otherwise it is クーポン, unless the cell already reads セール, which is
                            // kept.
                            if (0d < couponDiscount)
                            {
                                this.dgv["割引", this.currentRow].Value = couponDiscount;
                                if (isTeikiBinFlag)
                                {
                                    this.dgv["割引種類", this.currentRow].Value = "定期便";
                                }
                                else if (Convert.ToString(this.dgv["割引種類", this.currentRow].Value) != "セール")
                                {
                                    this.dgv["割引種類", this.currentRow].Value = "クーポン";
                                }

                                discountAmounts.Add(couponDiscount);
                            }

                            this.dgv["請求金額", this.currentRow].Value = chargeAmount;
                            chargeAmounts.Add(chargeAmount);
                            this.dgv["カード番号の一部", this.currentRow].Value = cardDigits;
                            // EndsWith(",") means the length is at least 1, so cutting off the
                            // last character leaves the text without the trailing separator.
                            if (paymentMethod.EndsWith(","))
                            {
                                try
                                {
                                    paymentMethod = paymentMethod.Substring(0, paymentMethod.Length - 1);
                                }
                                catch
                                {
                                }
                            }

                            this.dgv["支払方法", this.currentRow].Value = paymentMethod;
                            // The receipt address is a fixed print-page path with orderId added as
                            // the last query value.
                            this.dgv["領収証URL", this.currentRow].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderId;
                            // Each total box holds N0-formatted text. It is parsed back, the
                            // amount is added, and the result is formatted again; for example,
                            // "12,345" plus 1000 becomes "13,345".
                            this.num請求金額.Text = (Convert.ToDouble(this.num請求金額.Text) + chargeAmounts[0]).ToString("N0");
                            if (0 < shippingAmounts.Count)
                            {
                                this.num配送料_手数料.Text = (Convert.ToDouble(this.num配送料_手数料.Text) + shippingAmounts[shippingAmounts.Count - 1]).ToString("N0");
                            }

                            if (0 < pointAmounts.Count)
                            {
                                this.num利用ポイント.Text = (Convert.ToDouble(this.num利用ポイント.Text) + pointAmounts[pointAmounts.Count - 1]).ToString("N0");
                            }

                            if (0 < giftCardAmounts.Count)
                            {
                                this.numギフト券.Text = (Convert.ToDouble(this.numギフト券.Text) + giftCardAmounts[giftCardAmounts.Count - 1]).ToString("N0");
                            }

                            if (0 < discountAmounts.Count)
                            {
                                this.num割引.Text = (Convert.ToDouble(this.num割引.Text) + discountAmounts[discountAmounts.Count - 1]).ToString("N0");
                            }

                            // Moving currentRow one past the order's last row, then breaking, sets
                            // up the next call for the next order and ends the line loop.
                            this.currentRow = (this.currentRow + 1);
                            break;
                        }
                    }
                }

                // No billed total means the detail could not be parsed. The row is marked,
                // currentRow advances one, and no totals change.
                if (chargeAmount == -1)
                {
                    // 詳細情報取得失敗の場合の処理
                    this.dgv["支払方法", this.currentRow].Value = "詳細取得失敗";
                    this.currentRow = this.currentRow + 1;
                    this.ShowCurrentRow(null, null);
                }
                else
                {
                    // AmazonKeepItemUrl runs only for orders that were parsed successfully.
                    this.AmazonKeepItemUrl(detailLink);
                    // ShowCurrentRow runs on both branches, so the grid display follows currentRow
                    // after every read.
                    this.ShowCurrentRow(null, null);
                }
            }
        }
        /// <summary>
        /// Clicks the receipt link next to the ご提供可能です text, falling back to any link whose href
        /// has both itemId and invoice.html. It then refreshes txtHtml in the same way as
        /// ReadOrderDetailsAsync.
        /// </summary>
        private async Task ClickAvailableReceiptLinkAsync(string receiptLink)
        {
            // 「ご提供可能です」のテキストに合わせてクリックするスクリプト
            string script = string.Format(@"
            (function() {{
                var targetText = decodeURIComponent(""{0}"");
                var targetA = null;


                // 1. 'ご提供可能です'のテキストを持つ要素を検索
                var allElements = document.querySelectorAll('*');
                for (var i = 0; i < allElements.length; i++) {{
                    var elem = allElements[i];
                    if (elem.childNodes && elem.childNodes.length > 0) {{
                        for (var j = 0; j < elem.childNodes.length; j++) {{
                            var node = elem.childNodes[j];
                            if (node.nodeType === 3 && 
                                node.textContent.indexOf('ご提供可能です') > -1) {{
                                console.log('Found element with text:', elem);
                                
                                // 2. 近くの<a>要素を探す
                                // まず親要素をチェック
                                var parent = elem.parentElement;
                                while (parent && !targetA) {{
                                    if (parent.tagName === 'A') {{
                                        targetA = parent;
                                        console.log('Found parent A element:', targetA);
                                        break;
                                    }}
                                    
                                    // 兄弟要素をチェック
                                    var siblings = parent.children;
                                    for (var k = 0; k < siblings.length; k++) {{
                                        if (siblings[k].tagName === 'A') {{
                                            targetA = siblings[k];
                                            console.log('Found sibling A element:', targetA);
                                            break;
                                        }}
                                    }}
                                    
                                    // さらに近くを探す (next sibling)
                                    if (!targetA && elem.nextElementSibling) {{
                                        if (elem.nextElementSibling.tagName === 'A') {{
                                            targetA = elem.nextElementSibling;
                                            console.log('Found next A element:', targetA);
                                            break;
                                        }}
                                        
                                        // 次の兄弟の子要素も探す
                                        var aInNext = elem.nextElementSibling.querySelector('a');
                                        if (aInNext) {{
                                            targetA = aInNext;
                                            console.log('Found A in next sibling:', targetA);
                                            break;
                                        }}
                                    }}
                                    
                                    parent = parent.parentElement;
                                }}
                                
                                if (targetA) break;
                            }}
                        }}
                    }}
                    if (targetA) break;
                }}

                // 見つからなかった場合、href属性にitemIdとinvoice.htmlを含むa要素を探す
                if (!targetA) {{
                    var linkItemId = document.querySelector('a[href*=""itemId""][href*=""invoice.html""]');
                    if (linkItemId) {{
                        targetA = linkItemId;
                        console.log('Found A by itemId and invoice.html:', targetA);
                    }}
                }}

                // 3. 見つかった<a>要素をクリック
                if (targetA) {{
                    targetA.click();
                    return 'Clicked the link successfully';
                }} else {{
                    return 'Could not find appropriate link to click';
                }}
            }})();
            ", HttpUtility.UrlEncode(receiptLink));
            // The script looks for elements whose own text contains ご提供可能です. From each one it
            // walks up through the ancestors and takes the first hit among: the ancestor if it is
            // a link, a link among the ancestor's children, or the element's next sibling if it is
            // a link or contains one. Without a hit, it falls back to the first link whose href
            // contains both itemId and invoice.html. The returned message is not checked, so the
            // steps below run whether or not anything was clicked.
            await this.webB.ExecuteScriptAsync(script);

            // detailItemId is taken from receiptLink using the same itemId/orderId bounds as in
            // ReadOrderDetailsAsync. For example, "itemId=XYZ&amp;orderId=…" gives "XYZ", and a
            // missing separator clears it.
            if (this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked)
            {
                int itemIdStart = receiptLink.IndexOf("itemId=");
                if (itemIdStart == -1)
                {
                    this.detailItemId = "";
                }
                else
                {
                    // まず&amp;orderId=を探して、なければ&orderId=を探す
                    int itemIdEnd = receiptLink.IndexOf("&amp;orderId=", itemIdStart + 7);
                    if (itemIdEnd == -1)
                    {
                        itemIdEnd = receiptLink.IndexOf("&orderId=", itemIdStart + 7);
                    }

                    try
                    {
                        this.detailItemId = receiptLink.Substring(itemIdStart + "itemId=".Length, itemIdEnd - itemIdStart - "itemId=".Length);
                    }
                    catch
                    {
                        this.detailItemId = "";
                    }
                }
            }

            // This uses the same repeat-row check as ReadOrderDetailsAsync. lastReadRow is
            // updated afterward, but this method never moves currentRow.
            if (this.currentRow == this.lastReadRow)
            {
                await Task.Delay(3000);
                this.txtHtml.Text = "";
                await this.CopyPageThreeTimesAsync();
                this.txtHtml.Paste();
            }
            else
            {
                this.txtHtml.Text = "";
                await this.CopyPageTextAsync();
                this.txtHtml.Paste();
            }

            // Because this method never moves currentRow, a following ReadOrderDetailsAsync call
            // for the same row sees currentRow equal to lastReadRow and takes the delayed
            // triple-copy path.
            this.lastReadRow = this.currentRow;
        }
        #endregion
    }
}
