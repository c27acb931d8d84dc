/*
 * Two async routines read the text of an order page, which CopyPageTextAsync copies and which is
 * then pasted into txtHtml. They write what they parse into the dgv rows whose 注文番号 matches,
 * starting from the shared currentRow. The first handles an order detail page: it collects the
 * payment method, card digits, shipping fee, billed amount, points, gift card amount and discount,
 * names the item rows, inserts sub-rows for extra items and adds the amounts to the num total
 * boxes. The second handles a digital order page: it fills item names, quantities, prices, points,
 * discounts, coin charges, totals and payment, and stores a product link in itemUrlTable. Each
 * routine moves currentRow past the order it filled, so calls must follow the grid's row order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace KaimonoToExcel
{
	public partial class Form1 : Form
	{
		private partial struct AmazonOrderDetailsStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// The first call runs until the copy and returns if the copy is still pending. The
			/// builder then calls again with state 0, which picks up the stored awaiter. Any
			/// exception sets state -2 and faults the task.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int entryState = this.state;
				Form1 form = owner;
				try
				{
					TaskAwaiter awaiter;
					if (entryState != 0)
					{
						// The item id is read only when this option is shown and checked. It is
						// the text between "itemId=" and the following orderId parameter, whether
						// written "&amp;" or "&".
						if (form.fetchShippingEnabled && form.chk追跡.Visible && form.chk追跡.Checked)
						{
							// Adding 7 skips the seven characters of "itemId=", so the orderId
							// search starts after it. Example: "itemId=ABC&amp;orderId=9" gives
							// "ABC".
							int itemIdPosition = detailLink.IndexOf("itemId=");
							if (itemIdPosition == -1)
							{
								form.detailItemId = "";
							}
							else
							{
								int orderIdPosition = detailLink.IndexOf("&amp;orderId=", itemIdPosition + 7);
								if (orderIdPosition == -1)
								{
									orderIdPosition = detailLink.IndexOf("&orderId=", itemIdPosition + 7);
								}
								try
								{
									// If neither orderId form is found, orderIdPosition is -1 and
									// the length goes negative. Substring then throws, and the
									// catch leaves the id empty.
									form.detailItemId = detailLink.Substring(itemIdPosition + "itemId=".Length, orderIdPosition - itemIdPosition - "itemId=".Length);
								}
								catch
								{
									form.detailItemId = "";
								}
							}
						}
						// Clearing first means Paste leaves only the newly copied page in the box,
						// not that page added to the previous one.
						form.txtHtml.Text = "";
						// The text is pasted only after CopyPageTextAsync completes. State 0 means
						// execution resumes here after that wait.
						awaiter = form.CopyPageTextAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.state = 0;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						// On resume the stored awaiter is taken back and its field reset, and
						// state -1 marks the routine as running again.
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						this.state = -1;
					}
					// GetResult rethrows any failure of the copy, which then reaches the catch
					// below.
					awaiter.GetResult();
					form.txtHtml.Paste();
					string pageText = form.txtHtml.Text;
					StringReader reader = new StringReader(pageText);
					new ParseState().Reset();
					DateTime orderDate = DateTime.Now;
					List<double> billedAmounts = new List<double>();
					List<double> shippingFees = new List<double>();
					List<double> usedPoints = new List<double>();
					List<double> giftCardAmounts = new List<double>();
					List<double> discounts = new List<double>();
					// The value -1 marks that no billed amount line has been seen yet. Until it
					// changes, the line loop never reaches the item and writing step.
					double billedAmount = -1.0;
					double shippingFee = 0.0;
					string itemName = "";
					string paymentMethod = "";
					string cardLastDigits = "";
					double giftCardAmount = 0.0;
					double discount = 0.0;
					double partnerPoints = 0.0;
					double amazonPoints = 0.0;
					string orderNumber = "";
					int subRowCount = 0;
					// Only the keyword checks below use this trimmed text. The reader was built
					// from the full text, so the line loop still reads the whole page. If
					// role="main" is absent, pageText becomes empty and every check fails.
					pageText = ((pageText.IndexOf("role=\"main\"") >= 0) ? pageText.Substring(pageText.IndexOf("role=\"main\"")) : "");
					int orderIdStart = pageText.IndexOf("orderID");
					Match match;
					// The order number pattern is three digits or D characters, then two groups of
					// seven digits, as in "123-1234567-1234567".
					if ((match = Regex.Match((pageText.IndexOf("orderID") >= 0) ? pageText.Substring(pageText.IndexOf("orderID")) : "", "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
					{
						orderNumber = match.Groups[0].Value;
					}
					bool isSubscription = false;
					// A label counts only when it appears after orderIdStart. If "orderID" is
					// missing, orderIdStart is -1 and any label that is found counts.
					int position = pageText.IndexOf("定期おトク便を表示する");
					if (position > orderIdStart)
					{
						isSubscription = true;
					}
					position = pageText.IndexOf("Amazonギフト券・Amazonショッピングカードの金額");
					int cardPosition = pageText.IndexOf("Amazonショッピングカード");
					if (position > orderIdStart)
					{
						// The shopping card is named only when its label follows orderID and comes
						// before the combined amount label. Otherwise the gift card is named.
						if (cardPosition > orderIdStart && position > cardPosition)
						{
							paymentMethod += "Amazonショッピングカード";
						}
						else
						{
							paymentMethod += "Amazonギフト券";
						}
					}
					position = pageText.IndexOf("パートナーポイント：");
					if (position > orderIdStart)
					{
						if (paymentMethod != "")
						{
							paymentMethod += ",";
						}
						paymentMethod += "パートナーポイント";
					}
					position = pageText.IndexOf("Amazonポイント:");
					int secondPosition = pageText.IndexOf("Amazonポイント：");
					// Both the half-width and the full-width colon forms are accepted.
					if (position > orderIdStart || secondPosition > orderIdStart)
					{
						if (paymentMethod != "")
						{
							paymentMethod += ",";
						}
						paymentMethod += "Amazonポイント";
					}
					// firstRow keeps the row where this order began, and item naming later starts
					// from it.
					int firstRow = form.currentRow;
					while (reader.Peek() >= 0)
					{
						string line = reader.ReadLine();
						// Reading stops at the recommendations heading, so labels in the text
						// after it are never matched.
						if (line == "おすすめ商品")
						{
							break;
						}
						if (line.IndexOf("注文 #") >= 0 || line.IndexOf("注文番号") >= 0)
						{
							if ((match = Regex.Match(line, "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
							{
								orderNumber = match.Groups[0].Value;
								int i;
								// If the row at currentRow already holds another order, currentRow
								// drops by one.
								for (i = form.currentRow; i < form.dgv.Rows.Count; i++)
								{
									if (form.dgv["注文番号", i].Value.ToString() != orderNumber)
									{
										// currentRow is set to the last row whose 注文番号 still
										// matches, scanning from currentRow. Example: rows 4 to 6
										// hold the order and row 7 another, so currentRow becomes 6.
										form.currentRow = i - 1;
										break;
									}
								}
								if (i >= form.dgv.Rows.Count)
								{
									// If every row to the end matches, currentRow becomes the
									// last grid row.
									form.currentRow = form.dgv.Rows.Count - 1;
								}
							}
							if ((match = Regex.Match(line, "([0-9]+)年([0-9]+)月([0-9]+)日")) != Match.Empty)
							{
								// The groups give year, month and day in that order. An impossible
								// date makes the DateTime constructor throw, which faults the
								// task.
								int year = int.Parse(match.Groups[1].Value);
								int month = int.Parse(match.Groups[2].Value);
								int day = int.Parse(match.Groups[3].Value);
								orderDate = new DateTime(year, month, day);
							}
						}
						// Lines before the first order number are ignored.
						if (orderNumber == "")
						{
							continue;
						}
						if (line.IndexOf("支払い方法") >= 0)
						{
							// At most five lines after the payment heading are read. The scan
							// stops early at the receipt, balance or change line, and blank lines
							// are passed over.
							for (int attempt = 0; attempt < 5; attempt++)
							{
								line = reader.ReadLine();
								if (line.IndexOf("領収書/購入明細書") != -1 || line.IndexOf("Amazonギフト券残高を使用する") != -1 || line.IndexOf("変更") != -1)
								{
									break;
								}
								if (line.Trim() == "")
								{
									continue;
								}
								// Example: for "Card **** 1234" the mask starts at 5, so the
								// digits start at 10 and give "1234". The name is "Card", with the
								// space before the mask dropped.
								int maskPosition = line.IndexOf("****");
								if (maskPosition != -1)
								{
									try
									{
										cardLastDigits = line.Substring(maskPosition + 5, 4);
									}
									catch
									{
										cardLastDigits = "";
									}
									if (paymentMethod != "")
									{
										paymentMethod += ",";
									}
									try
									{
										paymentMethod = paymentMethod + "クレジットカード(" + line.Substring(0, maskPosition - 1) + ")";
									}
									catch
									{
									}
									// The line after a masked card line is read here and handled
									// in the same pass.
									line = reader.ReadLine();
								}
								// When nothing is recorded yet, the converted line becomes the
								// whole method. A "下4桁 n" form is split into the card name and its
								// digits.
								if (paymentMethod == "")
								{
									paymentMethod = form.AmazonToHalfWidthWords(line, 5);
									if ((match = Regex.Match(paymentMethod, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
									{
										paymentMethod = form.AmazonNormalizeCardName(match.Groups[1].Value.Trim());
										cardLastDigits = match.Groups[2].Value;
									}
									continue;
								}
								// Labels already added by the keyword checks are removed from the
								// line so they are not listed twice.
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
								// A separating comma is added only when something is left of the
								// line after those removals.
								if (paymentMethod != "" && line != "")
								{
									paymentMethod += ",";
								}
								string paymentText = form.AmazonToHalfWidthWords(line, 5);
								if ((match = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
								{
									paymentMethod += form.AmazonNormalizeCardName(match.Groups[1].Value.Trim());
									cardLastDigits = match.Groups[2].Value;
								}
								else
								{
									paymentMethod += paymentText;
								}
							}
						}
						// Up to five lines are read until one holds a "￥" amount. Spaces are
						// removed first, so "￥ 1,200" gives 1200 when the culture groups digits
						// with commas.
						if (line.IndexOf("配送料・手数料：") >= 0 || line.IndexOf("配送料・手数料:") >= 0)
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									shippingFee = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						// The billed amount is read the same way. Finding it is what lets the item
						// step below run.
						if (line.IndexOf("ご請求額：") >= 0 || line.IndexOf("ご請求額:") >= 0)
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									billedAmount = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						if ((paymentMethod.IndexOf("") >= 0 && line.IndexOf("パートナーポイント: ") >= 0) || line.IndexOf("パートナーポイント:") >= 0 || line.IndexOf("パートナーポイント：") >= 0)
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									partnerPoints = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						if ((paymentMethod.IndexOf("") >= 0 && line.IndexOf("Amazonポイント: ") >= 0) || line.IndexOf("Amazonポイント:") >= 0 || line.IndexOf("Amazonポイント：") >= 0)
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									amazonPoints = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						if (line.IndexOf("Amazonギフト券・Amazonショッピングカードの金額：") >= 0 || line.IndexOf("Amazonギフト券・Amazonショッピングカードの金額:") >= 0)
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									giftCardAmount = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						// A discount is read only when the current row has no 割引 yet, so a value
						// already in the grid is kept.
						if (form.dgv["割引", form.currentRow].Value == null && (line.IndexOf("割引：") >= 0 || line.IndexOf("割引:") >= 0))
						{
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									discount = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
						if (billedAmount == -1.0)
						{
							continue;
						}
						// The reader is rebuilt from the remaining text, while line still holds
						// the billed amount line, so the item search starts from there.
						reader = new StringReader(reader.ReadToEnd());
						int row = firstRow;
						bool fillingEmptyRows = false;
						while (true)
						{
							itemName = "";
							int lineCount;
							// Lines are walked while the row still belongs to this order, with at
							// most 10000 lines per row. Once a row with no name has been met, a
							// later named row ends the scan.
							for (lineCount = 0; lineCount < 10000; lineCount++)
							{
								if (row >= form.dgv.Rows.Count || form.dgv["注文番号", row].Value.ToString() != orderNumber)
								{
									break;
								}
								// ReadLine returns null at the end of the text, and this check
								// ends the walk there.
								line = HttpUtility.HtmlDecode(line);
								if (line == null)
								{
									break;
								}
								if (form.dgv["商品名", row].Value == null)
								{
									fillingEmptyRows = true;
								}
								else
								{
									if (fillingEmptyRows)
									{
										break;
									}
									fillingEmptyRows = false;
								}
								// The item name is the line just before the first "販売:" line
								// within the next ten lines, with spaces, tabs and ideographic
								// spaces removed. If no such line is found, itemName stays empty.
								if (line.Contains("ご請求額：") || line.Contains("再度購入") || line.Contains("コンディション"))
								{
									string previousLine = "";
									for (int lookAhead = 0; lookAhead < 10; lookAhead++)
									{
										previousLine = line;
										line = reader.ReadLine();
										if (line == null)
										{
											break;
										}
										if (line.Contains("販売:"))
										{
											itemName = previousLine.Replace(" ", "").Replace("\t", "").Replace("\u3000", "");
											break;
										}
									}
									// A name that already contains "Amazonギフト" is kept and not
									// overwritten.
									if (form.dgv["商品名", row].Value == null || !((string)form.dgv["商品名", row].Value).Contains("Amazonギフト"))
									{
										form.dgv["商品名", row].Value = itemName;
									}
									// While empty rows are being filled and the next row is also
									// empty, the same search runs for that next row.
									if (fillingEmptyRows && form.dgv.RowCount > row + 1 && form.dgv["商品名", row + 1].Value == null)
									{
										row++;
										continue;
									}
									break;
								}
								line = reader.ReadLine();
							}
							// The outer loop ends when the rows leave this order or no item name
							// was found.
							if (row >= form.dgv.Rows.Count || form.dgv["注文番号", row].Value.ToString() != orderNumber || !(itemName != ""))
							{
								break;
							}
							// Item rows past currentRow are inserted as sub-rows numbered from its No.
							// Example: No "12" with two extra items gives "12-1" and "12-2".
							if (row > form.currentRow)
							{
								subRowCount++;
								form.dgv.Rows.Insert(row, 1);
								string rowNo = form.dgv["No", form.currentRow].Value.ToString() + "-" + subRowCount.ToString();
								form.dgv["No", row].Value = rowNo;
								form.dgv["注文番号", row].Value = orderNumber;
								form.dgv["注文日", row].Value = orderDate;
								if (form.dgv["商品名", row].Value == null || !((string)form.dgv["商品名", row].Value).Contains("Amazonギフト"))
								{
									form.dgv["商品名", row].Value = itemName;
								}
								// currentRow moves to the last inserted sub-row, so the order-level values
								// below land on that row.
								form.currentRow = row;
							}
							row++;
						}
						// Order-level values all go to currentRow, which is the order's last row
						// or its last inserted sub-row.
						form.dgv["配送料_手数料", form.currentRow].Value = shippingFee;
						shippingFees.Add(shippingFee);
						if (amazonPoints > 0.0 || partnerPoints > 0.0)
						{
							// Both kinds of points are summed into one 利用ポイント value.
							double points = amazonPoints + partnerPoints;
							form.dgv["利用ポイント", form.currentRow].Value = points;
							usedPoints.Add(points);
						}
						if (giftCardAmount > 0.0)
						{
							form.dgv["ギフト券", form.currentRow].Value = giftCardAmount;
							giftCardAmounts.Add(giftCardAmount);
						}
						if (discount > 0.0)
						{
							form.dgv["割引", form.currentRow].Value = discount;
							// A subscription order is labelled 定期便. Otherwise 割引種類 becomes クーポン
							// unless the row is already marked セール.
							if (isSubscription)
							{
								form.dgv["割引種類", form.currentRow].Value = "定期便";
							}
							else if (Convert.ToString(form.dgv["割引種類", form.currentRow].Value) != "セール")
							{
								form.dgv["割引種類", form.currentRow].Value = "クーポン";
							}
							discounts.Add(discount);
						}
						form.dgv["請求金額", form.currentRow].Value = billedAmount;
						billedAmounts.Add(billedAmount);
						form.dgv["カード番号の一部", form.currentRow].Value = cardLastDigits;
						// A trailing comma left by the payment steps is removed.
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
						form.dgv["支払方法", form.currentRow].Value = paymentMethod;
						form.dgv["領収証URL", form.currentRow].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;
						// Each total box is parsed, increased and shown again in N0 format.
						// Example: "1,000" plus 500 shows "1,500". Each list holds at most one
						// value here, so the first and the last entry are the same.
						form.num請求金額.Text = (Convert.ToDouble(form.num請求金額.Text) + billedAmounts[0]).ToString("N0");
						if (shippingFees.Count > 0)
						{
							form.num配送料_手数料.Text = (Convert.ToDouble(form.num配送料_手数料.Text) + shippingFees[shippingFees.Count - 1]).ToString("N0");
						}
						if (usedPoints.Count > 0)
						{
							form.num利用ポイント.Text = (Convert.ToDouble(form.num利用ポイント.Text) + usedPoints[usedPoints.Count - 1]).ToString("N0");
						}
						if (giftCardAmounts.Count > 0)
						{
							form.numギフト券.Text = (Convert.ToDouble(form.numギフト券.Text) + giftCardAmounts[giftCardAmounts.Count - 1]).ToString("N0");
						}
						if (discounts.Count > 0)
						{
							form.num割引.Text = (Convert.ToDouble(form.num割引.Text) + discounts[discounts.Count - 1]).ToString("N0");
						}
						// currentRow moves past this order, and the outer loop ends after the first
						// complete order.
						form.currentRow++;
						break;
					}
					form.AmazonKeepItemUrl(detailLink);
					form.ShowCurrentRow(null, null);
				}
				catch (Exception exception)
				{
					this.state = -2;
					builder.SetException(exception);
					return;
				}
				this.state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Runs the digital-order import into owner's grid. html holds the raw page markup, which
		/// is searched for a product link.
		/// </summary>
		private struct AmazonDigitalOrderStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public Form1 owner;

			public string html;

			private TaskAwaiter pendingAwaiter;

			/// <summary>
			/// Follows the same resume pattern as the detail routine. State 0 continues after the
			/// copy, and state -2 marks the routine as finished.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int entryState = this.state;
				Form1 form = owner;
				try
				{
					TaskAwaiter awaiter;
					if (entryState != 0)
					{
						form.txtHtml.Text = "";
						awaiter = form.CopyPageTextAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.state = 0;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						this.state = -1;
					}
					awaiter.GetResult();
					form.txtHtml.Paste();
					// DoEvents lets waiting UI messages run after the paste and before the text is
					// read.
					Application.DoEvents();
					StringReader reader = new StringReader(form.txtHtml.Text);
					new ParseState().Reset();
					string orderNumber = "";
					string productUrl = "";
					bool itemsFilled = false;
					while (reader.Peek() >= 0)
					{
						string line = reader.ReadLine();
						Match match;
						// Any line holding an order number resets orderNumber and moves currentRow
						// to the last row of that order.
						if ((match = Regex.Match(line, "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
						{
							orderNumber = match.Groups[0].Value;
							int i;
							for (i = form.currentRow; i < form.dgv.Rows.Count; i++)
							{
								if (form.dgv["注文番号", i].Value.ToString() != orderNumber)
								{
									form.currentRow = i - 1;
									break;
								}
							}
							if (i >= form.dgv.Rows.Count)
							{
								form.currentRow = form.dgv.Rows.Count - 1;
							}
						}
						if (!(orderNumber == ""))
						{
							// The "価格" heading starts item filling, but only when the current row
							// has no name yet.
							if (line == "価格" && form.dgv["商品名", form.currentRow].Value == null)
							{
								string currentOrder = form.dgv["注文番号", form.currentRow].Value.ToString();
								int firstRow;
								// This walks back to the row before the order's first row, or to
								// -1, and the increment that follows gives the first row.
								for (firstRow = form.currentRow; firstRow >= 0 && !(currentOrder != form.dgv["注文番号", firstRow].Value.ToString()); firstRow--)
								{
								}
								firstRow++;
								int row = firstRow;
								while (true)
								{
									if (row >= form.dgv.Rows.Count || currentOrder != form.dgv["注文番号", row].Value.ToString())
									{
										break;
									}
									int quantity = 1;
									// Each item is a name line followed by lines up to one ending
									// in a "￥" amount. A "数量: n" line on the way sets the
									// quantity. A blank name ends the items after it has been
									// written.
									string productName = reader.ReadLine();
									form.dgv["商品名", row].Value = productName;
									if (productName.Trim() == "")
									{
										break;
									}
									do
									{
										line = reader.ReadLine();
										if ((match = Regex.Match(line, "数量: ([0-9,]+)$")) != Match.Empty)
										{
											quantity = int.Parse(match.Groups[1].Value.Replace(",", ""));
										}
									}
									while ((match = Regex.Match(line, "￥([0-9,]+)$")) == Match.Empty);
									int subtotal = int.Parse(match.Groups[1].Value.Replace(",", ""));
									form.dgv["数量", row].Value = quantity;
									// The unit price uses integer division. Example: a subtotal of
									// 1000 with quantity 3 gives 333.
									form.dgv["単価", row].Value = subtotal / quantity;
									form.dgv["小計", row].Value = subtotal;
									itemsFilled = true;
									row++;
								}
							}
							// Lines saying the order was shipped on a date are skipped.
							if (Regex.Match(line, "([0-9]+)年([0-9]+)月([0-9]+)日に発送済み") != Match.Empty)
							{
								continue;
							}
							if (line.IndexOf("Amazon ポイント:") >= 0)
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									// The first run of digits and commas on the line, or on one of
									// the next lines, is taken. It is written to the row and added
									// to the total box.
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double points = Convert.ToDouble(match.Groups[1].Value);
										form.dgv["利用ポイント", form.currentRow].Value = points;
										form.num利用ポイント.Text = (Convert.ToDouble(form.num利用ポイント.Text) + points).ToString("N0");
										break;
									}
									line = reader.ReadLine();
								}
							}
							if (line.IndexOf("Amazonギフト券・Amazonショッピングカードの金額:") >= 0)
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double giftCardAmount = Convert.ToDouble(match.Groups[1].Value);
										form.dgv["ギフト券", form.currentRow].Value = giftCardAmount;
										form.numギフト券.Text = (Convert.ToDouble(form.numギフト券.Text) + giftCardAmount).ToString("N0");
										break;
									}
									line = reader.ReadLine();
								}
							}
							if (line.IndexOf("割引:") >= 0)
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double discount = Convert.ToDouble(match.Groups[1].Value);
										form.dgv["割引", form.currentRow].Value = discount;
										// Any discount on this page is labelled クーポン.
										form.dgv["割引種類", form.currentRow].Value = "クーポン";
										form.num割引.Text = (Convert.ToDouble(form.num割引.Text) + discount).ToString("N0");
										break;
									}
									line = reader.ReadLine();
								}
							}
							// Two patterns cover the coin line with and without a space after ￥.
							// Example: "-￥ 1,500" sets the unit price and subtotal to 1500 and the
							// discount to -1500.
							if ((match = Regex.Match(line, "1 Audibleコイン: -￥ ([,0-9]+)")) != Match.Empty)
							{
								double coinPrice = Convert.ToDouble(match.Groups[1].Value);
								form.dgv["単価", form.currentRow].Value = coinPrice;
								form.dgv["数量", form.currentRow].Value = 1;
								form.dgv["小計", form.currentRow].Value = coinPrice;
								form.dgv["割引種類", form.currentRow].Value = "Audibleコイン";
								form.dgv["割引", form.currentRow].Value = coinPrice * -1.0;
							}
							if ((match = Regex.Match(line, "1 Audibleコイン: -￥([,0-9]+)")) != Match.Empty)
							{
								double coinPrice = Convert.ToDouble(match.Groups[1].Value);
								form.dgv["単価", form.currentRow].Value = coinPrice;
								form.dgv["数量", form.currentRow].Value = 1;
								form.dgv["小計", form.currentRow].Value = coinPrice;
								form.dgv["割引種類", form.currentRow].Value = "Audibleコイン";
								form.dgv["割引", form.currentRow].Value = coinPrice * -1.0;
							}
							// The order total becomes 請求金額. If no item rows were filled, the row
							// also gets quantity 1 and the total as its unit price and subtotal.
							if (line.Contains("注文の合計:"))
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double total = Convert.ToDouble(match.Groups[1].Value);
										form.dgv["請求金額", form.currentRow].Value = total;
										form.num請求金額.Text = (Convert.ToDouble(form.num請求金額.Text) + total).ToString("N0");
										if (!itemsFilled)
										{
											form.dgv["数量", form.currentRow].Value = 1;
											form.dgv["単価", form.currentRow].Value = total;
											form.dgv["小計", form.currentRow].Value = total;
										}
										break;
									}
									line = reader.ReadLine();
								}
								form.dgv["領収証URL", form.currentRow].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;
							}
							// The payment text is the line after the heading. It is read as "name
							// 下4桁 n", as "label | 最後の4桁: n", or as plain text with no card digits.
							if (line == "支払い方法")
							{
								string paymentText = "";
								line = reader.ReadLine();
								paymentText = line;
								if ((match = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
								{
									form.dgv["支払方法", form.currentRow].Value = form.AmazonNormalizeCardName(match.Groups[1].Value.Trim());
									form.dgv["カード番号の一部", form.currentRow].Value = match.Groups[2].Value;
								}
								else if (paymentText.IndexOf("最後の4桁:") >= 0)
								{
									string paymentLabel = paymentText;
									// Example: "Card | 最後の4桁: 1234" gives "Card" as the method and
									// "1234" as the digits.
									if (paymentLabel.IndexOf("| 最後の4桁:") >= 0)
									{
										try
										{
											paymentLabel = paymentLabel.Substring(0, paymentLabel.IndexOf("| 最後の4桁:"));
										}
										catch
										{
										}
										paymentLabel = paymentLabel.Trim();
										form.dgv["支払方法", form.currentRow].Value = paymentLabel;
									}
									if ((match = Regex.Match(paymentText, "最後の4桁: ([0-9]+)")) != Match.Empty)
									{
										form.dgv["カード番号の一部", form.currentRow].Value = match.Groups[1].Value;
									}
								}
								else
								{
									form.dgv["支払方法", form.currentRow].Value = paymentText;
									form.dgv["カード番号の一部", form.currentRow].Value = "";
								}
							}
							// Only the footer line checked here ends the order. Every other line
							// continues the loop.
							if (!line.Contains("Amazon.com, Inc.") || (!line.Contains("its affiliates") && !line.Contains("関連会社")))
							{
								continue;
							}
							// The key is currentRow + 1 padded to eight digits. Example:
							// currentRow 4 gives "00000005".
							string rowKey = (form.currentRow + 1).ToString("00000000");
							// The product link is stored only when the entry for this key is
							// missing or empty. An Add is used when the entry is null and an
							// overwrite otherwise.
							if (form.itemUrlTable[rowKey] == null || form.itemUrlTable[rowKey].ToString() == "")
							{
								// The first product link found in html is stored, with its trailing
								// quote and bracket removed. An existing non-empty value is kept.
								if ((match = Regex.Match(html, "https://www.amazon.co.jp/dp/([^<]+)/([^<]+)\">")) != Match.Empty)
								{
									productUrl = match.Groups[0].Value;
									productUrl = productUrl.Replace("\">", "");
									if (form.itemUrlTable[rowKey] == null)
									{
										form.itemUrlTable.Add(rowKey, productUrl);
									}
									else
									{
										form.itemUrlTable[rowKey] = productUrl;
									}
								}
							}
							// currentRow moves past this order and reading stops.
							form.currentRow++;
							break;
						}
					}
					form.ShowCurrentRow(null, null);
				}
				catch (Exception exception)
				{
					this.state = -2;
					builder.SetException(exception);
					return;
				}
				this.state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}
	}
}
