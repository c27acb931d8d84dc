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
		private partial struct cx : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				int state = this.A;
				Form1 form = xd;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						// The item id is read only when this option is shown and checked. It is
						// the text between "itemId=" and the following orderId parameter, whether
						// written "&amp;" or "&".
						if (form.fw && form.ni.Visible && form.ni.Checked)
						{
							int itemIdPosition = xe.IndexOf("itemId=");
							if (itemIdPosition == -1)
							{
								form.jy = "";
							}
							else
							{
								int orderIdPosition = xe.IndexOf("&amp;orderId=", itemIdPosition + 7);
								if (orderIdPosition == -1)
								{
									orderIdPosition = xe.IndexOf("&orderId=", itemIdPosition + 7);
								}
								try
								{
									// If no orderId parameter follows, the length is negative,
									// Substring throws and the id becomes empty.
									form.jy = xe.Substring(itemIdPosition + "itemId=".Length, orderIdPosition - itemIdPosition - "itemId=".Length);
								}
								catch
								{
									form.jy = "";
								}
							}
						}
						form.mq.Text = "";
						// The text is pasted only after w's task completes. State 0 means
						// execution resumes here after that wait.
						awaiter = form.w().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.A = 0;
							xf = awaiter;
							xc.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = xf;
						xf = default(TaskAwaiter);
						this.A = -1;
					}
					awaiter.GetResult();
					form.mq.Paste();
					string pageText = form.mq.Text;
					StringReader reader = new StringReader(pageText);
					new bd().A();
					DateTime orderDate = DateTime.Now;
					List<double> billedAmounts = new List<double>();
					List<double> shippingFees = new List<double>();
					List<double> usedPoints = new List<double>();
					List<double> giftCardAmounts = new List<double>();
					List<double> discounts = new List<double>();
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
					// Everything before the role="main" marker is dropped, so the IndexOf
					// positions below are measured inside the main content. With no marker, the
					// text becomes empty and no order number is found.
					pageText = ((pageText.IndexOf("role=\"main\"") >= 0) ? pageText.Substring(pageText.IndexOf("role=\"main\"")) : "");
					// Marker positions below count only if they come after this index, so payment
					// labels that appear earlier on the page are ignored. With no "orderID", this
					// is -1 and any marker found counts.
					int orderIdStart = pageText.IndexOf("orderID");
					Match match;
					if ((match = Regex.Match((pageText.IndexOf("orderID") >= 0) ? pageText.Substring(pageText.IndexOf("orderID")) : "", "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
					{
						orderNumber = match.Groups[0].Value;
					}
					bool isSubscription = false;
					int position = pageText.IndexOf("定期おトク便を表示する");
					if (position > orderIdStart)
					{
						isSubscription = true;
					}
					position = pageText.IndexOf("Amazonギフト券・Amazonショッピングカードの金額");
					int cardPosition = pageText.IndexOf("Amazonショッピングカード");
					if (position > orderIdStart)
					{
						// The card label is used only when the card text comes before the combined
						// heading and after the order id.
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
						// Payment labels are joined with commas in the order gift card, partner
						// points, Amazon points, then the card or text read later.
						if (paymentMethod != "")
						{
							paymentMethod += ",";
						}
						paymentMethod += "パートナーポイント";
					}
					position = pageText.IndexOf("Amazonポイント:");
					int secondPosition = pageText.IndexOf("Amazonポイント：");
					if (position > orderIdStart || secondPosition > orderIdStart)
					{
						if (paymentMethod != "")
						{
							paymentMethod += ",";
						}
						paymentMethod += "Amazonポイント";
					}
					int firstRow = form.hb;
					while (reader.Peek() >= 0)
					{
						string line = reader.ReadLine();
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
								for (i = form.hb; i < form.lh.Rows.Count; i++)
								{
									if (form.lh["注文番号", i].Value.ToString() != orderNumber)
									{
										// hb is set to the last row whose 注文番号 still matches,
										// scanning from hb. Example: rows 4 to 6 hold the order
										// and row 7 holds another, so hb becomes 6.
										form.hb = i - 1;
										break;
									}
								}
								if (i >= form.lh.Rows.Count)
								{
									// If every row to the end matches, hb becomes the last grid
									// row.
									form.hb = form.lh.Rows.Count - 1;
								}
							}
							if ((match = Regex.Match(line, "([0-9]+)年([0-9]+)月([0-9]+)日")) != Match.Empty)
							{
								int year = int.Parse(match.Groups[1].Value);
								int month = int.Parse(match.Groups[2].Value);
								int day = int.Parse(match.Groups[3].Value);
								orderDate = new DateTime(year, month, day);
							}
						}
						if (orderNumber == "")
						{
							continue;
						}
						if (line.IndexOf("支払い方法") >= 0)
						{
							// Up to five lines after the 支払い方法 heading are read. Reading stops at
							// the receipt link, the balance option or a 変更 link.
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
								int maskPosition = line.IndexOf("****");
								if (maskPosition != -1)
								{
									try
									{
										// The four characters after "****" and one separator
										// character are taken as the card digits. If the line is
										// too short, the digits stay empty.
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
										// The card label is the text before the mask, minus the
										// one character just before it.
										paymentMethod = paymentMethod + "クレジットカード(" + line.Substring(0, maskPosition - 1) + ")";
									}
									catch
									{
									}
									line = reader.ReadLine();
								}
								if (paymentMethod == "")
								{
									// When no earlier label exists, this line becomes the method.
									// A "下4桁 n" pattern is split into a label and digits.
									paymentMethod = form.b(line, 5);
									if ((match = Regex.Match(paymentMethod, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
									{
										paymentMethod = form.aI(match.Groups[1].Value.Trim());
										cardLastDigits = match.Groups[2].Value;
									}
									continue;
								}
								// Labels already recorded are removed from the line, so they are
								// not added twice.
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
								if (paymentMethod != "" && line != "")
								{
									paymentMethod += ",";
								}
								string paymentText = form.b(line, 5);
								if ((match = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
								{
									paymentMethod += form.aI(match.Groups[1].Value.Trim());
									cardLastDigits = match.Groups[2].Value;
								}
								else
								{
									paymentMethod += paymentText;
								}
							}
						}
						if (line.IndexOf("配送料・手数料：") >= 0 || line.IndexOf("配送料・手数料:") >= 0)
						{
							// Each amount is looked for on this line and up to four following
							// lines. Spaces are removed first, so "￥ 1,234" still matches.
							for (int attempt = 0; attempt < 5; attempt++)
							{
								if ((match = Regex.Match(line.Replace(" ", ""), "￥([,0-9]+)")) != Match.Empty)
								{
									// Comma-grouped yen are read as a double. Example: "1,234"
									// gives 1234.
									shippingFee = Convert.ToDouble(match.Groups[1].Value);
									break;
								}
								line = reader.ReadLine();
							}
						}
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
						// A discount is read only while this row has none, so a value already set
						// on the row is not replaced.
						if (form.lh["割引", form.hb].Value == null && (line.IndexOf("割引：") >= 0 || line.IndexOf("割引:") >= 0))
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
						// Lines keep being collected until a billed amount is found. -1 marks "not
						// yet seen", so a real amount of 0 still counts.
						if (billedAmount == -1.0)
						{
							continue;
						}
						// The rest of the page is re-wrapped from the current position, so the
						// item scan below starts just after the billed-amount line.
						reader = new StringReader(reader.ReadToEnd());
						int row = firstRow;
						bool fillingEmptyRows = false;
						while (true)
						{
							itemName = "";
							int lineCount;
							for (lineCount = 0; lineCount < 10000; lineCount++)
							{
								// The item scan stays within rows of this order number and gives
								// up after 10000 lines.
								if (row >= form.lh.Rows.Count || form.lh["注文番号", row].Value.ToString() != orderNumber)
								{
									break;
								}
								line = HttpUtility.HtmlDecode(line);
								if (line == null)
								{
									break;
								}
								// Rows with an empty 商品名 are filled one after another. Once a
								// filled row follows an empty one, the scan stops so it does not
								// overwrite it.
								if (form.lh["商品名", row].Value == null)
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
											// The item name is the line just before the first
											// "販売:" line, with half-width, tab and full-width
											// spaces removed.
											itemName = previousLine.Replace(" ", "").Replace("\t", "").Replace("\u3000", "");
											break;
										}
									}
									// A name already holding "Amazonギフト" is kept, not replaced by
									// the page text.
									if (form.lh["商品名", row].Value == null || !((string)form.lh["商品名", row].Value).Contains("Amazonギフト"))
									{
										form.lh["商品名", row].Value = itemName;
									}
									if (fillingEmptyRows && form.lh.RowCount > row + 1 && form.lh["商品名", row + 1].Value == null)
									{
										row++;
										continue;
									}
									break;
								}
								line = reader.ReadLine();
							}
							if (row >= form.lh.Rows.Count || form.lh["注文番号", row].Value.ToString() != orderNumber || !(itemName != ""))
							{
								break;
							}
							// Item rows past hb are inserted as sub-rows numbered from hb's No.
							// Example: No "12" with two extra items gives "12-1" and "12-2".
							if (row > form.hb)
							{
								subRowCount++;
								form.lh.Rows.Insert(row, 1);
								string rowNo = form.lh["No", form.hb].Value.ToString() + "-" + subRowCount.ToString();
								form.lh["No", row].Value = rowNo;
								form.lh["注文番号", row].Value = orderNumber;
								form.lh["注文日", row].Value = orderDate;
								if (form.lh["商品名", row].Value == null || !((string)form.lh["商品名", row].Value).Contains("Amazonギフト"))
								{
									form.lh["商品名", row].Value = itemName;
								}
								// hb moves to the last inserted sub-row, so the order-level values
								// below land on that row.
								form.hb = row;
							}
							row++;
						}
						form.lh["配送料_手数料", form.hb].Value = shippingFee;
						shippingFees.Add(shippingFee);
						if (amazonPoints > 0.0 || partnerPoints > 0.0)
						{
							double points = amazonPoints + partnerPoints;
							form.lh["利用ポイント", form.hb].Value = points;
							usedPoints.Add(points);
						}
						if (giftCardAmount > 0.0)
						{
							form.lh["ギフト券", form.hb].Value = giftCardAmount;
							giftCardAmounts.Add(giftCardAmount);
						}
						if (discount > 0.0)
						{
							form.lh["割引", form.hb].Value = discount;
							// Subscription orders are labeled 定期便. Otherwise an existing セール label
							// is kept, and any other label becomes クーポン.
							if (isSubscription)
							{
								form.lh["割引種類", form.hb].Value = "定期便";
							}
							else if (Convert.ToString(form.lh["割引種類", form.hb].Value) != "セール")
							{
								form.lh["割引種類", form.hb].Value = "クーポン";
							}
							discounts.Add(discount);
						}
						form.lh["請求金額", form.hb].Value = billedAmount;
						billedAmounts.Add(billedAmount);
						form.lh["カード番号の一部", form.hb].Value = cardLastDigits;
						// One trailing comma left by the joining above is trimmed.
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
						form.lh["支払方法", form.hb].Value = paymentMethod;
						form.lh["領収証URL", form.hb].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;
						// Only the first billed amount is ever added. The list gets one entry per
						// run, so each run adds this order's amount once.
						form.lz.Text = (Convert.ToDouble(form.lz.Text) + billedAmounts[0]).ToString("N0");
						if (shippingFees.Count > 0)
						{
							form.ma.Text = (Convert.ToDouble(form.ma.Text) + shippingFees[shippingFees.Count - 1]).ToString("N0");
						}
						if (usedPoints.Count > 0)
						{
							form.ly.Text = (Convert.ToDouble(form.ly.Text) + usedPoints[usedPoints.Count - 1]).ToString("N0");
						}
						if (giftCardAmounts.Count > 0)
						{
							form.mk.Text = (Convert.ToDouble(form.mk.Text) + giftCardAmounts[giftCardAmounts.Count - 1]).ToString("N0");
						}
						if (discounts.Count > 0)
						{
							form.mb.Text = (Convert.ToDouble(form.mb.Text) + discounts[discounts.Count - 1]).ToString("N0");
						}
						// hb moves past this order, and the outer loop ends after the first
						// complete order.
						form.hb++;
						break;
					}
					form.aE(xe);
					form.A(null, (DataGridViewCellEventArgs)null);
				}
				catch (Exception exception)
				{
					this.A = -2;
					xc.SetException(exception);
					return;
				}
				this.A = -2;
				xc.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine by)
			{
				xc.SetStateMachine(by);
			}
		}

		private struct cy : IAsyncStateMachine
		{
			public int A;

			public AsyncTaskMethodBuilder xg;

			public Form1 xh;

			public string xi;

			private TaskAwaiter xj;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.A;
				Form1 form = xh;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						form.mq.Text = "";
						awaiter = form.w().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.A = 0;
							xj = awaiter;
							xg.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = xj;
						xj = default(TaskAwaiter);
						this.A = -1;
					}
					awaiter.GetResult();
					form.mq.Paste();
					Application.DoEvents();
					StringReader reader = new StringReader(form.mq.Text);
					new bd().A();
					string orderNumber = "";
					string productUrl = "";
					bool itemsFilled = false;
					while (reader.Peek() >= 0)
					{
						string line = reader.ReadLine();
						Match match;
						if ((match = Regex.Match(line, "([D0-9]{3}-[0-9]{7}-[0-9]{7})")) != Match.Empty)
						{
							orderNumber = match.Groups[0].Value;
							int i;
							for (i = form.hb; i < form.lh.Rows.Count; i++)
							{
								if (form.lh["注文番号", i].Value.ToString() != orderNumber)
								{
									form.hb = i - 1;
									break;
								}
							}
							if (i >= form.lh.Rows.Count)
							{
								form.hb = form.lh.Rows.Count - 1;
							}
						}
						if (!(orderNumber == ""))
						{
							if (line == "価格" && form.lh["商品名", form.hb].Value == null)
							{
								string currentOrder = form.lh["注文番号", form.hb].Value.ToString();
								int firstRow;
								// The loop walks up to the first row of the current order.
								// firstRow ends one above it and is then incremented.
								for (firstRow = form.hb; firstRow >= 0 && !(currentOrder != form.lh["注文番号", firstRow].Value.ToString()); firstRow--)
								{
								}
								firstRow++;
								int row = firstRow;
								// One grid row is filled per product. Each takes a name line, an
								// optional "数量: n" line and a closing "￥n" line. An empty name
								// stops the filling.
								while (true)
								{
									if (row >= form.lh.Rows.Count || currentOrder != form.lh["注文番号", row].Value.ToString())
									{
										break;
									}
									int quantity = 1;
									string productName = reader.ReadLine();
									form.lh["商品名", row].Value = productName;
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
									form.lh["数量", row].Value = quantity;
									// The unit price uses integer division. Example: ￥1,000 for a
									// quantity of 3 gives 333.
									form.lh["単価", row].Value = subtotal / quantity;
									form.lh["小計", row].Value = subtotal;
									itemsFilled = true;
									row++;
								}
							}
							if (Regex.Match(line, "([0-9]+)年([0-9]+)月([0-9]+)日に発送済み") != Match.Empty)
							{
								continue;
							}
							if (line.IndexOf("Amazon ポイント:") >= 0)
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double points = Convert.ToDouble(match.Groups[1].Value);
										form.lh["利用ポイント", form.hb].Value = points;
										form.ly.Text = (Convert.ToDouble(form.ly.Text) + points).ToString("N0");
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
										form.lh["ギフト券", form.hb].Value = giftCardAmount;
										form.mk.Text = (Convert.ToDouble(form.mk.Text) + giftCardAmount).ToString("N0");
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
										form.lh["割引", form.hb].Value = discount;
										form.lh["割引種類", form.hb].Value = "クーポン";
										form.mb.Text = (Convert.ToDouble(form.mb.Text) + discount).ToString("N0");
										break;
									}
									line = reader.ReadLine();
								}
							}
							// This and the next check differ only by the space after ￥. A coin
							// line is recorded as a negative discount equal to its price.
							if ((match = Regex.Match(line, "1 Audibleコイン: -￥ ([,0-9]+)")) != Match.Empty)
							{
								double coinPrice = Convert.ToDouble(match.Groups[1].Value);
								form.lh["単価", form.hb].Value = coinPrice;
								form.lh["数量", form.hb].Value = 1;
								form.lh["小計", form.hb].Value = coinPrice;
								form.lh["割引種類", form.hb].Value = "Audibleコイン";
								form.lh["割引", form.hb].Value = coinPrice * -1.0;
							}
							if ((match = Regex.Match(line, "1 Audibleコイン: -￥([,0-9]+)")) != Match.Empty)
							{
								double coinPrice = Convert.ToDouble(match.Groups[1].Value);
								form.lh["単価", form.hb].Value = coinPrice;
								form.lh["数量", form.hb].Value = 1;
								form.lh["小計", form.hb].Value = coinPrice;
								form.lh["割引種類", form.hb].Value = "Audibleコイン";
								form.lh["割引", form.hb].Value = coinPrice * -1.0;
							}
							if (line.Contains("注文の合計:"))
							{
								for (int attempt = 0; attempt < 5; attempt++)
								{
									if ((match = Regex.Match(line, "([,0-9]+)")) != Match.Empty)
									{
										double total = Convert.ToDouble(match.Groups[1].Value);
										form.lh["請求金額", form.hb].Value = total;
										form.lz.Text = (Convert.ToDouble(form.lz.Text) + total).ToString("N0");
										// With no item lines parsed, the order total is used as
										// the price for a quantity of 1.
										if (!itemsFilled)
										{
											form.lh["数量", form.hb].Value = 1;
											form.lh["単価", form.hb].Value = total;
											form.lh["小計", form.hb].Value = total;
										}
										break;
									}
									line = reader.ReadLine();
								}
								form.lh["領収証URL", form.hb].Value = "https://www.amazon.co.jp/gp/css/summary/print.html/ref=oh_aui_ajax_invoice?ie=UTF8&orderID=" + orderNumber;
							}
							if (line == "支払い方法")
							{
								string paymentText = "";
								line = reader.ReadLine();
								paymentText = line;
								if ((match = Regex.Match(paymentText, "([^<]*)下4桁 ([0-9]+)")) != Match.Empty)
								{
									form.lh["支払方法", form.hb].Value = form.aI(match.Groups[1].Value.Trim());
									form.lh["カード番号の一部", form.hb].Value = match.Groups[2].Value;
								}
								else if (paymentText.IndexOf("最後の4桁:") >= 0)
								{
									// The label is the text before "| 最後の4桁:", trimmed. Without
									// the bar, only the digits are taken.
									string paymentLabel = paymentText;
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
										form.lh["支払方法", form.hb].Value = paymentLabel;
									}
									if ((match = Regex.Match(paymentText, "最後の4桁: ([0-9]+)")) != Match.Empty)
									{
										form.lh["カード番号の一部", form.hb].Value = match.Groups[1].Value;
									}
								}
								else
								{
									form.lh["支払方法", form.hb].Value = paymentText;
									form.lh["カード番号の一部", form.hb].Value = "";
								}
							}
							if (!line.Contains("Amazon.com, Inc.") || (!line.Contains("its affiliates") && !line.Contains("関連会社")))
							{
								continue;
							}
							// The key is hb + 1 padded to eight digits. Example: hb 4 gives
							// "00000005".
							string rowKey = (form.hb + 1).ToString("00000000");
							if (form.gi[rowKey] == null || form.gi[rowKey].ToString() == "")
							{
								// The first product link found in xi is stored, with its trailing
								// quote and bracket removed. An existing non-empty value is kept.
								if ((match = Regex.Match(xi, "https://www.amazon.co.jp/dp/([^<]+)/([^<]+)\">")) != Match.Empty)
								{
									productUrl = match.Groups[0].Value;
									productUrl = productUrl.Replace("\">", "");
									if (form.gi[rowKey] == null)
									{
										form.gi.Add(rowKey, productUrl);
									}
									else
									{
										form.gi[rowKey] = productUrl;
									}
								}
							}
							form.hb++;
							break;
						}
					}
					form.A(null, (DataGridViewCellEventArgs)null);
				}
				catch (Exception exception)
				{
					this.A = -2;
					xg.SetException(exception);
					return;
				}
				this.A = -2;
				xg.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine by)
			{
				xg.SetStateMachine(by);
			}
		}
	}
}
