/*
 * Fills rows of the order grid `dgv` from three kinds of order page: Amazon order details, Amazon
 * Fresh order pages, and PonPare purchase-history HTML. The page text comes from a browser script,
 * a clipboard paste into `txtHtml`, or the `html` argument. Japanese labels in that text are
 * matched with regexes. All parsers share the `currentRow` cursor, and several add into the
 * running-total text boxes and the `itemUrlTable`/`orderUrlTable` lookups. Per-item values go on
 * each item's row, while order-level amounts such as points, discounts, billed total and payment
 * go on the order's last row. The Fresh summary parser marks an order's rows with a placeholder
 * name, and the Fresh items parser overwrites rows and then deletes trailing rows that still carry
 * it.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace KaimonoToExcel
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Reads one Amazon order starting at `currentRow`, writes its items and order-level
		/// amounts, then moves the cursor past every row of that order and refreshes the view.
		/// </summary>
		private async Task ParseAmazonOrderDetailAsync(string html)
		{
			// The order spans the run of consecutive rows sharing this order number: if rows 3, 4
			// and 5 hold it and row 6 does not, firstRow is 3 and lastRow is 5. A missing number
			// becomes "", which matches every following row that also has no number.
			string orderNo = dgv["注文番号", currentRow].Value?.ToString() ?? "";
			int firstRow = currentRow;
			int lastRow = currentRow;
			for (int row = currentRow; row < dgv.Rows.Count; row++)
			{
				if (dgv["注文番号", row].Value?.ToString() != orderNo)
				{
					break;
				}
				lastRow = row;
			}
			string pageText = "";
			try
			{
				// The script result comes back JSON-encoded, so it is deserialized into plain
				// text; the literal "null" and any exception both leave pageText empty.
				string result = await webB.ExecuteScriptAsync("document.body.innerText");
				if (!string.IsNullOrEmpty(result) && result != "null")
				{
					pageText = JsonConvert.DeserializeObject<string>(result) ?? "";
				}
			}
			catch (Exception)
			{
			}
			// Fallback: the page text is copied to the clipboard and pasted into `txtHtml`, then
			// read back.
			if (string.IsNullOrEmpty(pageText))
			{
				txtHtml.Text = "";
				await CopyPageTextAsync();
				txtHtml.Paste();
				Application.DoEvents();
				pageText = txtHtml.Text;
			}
			// A cancelled order zeroes the prices on all its rows and skips all other parsing.
			if (pageText.Contains("この注文はキャンセルされました"))
			{
				for (int i = firstRow; i <= lastRow; i++)
				{
					dgv["単価", i].Value = 0;
					dgv["小計", i].Value = 0;
					dgv["支払方法", i].Value = "キャンセル済み";
				}
				currentRow = lastRow + 1;
				ShowCurrentRow(null, null);
				return;
			}
			// Empty entries are dropped, so CRLF pairs leave no blank lines, and the offsets used
			// below count only non-empty lines.
			string[] lines = pageText.Split(new char[2]
			{
				'\n',
				'\r'
			}, StringSplitOptions.RemoveEmptyEntries);
			bool isSubscription = false;
			bool itemsFound = false;
			string itemUrl = "";
			for (int index = 0; index < lines.Length; index++)
			{
				string line = lines[index];
				// After the "価格" header, each row of the order takes the next line as its name and
				// then looks for a quantity and a price.
				if (line == "価格")
				{
					int next = index + 1;
					for (int row = firstRow; row <= lastRow; row++)
					{
						if (next >= lines.Length)
						{
							break;
						}
						int quantity = 1;
						int price = 0;
						string name = lines[next].Trim();
						if (string.IsNullOrEmpty(name))
						{
							break;
						}
						dgv["商品名", row].Value = name;
						// Looks at most nine lines past the name. A price line ends the search and
						// moves `next` to the following item's name. If no price is found, `next`
						// stays put.
						for (int k = next + 1; k < Math.Min(next + 10, lines.Length); k++)
						{
							Match match;
							if ((match = Regex.Match(lines[k], "数量:\\s*([0-9,]+)$")) != Match.Empty)
							{
								quantity = int.Parse(match.Groups[1].Value.Replace(",", ""));
							}
							if ((match = Regex.Match(lines[k], "￥([0-9,]+)$")) != Match.Empty)
							{
								price = int.Parse(match.Groups[1].Value.Replace(",", ""));
								next = k + 1;
								break;
							}
						}
						dgv["数量", row].Value = quantity;
						// The ￥ amount is the line total and the unit price uses integer division:
						// ￥1,000 for quantity 3 gives 333.
						dgv["単価", row].Value = ((quantity > 0) ? (price / quantity) : price);
						dgv["小計", row].Value = price;
						itemsFound = true;
					}
				}
				// Fallback used only while no item has been found: the line above a "販売:" seller
				// line is taken as the item name.
				if (!itemsFound && (line.Contains("販売:") || line.Contains("販売：")) && index > 0)
				{
					string name = lines[index - 1].Replace("\t", " ").Trim();
					// Skips candidate names that are headings, ratings, receipt or refund links,
					// or bare numbers.
					if (!string.IsNullOrEmpty(name) && !name.StartsWith("注文") && !name.StartsWith("5つ星のうち") && !name.Contains("ギフトレシート") && !name.Contains("領収書") && !name.Contains("返品") && !name.Contains("返金") && !name.Contains("過去") && !Regex.IsMatch(name, "^\\d+$"))
					{
						double price = 0.0;
						int quantity = 1;
						for (int l = index + 1; l < Math.Min(index + 6, lines.Length); l++)
						{
							Match match = Regex.Match(lines[l].Trim(), "^￥([,0-9]+)$");
							if (match.Success)
							{
								price = double.Parse(match.Groups[1].Value.Replace(",", ""));
								break;
							}
						}
						// Orders whose number starts with D01 keep the item even when no price is
						// found, with price 0.
						bool isDigitalOrder = orderNo.StartsWith("D01");
						if (price > 0.0 || isDigitalOrder)
						{
							dgv["商品名", firstRow].Value = name;
							dgv["単価", firstRow].Value = price;
							dgv["数量", firstRow].Value = quantity;
							dgv["小計", firstRow].Value = price * quantity;
							itemsFound = true;
						}
					}
				}
				Match valueMatch;
				// Each amount search begins on the label's own line and takes the first digit run
				// within five lines. The value goes on lastRow and is also added to the running
				// total box.
				if (line.Contains("Amazon ポイント:"))
				{
					for (int m = index; m < Math.Min(index + 5, lines.Length); m++)
					{
						if ((valueMatch = Regex.Match(lines[m], "([,0-9]+)")) != Match.Empty)
						{
							double points = double.Parse(valueMatch.Groups[1].Value.Replace(",", ""));
							dgv["利用ポイント", lastRow].Value = points;
							num利用ポイント.Text = (Convert.ToDouble(num利用ポイント.Text) + points).ToString("N0");
							break;
						}
					}
				}
				if (line.Contains("Amazonギフト券・Amazonショッピングカードの金額:") || line.Contains("ギフトカードの金額：") || line.Contains("ギフトカードの金額:"))
				{
					for (int n = index; n < Math.Min(index + 5, lines.Length); n++)
					{
						if ((valueMatch = Regex.Match(lines[n], "([,0-9]+)")) != Match.Empty)
						{
							double giftAmount = double.Parse(valueMatch.Groups[1].Value.Replace(",", ""));
							dgv["ギフト券", lastRow].Value = giftAmount;
							numギフト券.Text = (Convert.ToDouble(numギフト券.Text) + giftAmount).ToString("N0");
							break;
						}
					}
				}
				// Labels containing プロモーション are typed as such, and other discounts take the
				// subscription flag's type.
				if (line.Contains("割引:") || line.Contains("割引：") || line.Contains("プロモーション：") || line.Contains("プロモーション:"))
				{
					for (int i2 = index; i2 < Math.Min(index + 5, lines.Length); i2++)
					{
						if ((valueMatch = Regex.Match(lines[i2], "([,0-9]+)")) != Match.Empty)
						{
							double discount = double.Parse(valueMatch.Groups[1].Value.Replace(",", ""));
							dgv["割引", lastRow].Value = discount;
							if (line.Contains("プロモーション"))
							{
								dgv["割引種類", lastRow].Value = "プロモーション";
							}
							else
							{
								dgv["割引種類", lastRow].Value = (isSubscription ? "定期便" : "クーポン");
							}
							num割引.Text = (Convert.ToDouble(num割引.Text) + discount).ToString("N0");
							break;
						}
					}
				}
				// An Audible coin line sets the row's price to the coin value and records the same
				// amount as a negative discount.
				if ((valueMatch = Regex.Match(line, "1 Audibleコイン: -￥\\s?([,0-9]+)")) != Match.Empty)
				{
					double coinPrice = double.Parse(valueMatch.Groups[1].Value.Replace(",", ""));
					dgv["単価", lastRow].Value = coinPrice;
					dgv["数量", lastRow].Value = 1;
					dgv["小計", lastRow].Value = coinPrice;
					dgv["割引種類", lastRow].Value = "Audibleコイン";
					dgv["割引", lastRow].Value = coinPrice * -1.0;
				}
				if (line.Contains("注文の合計:") || line.Contains("この注文の合計：") || line.Contains("この注文の合計:"))
				{
					for (int i3 = index; i3 < Math.Min(index + 5, lines.Length); i3++)
					{
						if ((valueMatch = Regex.Match(lines[i3], "([,0-9]+)")) != Match.Empty)
						{
							double billed = double.Parse(valueMatch.Groups[1].Value.Replace(",", ""));
							dgv["請求金額", lastRow].Value = billed;
							num請求金額.Text = (Convert.ToDouble(num請求金額.Text) + billed).ToString("N0");
							// When no item line was parsed, and the row is not an Audible coin
							// purchase, the billed total becomes the row's quantity-1 price.
							if ((dgv["割引種類", lastRow].Value == null || !(dgv["割引種類", lastRow].Value.ToString() == "Audibleコイン")) && !itemsFound)
							{
								dgv["数量", lastRow].Value = 1;
								dgv["単価", lastRow].Value = billed;
								dgv["小計", lastRow].Value = billed;
							}
							break;
						}
					}
				}
				// The line after "支払い方法" is read in one of three formats: "…下4桁 NNNN", "… | 最後の4桁:
				// NNNN", or a card name followed by a four-character mask and the digits.
				if (line == "支払い方法" && index + 1 < lines.Length)
				{
					string paymentLine = lines[index + 1];
					if ((valueMatch = Regex.Match(paymentLine, "([^<]*)下4桁\\s*(\\d{4})")) != Match.Empty)
					{
						// In the first format, the text before 下4桁 is passed through
						// `AmazonNormalizeCardName`, and the four digits become the card-number
						// column.
						dgv["支払方法", lastRow].Value = AmazonNormalizeCardName(valueMatch.Groups[1].Value.Trim());
						dgv["カード番号の一部", lastRow].Value = valueMatch.Groups[2].Value;
					}
					else if (paymentLine.Contains("最後の4桁:"))
					{
						string method = paymentLine;
						if (method.Contains("| 最後の4桁:"))
						{
							try
							{
								method = method.Substring(0, method.IndexOf("| 最後の4桁:")).Trim();
							}
							catch
							{
							}
							dgv["支払方法", lastRow].Value = method;
						}
						if ((valueMatch = Regex.Match(paymentLine, "最後の4桁:\\s*(\\d{4})")) != Match.Empty)
						{
							dgv["カード番号の一部", lastRow].Value = valueMatch.Groups[1].Value;
						}
					}
					else
					{
						// The four characters right after the mask are taken as the card digits.
						// If they are missing, the exception is swallowed and only the method is
						// written.
						int maskIndex = paymentLine.IndexOf("****");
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
								dgv["カード番号の一部", lastRow].Value = paymentLine.Substring(maskIndex + 4, 4);
							}
							catch
							{
							}
							string method = paymentLine.Substring(0, maskIndex).Trim();
							dgv["支払方法", lastRow].Value = method;
						}
						else
						{
							dgv["支払方法", lastRow].Value = paymentLine;
							dgv["カード番号の一部", lastRow].Value = "";
						}
					}
				}
				if (line.Contains("Amazon.com, Inc.") && (line.Contains("its affiliates") || line.Contains("関連会社")))
				{
					// Keys are zero-padded to eight digits: lastRow 4 gives "00000005".
					string key = (lastRow + 1).ToString("00000000");
					if (itemUrlTable[key] != null && !(itemUrlTable[key].ToString() == ""))
					{
						break;
					}
					if ((valueMatch = Regex.Match(html, "https://www.amazon.co.jp/dp/([^<]+)/([^<]+)\">")) == Match.Empty)
					{
						break;
					}
					// Group 0 ends with the `">` the pattern needed, so that is stripped to leave
					// the bare URL.
					itemUrl = valueMatch.Groups[0].Value.Replace("\">", "");
					if (itemUrlTable[key] == null)
					{
						itemUrlTable.Add(key, itemUrl);
					}
					else
					{
						itemUrlTable[key] = itemUrl;
					}
					break;
				}
			}
			currentRow = lastRow + 1;
			ShowCurrentRow(null, null);
		}

		/// <summary>
		/// Reads the Fresh order summary into shipping, gift amount, total and payment method.
		/// Fields not found stay -1 or null. It fills them on the order's last row without moving
		/// `currentRow`.
		/// </summary>
		private async Task ParseFreshOrderSummaryAsync()
		{
			txtHtml.Text = "";
			await CopyPageTextAsync();
			txtHtml.Paste();
			StringReader reader = new StringReader(txtHtml.Text);
			int row = -1;
			int shipping = -1;
			int giftAmount = -1;
			int total = -1;
			string paymentMethod = null;
			bool inSummary = false;
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				// Amount labels are only read once the "商品の小計" line has been seen, and reading
				// stops after the payment method line.
				if (line.Contains("商品の小計"))
				{
					inSummary = true;
				}
				if (paymentMethod == null & inSummary)
				{
					Match match;
					if ((match = Regex.Match(line, "商品の小計\\s\\((\\d+)\\):\\s*￥([0-9,]+)")) != Match.Empty)
					{
						int.Parse(match.Groups[1].Value);
						int.Parse(match.Groups[2].Value.Replace(",", ""));
					}
					if ((match = Regex.Match(line, "配送料:\\s*￥([0-9,]+)")) != Match.Empty)
					{
						shipping = int.Parse(match.Groups[1].Value.Replace(",", ""));
					}
					if ((match = Regex.Match(line, "合計:\\s*￥([0-9,]+)")) != Match.Empty)
					{
						int.Parse(match.Groups[1].Value.Replace(",", ""));
					}
					if ((match = Regex.Match(line, "割引:\\s*-￥([0-9,]+)")) != Match.Empty)
					{
						int.Parse(match.Groups[1].Value.Replace(",", ""));
					}
					if ((match = Regex.Match(line, "ギフト券額:\\s*-￥([0-9,]+)")) != Match.Empty)
					{
						giftAmount = int.Parse(match.Groups[1].Value.Replace(",", ""));
					}
					if ((match = Regex.Match(line, "総計:\\s*￥([0-9,]+)")) != Match.Empty)
					{
						total = int.Parse(match.Groups[1].Value.Replace(",", ""));
					}
					if (line == "支払い方法")
					{
						// The payment method is the line directly after the "支払い方法" label, which
						// is consumed here.
						paymentMethod = reader.ReadLine();
					}
				}
				if (row != -1 || paymentMethod != null)
				{
					break;
				}
			}
			string orderNo = dgv["注文番号", currentRow].Value.ToString();
			row = currentRow;
			// Every row of the order gets the placeholder name "ライフ・フレッシュ2". Rows that still carry
			// it after `ParseFreshOrderItemsAsync` runs are deleted there. The Count check comes
			// first so the index never goes past the last row.
			while (dgv.Rows.Count > row && dgv["注文番号", row].Value.ToString() == orderNo)
			{
				dgv["商品名", row].Value = "ライフ・フレッシュ2";
				row++;
			}
			// The loop stops one past the order, so stepping back lands on its last row, which
			// receives the order-level values.
			row--;
			if (giftAmount > 0)
			{
				dgv["ギフト券", row].Value = giftAmount;
			}
			dgv["配送料_手数料", row].Value = shipping;
			dgv["請求金額", row].Value = total;
			dgv["支払方法", row].Value = paymentMethod;
			// The receipt link is built from the order number alone.
			dgv["領収証URL", row].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNo;
		}

		/// <summary>
		/// Parses the Fresh item table. It writes one row per item, starting at `currentRow` and
		/// advancing after each, then deletes this order's leftover placeholder rows.
		/// </summary>
		private async Task ParseFreshOrderItemsAsync()
		{
			txtHtml.Text = "";
			await CopyPageTextAsync();
			await Task.Delay(300);
			txtHtml.Paste();
			await Task.Delay(300);
			StringReader reader = new StringReader(txtHtml.Text);
			string orderNo = dgv["注文番号", currentRow].Value.ToString();
			string line = reader.ReadLine();
			while (reader.Peek() >= 0)
			{
				line = reader.ReadLine();
				// Skips to the table header, then drops one more line before the first item.
				if (line.Contains("数量\t重量\t合計"))
				{
					break;
				}
			}
			line = reader.ReadLine();
			while (true)
			{
				line = reader.ReadLine();
				// A blank line or one of the footer texts ends the item list.
				if (line.Trim() == "" || line == "トップへ戻る" || line == "Amazonについて" || line == "採用情報" || line == "About Amazon")
				{
					break;
				}
				Match match;
				int quantity = -1;
				int amount = -1;
				int discount = 0;
				// The first pattern reads name, quantity and amount. The second takes the first
				// and last tab fields with quantity 1. A line matching neither leaves -1 in both.
				if ((match = Regex.Match(line, "^(.*?)\\t(\\d+)\\t\\t￥([0-9,]+)$")) != Match.Empty)
				{
					string name = match.Groups[1].Value.Trim();
					quantity = int.Parse(match.Groups[2].Value);
					amount = int.Parse(match.Groups[3].Value.Replace(",", ""));
					dgv["商品名", currentRow].Value = name;
				}
				else if ((match = Regex.Match(line, "^(.*?)\\t.*\\t￥([0-9,]+)$")) != Match.Empty)
				{
					string name = match.Groups[1].Value.Trim();
					quantity = 1;
					amount = int.Parse(match.Groups[2].Value.Replace(",", ""));
					dgv["商品名", currentRow].Value = name;
				}
				line = reader.ReadLine();
				// Out-of-stock units are subtracted: quantity 3 at ￥450 with "在庫切れ (1)-￥150" gives
				// 2 at ￥300.
				if ((match = Regex.Match(line, "在庫切れ\\s\\((\\d+)\\)-￥([0-9,]+)")) != Match.Empty)
				{
					int missingQuantity = int.Parse(match.Groups[1].Value);
					int missingAmount = int.Parse(match.Groups[2].Value.Replace(",", ""));
					quantity -= missingQuantity;
					amount -= missingAmount;
					line = reader.ReadLine();
				}
				// The applied discount is added back, so the subtotal is the price before the
				// discount.
				if ((match = Regex.Match(line, "￥([0-9,]+)の割引を適用済み")) != Match.Empty)
				{
					discount = int.Parse(match.Groups[1].Value.Replace(",", ""));
					amount += discount;
					line = reader.ReadLine();
				}
				// Skips the rest of this item's block, up to the separating blank line or a footer
				// line.
				while (true)
				{
					if (line.Trim() == "" || line == "トップへ戻る" || line == "Amazonについて" || line == "採用情報" || line == "About Amazon")
					{
						break;
					}
					line = reader.ReadLine();
				}
				// Integer division, and a quantity of 0 or less divides by 1: ￥350 for 2 gives
				// 175.
				dgv["単価", currentRow].Value = amount / ((quantity > 0) ? quantity : 1);
				dgv["数量", currentRow].Value = quantity;
				dgv["小計", currentRow].Value = amount;
				if (discount > 0)
				{
					dgv["割引", currentRow].Value = discount;
					dgv["割引種類", currentRow].Value = "クーポン";
				}
				currentRow = currentRow + 1;
			}
			// Walks upward so that removals do not shift rows not yet visited. Rows of other
			// orders are skipped, and the first row of this order without the placeholder ends the
			// cleanup.
			for (int i = dgv.Rows.Count - 1; i >= 0; i--)
			{
				if (!(orderNo == dgv["注文番号", i].Value.ToString()))
				{
					continue;
				}
				if (!dgv["商品名", i].Value.ToString().Contains("ライフ・フレッシュ"))
				{
					break;
				}
				dgv.Rows.RemoveAt(i);
			}
			ShowCurrentRow(null, null);
		}

		/// <summary>
		/// Reads one PonPare purchase from the HTML and writes a single row at `currentRow`. The
		/// "お問い合わせ番号" line ends the record; if it never appears, no row is written.
		/// </summary>
		private async void PonPareReadDetail(string html)
		{
			DateTime from = (DateTime)dtFrom.Value;
			DateTime to = (DateTime)dtTo.Value;
			AdjustDateRange(ref from, ref to);
			string itemUrl = "";
			double couponDiscount = 0.0;
			double amount = -1.0;
			string paymentMethod = "";
			StringReader reader = new StringReader(html);
			ParseState state = new ParseState();
			state.Reset();
			while (reader.Peek() >= 0)
			{
				Match match;
				string line = reader.ReadLine();
				// Each label scan reads ahead into `line`, so the label checks later in the same
				// pass test the last line read, not the original one.
				if (line.IndexOf("mypage-history-item-name") >= 0)
				{
					for (int i = 0; i < 4; i++)
					{
						if ((match = Regex.Match(line, "<a href=\"//([^<]*)\">([^<]*)</a>")) != Match.Empty)
						{
							// A new item link resets the amount, so an old amount is not carried
							// into the next item.
							amount = -1.0;
							itemUrl = "https://" + NormalizeUrl(DecodeEntities(match.Groups[1].Value));
							break;
						}
						line = reader.ReadLine();
					}
				}
				if (line.IndexOf("お支払い金額") >= 0)
				{
					for (int j = 0; j < 3; j++)
					{
						if ((match = Regex.Match(line, "([,0-9]+)円")) != Match.Empty)
						{
							amount = double.Parse(match.Groups[1].Value);
							break;
						}
						line = reader.ReadLine();
					}
				}
				if (line.IndexOf("クーポン割引額") >= 0)
				{
					for (int k = 0; k < 3; k++)
					{
						if ((match = Regex.Match(line, ">([,0-9]+)円<")) != Match.Empty)
						{
							couponDiscount = double.Parse(match.Groups[1].Value);
							break;
						}
						line = reader.ReadLine();
					}
				}
				if (line.IndexOf("支払方法") >= 0)
				{
					for (int l = 0; l < 4; l++)
					{
						line = reader.ReadLine();
						// Prefers the text between `>` and `</div>`, and falls back to everything
						// before `</div>`.
						if ((match = Regex.Match(line, ">([^<]*)</div>")) == Match.Empty && (match = Regex.Match(line, "([^<]*)</div>")) == Match.Empty)
						{
							continue;
						}
						paymentMethod = match.Groups[1].Value.Trim();
						break;
					}
				}
				if (line.IndexOf("お問い合わせ番号") < 0)
				{
					continue;
				}
				string key = dgv["No", currentRow].Value.ToString();
				// Lookup and add errors are swallowed, so an existing key leaves the table
				// unchanged.
				try
				{
					if (itemUrlTable[key] == null)
					{
						itemUrlTable.Add(key, itemUrl);
					}
				}
				catch
				{
				}
				try
				{
					if (orderUrlTable[dgv["注文番号", currentRow].Value.ToString()] == null)
					{
						orderUrlTable.Add(dgv["注文番号", currentRow].Value.ToString(), webB.Source.ToString());
					}
				}
				catch
				{
				}
				dgv["数量", currentRow].Value = 1;
				dgv["単価", currentRow].Value = amount;
				// The paid amount is the billed total, and adding the coupon back gives the
				// subtotal: paid 900 with a 100 coupon gives subtotal 1,000, billed 900 and
				// discount 100.
				dgv["小計", currentRow].Value = amount + couponDiscount;
				dgv["配送料_手数料", currentRow].Value = 0;
				dgv["消費税", currentRow].Value = 0;
				dgv["請求金額", currentRow].Value = amount;
				dgv["支払方法", currentRow].Value = paymentMethod;
				if (couponDiscount > 0.0)
				{
					dgv["割引種類", currentRow].Value = "クーポン";
					dgv["割引", currentRow].Value = couponDiscount;
				}
				num小計.Text = (Convert.ToDouble(num小計.Text) + amount + couponDiscount).ToString("N0");
				num請求金額.Text = (Convert.ToDouble(num請求金額.Text) + amount).ToString("N0");
				num割引.Text = (Convert.ToDouble(num割引.Text) + couponDiscount).ToString("N0");
				currentRow = currentRow + 1;
				// Only the first completed record is written per call.
				break;
			}
			ShowCurrentRow(null, null);
		}

		/// <summary>
		/// Turns HTML entities back into characters, so "&amp;amp;" becomes "&amp;".
		/// </summary>
		private string DecodeEntities(string text) => System.Net.WebUtility.HtmlDecode(text);

		/// <summary>
		/// A link as written in the page, without the white space its markup may break it with.
		/// </summary>
		private string NormalizeUrl(string url)
		{
			return Regex.Replace(url, "\\s", "");
		}
	}
}
