/*
 * Fills the grid rows of one Amazon order with prices, quantities, payment and amount data read
 * from the order's detail page. The caller passes the page HTML, which is used only to pull the
 * item id into detailItemId. The visible page text comes from a WebView2 script call, or from the
 * clipboard if that fails. The text is split into lines and scanned for item blocks, payment lines
 * and labelled yen amounts. Results go onto the order's rows, or into queuedRows when a one-row
 * placeholder expands to several items. The method then adds to the summary totals and advances
 * currentRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using HtmlAgilityPack;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Runtime.Remoting.Messaging;
using System.Resources;
using System.Management;

namespace KaimonoToExcel
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reads one order's detail page text and fills the grid rows that share the order number
        /// at row currentRow. The grid rows from firstRow through lastRow form that order's group.
        /// Every exit sets currentRow past the group and calls ShowCurrentRow, so the walk moves on
        /// to the next order.
        /// </summary>
        private async Task LoadOrderDetailsAsync(string html)
        {
            // The order number of the row under the cursor defines the group. A null cell becomes
            // an empty string, so rows with empty order numbers group together.
            string orderNumber = this.dgv["注文番号", this.currentRow].Value?.ToString() ?? "";
            int firstRow = this.currentRow;
            int lastRow = this.currentRow;
            // Only contiguous rows count. The scan stops at the first row with a different order
            // number, so the order's rows must already sit next to each other. lastRow is at least
            // currentRow, because that row always matches itself.
            for (int i = this.currentRow; i < this.dgv.Rows.Count; i++)
            {
                if (this.dgv["注文番号", i].Value?.ToString() != orderNumber)
                {
                    break;
                }
                lastRow = i;
            }
            // The item id is read only when shipping fetch is enabled and chk追跡 is both visible
            // and checked. Otherwise detailItemId keeps its earlier value.
            if (this.fetchShippingEnabled && this.chk追跡.Visible && this.chk追跡.Checked)
            {
                // The id is the text between "itemId=" and the following orderId parameter. For
                // example, "itemId=ABC&amp;orderId=" yields "ABC". The offset of 7 is the length
                // of "itemId=", so the end search starts right after the marker.
                int itemIdStart = html.IndexOf("itemId=");
                if (itemIdStart == -1)
                {
                    this.detailItemId = "";
                }
                else
                {
                    // The href may carry the HTML-escaped "&amp;" or a bare "&". The escaped form
                    // is tried first, and the bare form is the fallback.
                    int itemIdEnd = html.IndexOf("&amp;orderId=", itemIdStart + 7);
                    if (itemIdEnd == -1)
                    {
                        itemIdEnd = html.IndexOf("&orderId=", itemIdStart + 7);
                    }
                    try
                    {
                        // If neither end marker is found, itemIdEnd is -1, the length comes out
                        // negative and Substring throws. The catch then leaves detailItemId empty.
                        this.detailItemId = html.Substring(itemIdStart + "itemId=".Length, itemIdEnd - itemIdStart - "itemId=".Length);
                    }
                    catch
                    {
                        this.detailItemId = "";
                    }
                }
            }
            string pageText = "";
            try
            {
                // ExecuteScriptAsync returns the result JSON-encoded, so a string arrives quoted
                // and escaped. A missing body gives the literal "null", which is why that value is
                // excluded.
                string json = await this.webB.ExecuteScriptAsync("document.body.innerText");
                if (!string.IsNullOrEmpty(json) && json != "null")
                {
                    // Deserializing the JSON string undoes the quoting and escapes, giving the
                    // plain multi-line page text. Any exception from the script route is swallowed
                    // and leaves pageText empty.
                    pageText = JsonConvert.DeserializeObject<string>(json) ?? "";
                }
            }
            catch (Exception)
            {
            }
            // If the script route fails or returns nothing, the page text is taken through the
            // clipboard instead. txtHtml is cleared first so stale text is not read back when the
            // paste brings nothing.
            if (string.IsNullOrEmpty(pageText))
            {
                this.txtHtml.Text = "";
                await this.CopyPageTextAsync();
                this.txtHtml.Paste();
                pageText = this.txtHtml.Text;
            }
            // A cancelled order skips all parsing. Each row in the group gets zero price and
            // subtotal and a cancelled payment label. Only placeholder rows whose name holds
            // "詳細取得待ち" have their name replaced.
            if (pageText.Contains("この注文はキャンセルされました"))
            {
                for (int row = firstRow; row <= lastRow; row++)
                {
                    object nameValue = this.dgv["商品名", row].Value;
                    if (nameValue != null && nameValue.ToString().Contains("詳細取得待ち"))
                    {
                        this.dgv["商品名", row].Value = "キャンセル";
                    }
                    this.dgv["単価", row].Value = 0;
                    this.dgv["小計", row].Value = 0;
                    this.dgv["支払方法", row].Value = "キャンセル済み";
                }
                // The cancelled path leaves the summary totals untouched and moves straight to the
                // row after the group.
                this.currentRow = lastRow + 1;
                this.ShowCurrentRow(null, null);
                return;
            }

            string cardDigits = "";
            string paymentMethod = "";
            double shipping = 0.0;
            // -1 marks "billed amount not found". A real amount is never negative, because the
            // regex captures only digits and commas. The check further down uses this sentinel to
            // detect a failed parse.
            double billedAmount = -1.0;
            double partnerPoints = 0.0;
            double amazonPoints = 0.0;
            double giftCardAmount = 0.0;
            double discount = 0.0;
            bool isSubscription = false;
            bool isPromotion = false;
            // Splitting on both '\n' and '\r' with RemoveEmptyEntries turns "\r\n" pairs and blank
            // lines into nothing. Line offsets used below, such as k - 1 or m + 1, therefore count
            // only non-empty lines.
            string[] lines = pageText.Split(new char[]
            {
                '\n', '\r'
            }, StringSplitOptions.RemoveEmptyEntries);
            // detailStart marks where the order details begin. The marker checks below count only
            // when their text appears after it. If neither heading is found, detailStart is -1,
            // and any marker present anywhere counts, since its index is at least 0.
            int detailStart = pageText.IndexOf("注文番号");
            if (detailStart == -1)
            {
                detailStart = pageText.IndexOf("注文の詳細");
            }
            // An absent marker gives IndexOf = -1, which is never greater than detailStart, so it
            // cannot set the flag.
            if (pageText.IndexOf("定期おトク便を表示する") > detailStart)
            {
                isSubscription = true;
            }
            // Both the gift-card amount label and the card name must appear after detailStart
            // before the card is named as a payment method.
            if (pageText.IndexOf("Amazonギフト券・Amazonショッピングカードの金額") > detailStart && pageText.IndexOf("Amazonショッピングカード") > detailStart)
            {
                paymentMethod += "Amazonショッピングカード";
            }
            // Both the full-width and the ASCII colon forms of each label are checked, because
            // either can appear in the page text. Each method found is appended with a comma
            // separator.
            if (pageText.IndexOf("パートナーポイント：") > detailStart || pageText.IndexOf("パートナーポイント:") > detailStart)
            {
                if (paymentMethod != "")
                {
                    paymentMethod += ",";
                }
                paymentMethod += "パートナーポイント";
            }
            if (pageText.IndexOf("Amazonポイント:") > detailStart || pageText.IndexOf("Amazonポイント：") > detailStart)
            {
                if (paymentMethod != "")
                {
                    paymentMethod += ",";
                }
                paymentMethod += "Amazonポイント";
            }
            // These three lists run in parallel: the same index refers to one item's name,
            // quantity and price. Each detected item adds exactly one entry to each list.
            List<string> itemNames = new List<string>();
            List<double> itemPrices = new List<double>();
            List<int> itemQuantities = new List<int>();
            // An item block is recognised by its seller line, marked by "販売:" or "販売：". The item
            // name is the line just before it, and an optional quantity can sit two lines before
            // it.
            for (int k = 0; k < lines.Length; k++)
            {
                if (lines[k].Contains("販売:") || lines[k].Contains("販売："))
                {
                    if (k > 0)
                    {
                        // Tabs become spaces before trimming. The filters reject lines that are
                        // headings, ratings, receipt or return links, or bare numbers, so those
                        // are not taken as item names.
                        string candidate = lines[k - 1].Replace("\t", " ").Trim();
                        if (!string.IsNullOrEmpty(candidate) && !candidate.StartsWith("注文") && !candidate.StartsWith("5つ星のうち") && !candidate.Contains("ギフトレシート") && !candidate.Contains("領収書") && !candidate.Contains("返品") && !candidate.Contains("返金") && !candidate.Contains("過去") && !Regex.IsMatch(candidate, "^\\d+$"))
                        {
                            itemNames.Add(candidate);
                            int quantity = 1;
                            // The line two above the seller line is taken as the quantity only if
                            // it parses as an integer from 1 to 99. For example, the lines "2",
                            // "Pen", then the seller line give the item "Pen" with quantity 2.
                            // Otherwise the quantity is 1.
                            if (k >= 2 && int.TryParse(lines[k - 2].Trim(), out var parsedQuantity) && parsedQuantity > 0 && parsedQuantity < 100)
                            {
                                quantity = parsedQuantity;
                            }
                            itemQuantities.Add(quantity);
                            double price = 0.0;
                            // The unit price is the first of the next five lines that consist only
                            // of "￥" followed by digits and commas. For example, "￥1,280" gives
                            // 1280. If no line fits, the price is 0, and a 0 price later blocks
                            // matching for that item.
                            for (int l = k + 1; l < Math.Min(k + 6, lines.Length); l++)
                            {
                                Match match = Regex.Match(lines[l].Trim(), "^￥([,0-9]+)$");
                                if (match.Success)
                                {
                                    price = double.Parse(match.Groups[1].Value.Replace(",", ""));
                                    break;
                                }
                            }
                            itemPrices.Add(price);
                        }
                    }
                }
            }
            // A single pass over the lines collects the payment methods and each labelled amount.
            // When a label occurs more than once, the later match overwrites the earlier value.
            for (int m = 0; m < lines.Length; m++)
            {
                string line = lines[m];
                if (line.Contains("支払い方法"))
                {
                    // The payment section is read from the nine lines after its heading. The scan
                    // stops early at a summary heading or a footer or navigation line, so page
                    // chrome is not taken as a payment method.
                    for (int n = m + 1; n < Math.Min(m + 10, lines.Length); n++)
                    {
                        string paymentLine = lines[n];
                        if (paymentLine == "注文概要" || paymentLine.Contains("領収書/購入明細書") || paymentLine.Contains("Amazonギフト券残高を使用する") || paymentLine.Contains("変更") || paymentLine.Contains("ヘルプ") || paymentLine.Contains("新型コロナ") || paymentLine.Contains("配送料と配送") || paymentLine.Contains("商品の返品") || paymentLine.Contains("Amazon プライム") || paymentLine.Contains("価格について") || paymentLine.Contains("お客様サポート") || paymentLine.Contains("利用規約") || paymentLine.Contains("プライバシー") || paymentLine.Contains("トップへ戻る") || paymentLine.Contains("Amazonについて") || paymentLine.Contains("採用情報"))
                        {
                            break;
                        }
                        // Yen amounts, "applied" notes and point-equivalent lines are skipped.
                        // Only lines that can name a payment instrument are examined.
                        if (!string.IsNullOrWhiteSpace(paymentLine) && !paymentLine.StartsWith("￥") && !paymentLine.Contains("適用済み") && !paymentLine.Contains("ポイント相当"))
                        {
                            // Masked card numbers can use asterisks, bullets or middle dots. All
                            // three masks are four characters, so one maskLength fits every form.
                            int maskIndex = paymentLine.IndexOf("****");
                            int maskLength = 4;
                            if (maskIndex == -1)
                            {
                                maskIndex = paymentLine.IndexOf("••••");
                            }
                            if (maskIndex == -1)
                            {
                                maskIndex = paymentLine.IndexOf("····");
                            }
                            if (maskIndex != -1)
                            {
                                try
                                {
                                    // The four characters after the mask are taken as the card
                                    // digits. For "Visa ****1234", the mask is at index 5 and the
                                    // digits are Substring(9, 4) = "1234". If the line is too
                                    // short, the exception is ignored and cardDigits keeps its
                                    // value.
                                    cardDigits = paymentLine.Substring(maskIndex + maskLength, 4);
                                }
                                catch
                                {
                                }
                                // The text before the mask is the card name, "Visa" in the example
                                // above. The Contains check stops a card from being added twice,
                                // and also skips a name that is a substring of one already listed.
                                string cardName = paymentLine.Substring(0, maskIndex).Trim();
                                if (!string.IsNullOrEmpty(cardName) && !paymentMethod.Contains(cardName))
                                {
                                    if (paymentMethod != "")
                                    {
                                        paymentMethod += ",";
                                    }
                                    paymentMethod += cardName;
                                }
                            }
                            else
                            {
                                // For a "下4桁" layout, the lazy group takes the card name before
                                // that phrase and the second group takes the four digits after it.
                                Match lastDigitsMatch = Regex.Match(paymentLine, "(.+?)下4桁\\s*(\\d{4})");
                                if (lastDigitsMatch.Success)
                                {
                                    string cardName = lastDigitsMatch.Groups[1].Value.Trim();
                                    cardDigits = lastDigitsMatch.Groups[2].Value;
                                    if (!string.IsNullOrEmpty(cardName) && !paymentMethod.Contains(cardName))
                                    {
                                        if (paymentMethod != "")
                                        {
                                            paymentMethod += ",";
                                        }
                                        paymentMethod += cardName;
                                    }
                                }
                                else
                                {
                                    string methodName = paymentLine.Trim();
                                    // A plain line is kept as a payment method only if it names
                                    // points, a shopping card, a gift card or a known card brand.
                                    // Other leftover lines in the window are ignored.
                                    if (!string.IsNullOrEmpty(methodName) && !paymentMethod.Contains(methodName) && (methodName.Contains("ポイント") || methodName.Contains("Amazonショッピングカード") || methodName.Contains("Amazonギフト") || methodName.Contains("Mastercard") || methodName.Contains("Visa") || methodName.Contains("クレジットカード")))
                                    {
                                        if (paymentMethod != "")
                                        {
                                            paymentMethod += ",";
                                        }
                                        paymentMethod += methodName;
                                    }
                                }
                            }
                        }
                    }
                }
                // Each amount scan starts at the label line itself, so an amount on the same line
                // is found. Spaces are removed first so the "￥" and the digits stay adjacent. Only
                // the first amount within five lines is taken.
                if (line.Contains("配送料・手数料：") || line.Contains("配送料・手数料:"))
                {
                    for (int j = m; j < Math.Min(m + 5, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            shipping = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
                if (line.Contains("ご請求額：") || line.Contains("ご請求額:"))
                {
                    // The billed amount may sit further from its label than the other amounts, so
                    // its window is 30 lines instead of 5.
                    for (int j = m; j < Math.Min(m + 30, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            billedAmount = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
                if (line.Contains("パートナーポイント:") || line.Contains("パートナーポイント："))
                {
                    for (int j = m; j < Math.Min(m + 5, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            partnerPoints = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
                if (line.Contains("Amazonポイント:") || line.Contains("Amazonポイント："))
                {
                    for (int j = m; j < Math.Min(m + 5, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            amazonPoints = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
                else if (line.Trim() == "Amazonポイント" && !line.Contains("適用済み") && m + 1 < lines.Length)
                {
                    // This handles a bare "Amazonポイント" label with the amount on the next line,
                    // which may carry a leading minus. The minus is outside the captured group, so
                    // the stored value is always non-negative.
                    Match match = Regex.Match(lines[m + 1].Replace(" ", ""), "-?￥([,0-9]+)");
                    if (match.Success)
                    {
                        amazonPoints = double.Parse(match.Groups[1].Value.Replace(",", ""));
                    }
                }
                // The gift-card amount is recognised under both the combined gift-card and
                // shopping-card label and the shorter gift-card label.
                if (line.Contains("Amazonギフト券・Amazonショッピングカードの金額：") || line.Contains("Amazonギフト券・Amazonショッピングカードの金額:") || line.Contains("ギフトカードの金額：") || line.Contains("ギフトカードの金額:"))
                {
                    for (int j = m; j < Math.Min(m + 5, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            giftCardAmount = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
                // Discount and promotion labels both fill the same discount value. isPromotion
                // records that a promotion label was seen, and this later decides the 割引種類 text.
                if (line.Contains("割引：") || line.Contains("割引:") || line.Contains("プロモーション：") || line.Contains("プロモーション:"))
                {
                    if (line.Contains("プロモーション"))
                    {
                        isPromotion = true;
                    }
                    for (int j = m; j < Math.Min(m + 5, lines.Length); j++)
                    {
                        Match match = Regex.Match(lines[j].Replace(" ", ""), "￥([,0-9]+)");
                        if (match.Success)
                        {
                            discount = double.Parse(match.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                    }
                }
            }
            // This fallback applies when the payment section gave no card digits or no method. It
            // searches the whole page for a name, a four-character mask and four digits. It fills
            // only the values that are still empty.
            if (string.IsNullOrEmpty(cardDigits) || string.IsNullOrEmpty(paymentMethod))
            {
                // For example, "Visa••••1234" gives the name "Visa" and the digits "1234". The
                // \S+? group takes only the non-space run right before the mask.
                Match cardMatch = Regex.Match(pageText, "(\\S+?)\\s*[•\\*·]{4}\\s*(\\d{4})");
                if (cardMatch.Success)
                {
                    string cardName = cardMatch.Groups[1].Value.Trim();
                    string digits = cardMatch.Groups[2].Value;
                    if (string.IsNullOrEmpty(cardDigits))
                    {
                        cardDigits = digits;
                    }
                    if (string.IsNullOrEmpty(paymentMethod) && !string.IsNullOrEmpty(cardName))
                    {
                        paymentMethod = cardName;
                    }
                }
            }
            // Without a billed amount the order counts as failed. Only the first row's payment
            // cell is marked, nothing is added to the totals, and the walk moves past the whole
            // group.
            if (billedAmount == -1.0)
            {
                this.dgv["支払方法", this.currentRow].Value = "詳細取得失敗";
                this.currentRow = lastRow + 1;
                this.ShowCurrentRow(null, null);
                return;
            }

            // A placeholder group is recognised by "詳細取得待ち" in the first row's product name.
            object firstName = this.dgv["商品名", firstRow].Value;
            bool isPending = firstName != null && firstName.ToString().Contains("詳細取得待ち");
            // A placeholder group has one row. It takes the first parsed item, and the rest are
            // queued in queuedRows with order number and date for later insertion as new rows.
            if (isPending && itemNames.Count > 0)
            {
                this.dgv["商品名", firstRow].Value = itemNames[0];
                this.dgv["単価", firstRow].Value = ((itemPrices.Count > 0) ? itemPrices[0] : 0.0);
                int firstQuantity = (itemQuantities.Count > 0) ? itemQuantities[0] : 1;
                this.dgv["数量", firstRow].Value = firstQuantity;
                // The subtotal is unit price times quantity. For example, ￥1,280 with quantity 2
                // gives 2560.
                this.dgv["小計", firstRow].Value = ((itemPrices.Count > 0) ? itemPrices[0] : 0.0) * firstQuantity;
                for (int idx = 1; idx < itemNames.Count; idx++)
                {
                    double price = (idx < itemPrices.Count) ? itemPrices[idx] : 0.0;
                    int quantity = (idx < itemQuantities.Count) ? itemQuantities[idx] : 1;
                    // Each queued entry is an array of order number, order date, name, price and
                    // quantity, in that order. Any code that turns these into rows must read them
                    // in this order.
                    this.queuedRows.Add(new object[]
                    {
                        orderNumber,
                        this.dgv["注文日", firstRow].Value,
                        itemNames[idx],
                        price,
                        quantity
                    });
                }
            }
            else if (!isPending)
            {
                // For grid rows that already have names, each row is matched to the parsed item
                // whose name fits it best. usedItems makes sure an item fills at most one row.
                HashSet<int> usedItems = new HashSet<int>();
                for (int row = firstRow; row <= lastRow; row++)
                {
                    // Whitespace runs, including non-breaking and full-width spaces, collapse to
                    // one space on both sides. This stops spacing differences from blocking an
                    // exact match.
                    string rowName = Regex.Replace(this.dgv["商品名", row].Value?.ToString() ?? "", "[\\s\\u00A0\\u3000]+", " ");
                    int bestIndex = -1;
                    int bestScore = 0;
                    for (int idx = 0; idx < itemNames.Count; idx++)
                    {
                        if (!usedItems.Contains(idx))
                        {
                            string itemName = Regex.Replace(itemNames[idx], "[\\s\\u00A0\\u3000]+", " ");
                            int score = 0;
                            // An exact name scores 1000. A row whose first 20 characters appear in
                            // the item name, or the reverse, scores 100. Only a strictly higher
                            // score replaces the current best, so among ties the lowest index
                            // wins.
                            if (rowName == itemName)
                            {
                                score = 1000;
                            }
                            else if (rowName.Length >= 20 && itemName.Contains(rowName.Substring(0, 20)))
                            {
                                score = 100;
                            }
                            else if (itemName.Length >= 20 && rowName.Contains(itemName.Substring(0, 20)))
                            {
                                score = 100;
                            }
                            if (score > bestScore)
                            {
                                bestScore = score;
                                bestIndex = idx;
                            }
                        }
                    }
                    // A row is filled only for a match of score 100 or more with a positive price.
                    // Rows that fail keep whatever values they already had.
                    if (bestIndex >= 0 && bestScore >= 100 && bestIndex < itemPrices.Count && itemPrices[bestIndex] > 0.0)
                    {
                        usedItems.Add(bestIndex);
                        this.dgv["単価", row].Value = itemPrices[bestIndex];
                        if (bestIndex < itemQuantities.Count)
                        {
                            this.dgv["数量", row].Value = itemQuantities[bestIndex];
                        }
                        // A quantity cell that is null or 0 or less is treated as 1 for the
                        // subtotal. The stored 数量 cell itself is not changed.
                        int quantity = Convert.ToInt32(this.dgv["数量", row].Value ?? 1);
                        if (quantity <= 0)
                        {
                            quantity = 1;
                        }
                        this.dgv["小計", row].Value = itemPrices[bestIndex] * quantity;
                    }
                }
                // In groups of more than one row, a row left without a match can be priced from
                // the order total. This second pass finds which rows matched a used item.
                if (lastRow > firstRow)
                {
                    HashSet<int> matchedRows = new HashSet<int>();
                    for (int row = firstRow; row <= lastRow; row++)
                    {
                        string rowName = Regex.Replace(this.dgv["商品名", row].Value?.ToString() ?? "", "[\\s\\u00A0\\u3000]+", " ");
                        for (int idx = 0; idx < itemNames.Count; idx++)
                        {
                            if (usedItems.Contains(idx))
                            {
                                string itemName = Regex.Replace(itemNames[idx], "[\\s\\u00A0\\u3000]+", " ");
                                if (rowName == itemName || (rowName.Length >= 20 && itemName.Contains(rowName.Substring(0, 20))) || (itemName.Length >= 20 && rowName.Contains(itemName.Substring(0, 20))))
                                {
                                    matchedRows.Add(row);
                                    break;
                                }
                            }
                        }
                    }
                    List<int> unmatchedRows = new List<int>();
                    double matchedTotal = 0.0;
                    for (int row = firstRow; row <= lastRow; row++)
                    {
                        if (!matchedRows.Contains(row))
                        {
                            // A row that is unmatched but has a name is a candidate for the
                            // remainder. An unmatched row with an empty name falls through and
                            // adds nothing.
                            if (this.dgv["商品名", row].Value?.ToString()?.Length > 0)
                            {
                                unmatchedRows.Add(row);
                                continue;
                            }
                        }
                        // matchedTotal sums unit price times quantity over the matched rows. A
                        // missing quantity counts as 1 and a missing price as 0.
                        if (matchedRows.Contains(row))
                        {
                            int quantity = Convert.ToInt32(this.dgv["数量", row].Value ?? 1);
                            if (quantity <= 0)
                            {
                                quantity = 1;
                            }
                            matchedTotal += Convert.ToDouble(this.dgv["単価", row].Value ?? 0) * quantity;
                        }
                    }
                    // The remainder is assigned only when exactly one row is left, since it cannot
                    // be split among several rows.
                    if (unmatchedRows.Count == 1 && billedAmount > 0.0)
                    {
                        int remainingRow = unmatchedRows[0];
                        // The goods total is the bill plus points, gift card and discount, minus
                        // shipping. Subtracting the matched rows leaves the price of the remaining
                        // row. Example: 3000 + 200 + 0 + 0 + 100 - 300 - 1800 = 1200. A remainder
                        // of 0 or less is not written.
                        double remainder = billedAmount + amazonPoints + partnerPoints + giftCardAmount + discount - shipping - matchedTotal;
                        if (remainder > 0.0)
                        {
                            this.dgv["単価", remainingRow].Value = remainder;
                            this.dgv["数量", remainingRow].Value = 1;
                            this.dgv["小計", remainingRow].Value = remainder;
                        }
                    }
                }
            }
            // The order-level amounts go only onto the group's last row, so each is recorded once
            // per order and not once per item.
            this.dgv["配送料_手数料", lastRow].Value = shipping;
            if (amazonPoints > 0.0 || partnerPoints > 0.0)
            {
                this.dgv["利用ポイント", lastRow].Value = amazonPoints + partnerPoints;
            }
            if (giftCardAmount > 0.0)
            {
                this.dgv["ギフト券", lastRow].Value = giftCardAmount;
            }
            // The discount type is プロモーション when a promotion label was seen. Otherwise it is 定期便
            // for a subscription order and クーポン for anything else.
            if (discount > 0.0)
            {
                this.dgv["割引", lastRow].Value = discount;
                if (isPromotion)
                {
                    this.dgv["割引種類", lastRow].Value = "プロモーション";
                }
                else
                {
                    this.dgv["割引種類", lastRow].Value = (isSubscription ? "定期便" : "クーポン");
                }
            }
            this.dgv["請求金額", lastRow].Value = billedAmount;
            // This strips any trailing commas from the joined payment method list before storing
            // it.
            if (paymentMethod.EndsWith(","))
            {
                paymentMethod = paymentMethod.TrimEnd(new char[]
                {
                    ','
                });
            }
            this.dgv["支払方法", lastRow].Value = paymentMethod;
            this.dgv["カード番号の一部", lastRow].Value = cardDigits;
            // The receipt link is built by appending the order number to a fixed Amazon receipt
            // address.
            this.dgv["領収証URL", lastRow].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;
            this.num請求金額.Text = (Convert.ToDouble(this.num請求金額.Text) + billedAmount).ToString("N0");
            if (shipping > 0.0)
            {
                this.num配送料_手数料.Text = (Convert.ToDouble(this.num配送料_手数料.Text) + shipping).ToString("N0");
            }
            if (amazonPoints + partnerPoints > 0.0)
            {
                this.num利用ポイント.Text = (Convert.ToDouble(this.num利用ポイント.Text) + amazonPoints + partnerPoints).ToString("N0");
            }
            if (giftCardAmount > 0.0)
            {
                this.numギフト券.Text = (Convert.ToDouble(this.numギフト券.Text) + giftCardAmount).ToString("N0");
            }
            if (discount > 0.0)
            {
                this.num割引.Text = (Convert.ToDouble(this.num割引.Text) + discount).ToString("N0");
            }
            // As on the other exits, moving currentRow past the group and calling ShowCurrentRow
            // passes control on to the next order.
            this.currentRow = lastRow + 1;
            this.ShowCurrentRow(null, null);
        }
    }
}
