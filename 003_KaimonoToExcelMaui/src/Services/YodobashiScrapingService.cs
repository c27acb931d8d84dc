/*
 * Turns the shop's order-history HTML into OrderItem records by scanning it line by line for
 * marker text. The interface members return fixed URLs, simple substring checks or empty results;
 * the parsing happens in ParseOrderListHtml and ParseOrderDetailHtml. List parsing tracks the most
 * recent order date, order number and image seen, and emits an item each time a product-name block
 * yields a name. Detail parsing changes only items already in the passed list whose OrderId equals
 * the given id, so it depends on list parsing having produced them. It fills in price, quantity,
 * payment method, billing date, points and billed total.
 */
using System.Text.RegularExpressions;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// ヨドバシドットコムのスクレイピングサービス
/// </summary>
public class YodobashiScrapingService : IWebScrapingService
{
    public ShopType ShopType => ShopType.Yodobashi;

    public string LoginUrl => "https://order.yodobashi.com/yc/orderhistory/index.html";

    /// <summary>
    /// The URL ignores year and startIndex, so every page request gets the same address.
    /// </summary>
    public string GetOrderListUrl(int year, int startIndex)
        => "https://order.yodobashi.com/yc/orderhistory/index.html"; // ヨドバシは動的に変更

    /// <summary>
    /// Returns an empty string for every order id.
    /// </summary>
    public string GetOrderDetailUrl(string orderId)
        => ""; // ヨドバシは詳細URLを動的生成

    /// <summary>
    /// A plain substring check, so any page containing either word counts as a login page.
    /// </summary>
    public bool IsLoginPage(string html)
        => html.Contains("パスワード") || html.Contains("ログイン"); // ヨドバシはログイン含む

    /// <summary>
    /// Always false, so no separate password step is ever reported.
    /// </summary>
    public bool IsPasswordPage(string html) => false; // ヨドバシは分離なし

    public bool HasNextPage(string html)
        => html.Contains("次のページ");

    /// <summary>
    /// This interface method and the next return empty or unchanged results; the out-parameter
    /// overloads below do the real parsing.
    /// </summary>
    public Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate)
        => Task.FromResult(new List<OrderItem>());

    public Task<OrderItem> ParseOrderDetailAsync(string html, OrderItem item)
        => Task.FromResult(item);

    /// <summary>
    /// 一覧HTMLを解析（注文日、注文番号、ecImgArea, ecNameArea パターン）
    /// </summary>
    public List<OrderItem> ParseOrderListHtml(string html, DateTime fromDate, DateTime toDate, out bool hasMore)
    {
        var items = new List<OrderItem>();
        hasMore = false;

        // デバッグ: パターン検出数を計測
        var orderDateCount = Regex.Matches(html, "注文日：").Count;
        // These four counts feed only the debug line; the two next-page flags below also decide
        // hasMore.
        var orderNoCount = Regex.Matches(html, "注文番号：").Count;
        var ecImgCount = Regex.Matches(html, "ecImgArea").Count;
        var ecNameCount = Regex.Matches(html, "ecNameArea").Count;
        var hasNextPageText = html.Contains("次のページ");
        var hasNextPageButton = html.Contains("js_i_page_next_action"); // ヨドバシの次ページボタン
        System.Diagnostics.Debug.WriteLine($"パターン検索: 注文日={orderDateCount}, 注文番号={orderNoCount}, ecImgArea={ecImgCount}, ecNameArea={ecNameCount}, 次のページ={hasNextPageText}, js_i_page_next_action={hasNextPageButton}, htmlLen={html.Length}");

        // The 1900-01-01 starting date sits outside any later date range, so image and name blocks
        // that appear before the first order date are skipped by the range checks.
        var currentDate = new DateTime(1900, 1, 1);
        var currentOrderNo = "";
        var currentImage = "";
        // Set when an order dated before fromDate is seen; the loop stops on the next line read
        // and hasMore is forced to false.
        var flgEnd = false;

        // 改行区切りで処理（ReadLine ベース）
        using var reader = new StringReader(html);
        // hpLine is reassigned inside the lookahead loops, so each block consumes the lines it
        // scans, and later checks in the same iteration test the last line read rather than the
        // marker line.
        string? hpLine;

        while ((hpLine = reader.ReadLine()) != null)
        {
            // Checked only at the top, so the line that set flgEnd still passes through the
            // remaining checks, where its date fails the range tests.
            if (flgEnd) break;

            // 注文日
            if (hpLine.Contains("注文日："))
            {
                // The date may be on the marker line or on one of the next five lines; for
                // example, "2024年3月5日" gives 2024-03-05.
                var m = Regex.Match(hpLine, @"(\d+)年(\d+)月(\d+)日");
                if (!m.Success)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        hpLine = reader.ReadLine();
                        if (hpLine == null) break;
                        m = Regex.Match(hpLine, @"(\d+)年(\d+)月(\d+)日");
                        if (m.Success) break;
                    }
                }
                if (m.Success)
                {
                    var y = int.Parse(m.Groups[1].Value);
                    var mo = int.Parse(m.Groups[2].Value);
                    var d = int.Parse(m.Groups[3].Value);
                    currentDate = new DateTime(y, mo, d);
                    // For example, with fromDate 2024-01-01, an order dated 2023-12-28 ends the
                    // scan.
                    if (currentDate < fromDate)
                    {
                        flgEnd = true;
                    }
                }
            }

            // 注文番号
            if (hpLine != null && hpLine.Contains("注文番号："))
            {
                // On the marker line exactly ten digits between > and < are required; the
                // lookahead lines accept a digit run of any length.
                var m = Regex.Match(hpLine, @">(\d{10})<");
                if (!m.Success)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        hpLine = reader.ReadLine();
                        if (hpLine == null) break;
                        m = Regex.Match(hpLine, @">(\d+)<");
                        if (m.Success) break;
                    }
                }
                // If nothing matches, currentOrderNo keeps the previous order's number.
                if (m.Success) currentOrderNo = m.Groups[1].Value;

                // For an out-of-range order, continue skips the image and name checks on this
                // line; later lines still apply their own range checks.
                if (currentDate < fromDate || currentDate > toDate)
                    continue;
            }

            // 画像URL
            if (hpLine.Contains("ecImgArea"))
            {
                if (currentDate < fromDate || currentDate > toDate)
                    continue;

                // Takes the first src attribute found within the next five lines.
                for (int i = 0; i < 5; i++)
                {
                    hpLine = reader.ReadLine();
                    if (hpLine == null) break;
                    var m = Regex.Match(hpLine, @"src=""([^""]+)""", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // A src starting with "//" becomes an http URL; one that already starts
                        // with http becomes "http:http...", and dropping the first five characters
                        // restores it.
                        currentImage = "http:" + m.Groups[1].Value;
                        if (currentImage.StartsWith("http:http"))
                            currentImage = currentImage[5..];
                        break;
                    }
                }
            }

            // 商品名
            if (hpLine != null && hpLine.Contains("ecNameArea"))
            {
                if (currentDate < fromDate || currentDate > toDate)
                    continue;

                var name = "";
                var itemUrl = "";
                var isCancel = false;
                var nameParts = new List<string>();

                // Reads up to 30 lines after the name marker, collecting span text and a link that
                // ends in index.html, and stops at the closing strong/anchor line.
                for (int i = 0; i < 30; i++)
                {
                    hpLine = reader.ReadLine();
                    if (hpLine == null) break;

                    // The captured href leaves out the trailing "index.html", which is added back
                    // when ItemUrl is built.
                    var hrefMatch = Regex.Match(hpLine, @"href=""([^""]+)index\.html""", RegexOptions.IgnoreCase);
                    if (hrefMatch.Success)
                        itemUrl = hrefMatch.Groups[1].Value.Trim();

                    // <span>商品名</span> の形式を正しくキャプチャ（複数行対応）
                    var spanMatches = Regex.Matches(hpLine, @"<span>([^<]*)</span>", RegexOptions.IgnoreCase);
                    foreach (Match sm in spanMatches)
                    {
                        // HTML entities are decoded, and empty or full-width-space parts are
                        // dropped.
                        var part = System.Web.HttpUtility.HtmlDecode(sm.Groups[1].Value).Trim();
                        if (!string.IsNullOrEmpty(part) && part != "　")
                        {
                            nameParts.Add(part);
                        }
                    }

                    // This break runs after the line's spans are collected, so the last name part
                    // is kept, but the cancel check below is not applied to this closing line.
                    if (hpLine.Contains("</strong></a>") || hpLine.Contains("</A></STRONG>"))
                        break;

                    // Any line in the block containing this word marks the item as cancelled,
                    // which is recorded through DiscountType.
                    if (hpLine.Contains("キャンセル"))
                        isCancel = true;
                }

                // 商品名を結合
                if (nameParts.Count > 0)
                {
                    // Parts are joined with single spaces; for example, "A" and "B" become "A B"
                    // before cleaning.
                    name = string.Join(" ", nameParts);
                    name = CleanItemName(name);
                }

                // Items without a name are dropped, and in that case the current image is kept for
                // the next item.
                if (!string.IsNullOrEmpty(name))
                {
                    // A relative href gets the site origin prefixed, and an absolute one is kept;
                    // both then get "index.html" appended.
                    var item = new OrderItem
                    {
                        OrderId = currentOrderNo,
                        OrderDate = currentDate,
                        ProductName = name,
                        DiscountType = isCancel ? "キャンセル" : "",
                        ImageUrl = currentImage,
                        ItemUrl = !string.IsNullOrEmpty(itemUrl) 
                            ? ((itemUrl.StartsWith("http") ? itemUrl : "https://www.yodobashi.com" + itemUrl) + "index.html") 
                            : ""
                    };
                    items.Add(item);
                    // Cleared so the next item does not reuse this image unless another image
                    // block appears.
                    currentImage = "";
                }
            }
        }

        // hasMore: 次ページがあり、期間外に達していないときのみ設定
        hasMore = (hasNextPageText || hasNextPageButton) && !flgEnd;
        System.Diagnostics.Debug.WriteLine($"[Yodobashi Parse] items={items.Count}, hasNextPageText={hasNextPageText}, hasNextPageButton={hasNextPageButton}, flgEnd={flgEnd}, hasMore={hasMore}");
        // Items are returned in the order their name blocks appear on the page.
        return items;
    }

    /// <summary>
    /// 詳細HTMLを解析（金額・支払方法・ポイント等）
    /// </summary>
    public void ParseOrderDetailHtml(string html, List<OrderItem> items, string orderId)
    {
        // この注文番号に紐づく商品アイテムのみ抽出
        var orderItems = items.Where(i => i.OrderId == orderId).ToList();
        // If no item carries this order id, nothing is changed.
        if (!orderItems.Any()) return;

        // デバッグ: ヘッダーマーカー検出数を計測
        var priceCount = Regex.Matches(html, "ecPriceArea").Count;
        // These counts are used only in the debug output.
        var qtyCount = Regex.Matches(html, "ecQuantityArea").Count;
        var subtotalCount = Regex.Matches(html, "ecsubTotal").Count;
        var paymentCount = Regex.Matches(html, "お支払い方法").Count;
        System.Diagnostics.Debug.WriteLine($"詳細解析: orderId={orderId}, items={orderItems.Count}, ecPriceArea={priceCount}, ecQuantityArea={qtyCount}, ecsubTotal={subtotalCount}, お支払い方法={paymentCount}");

        // Each red price block is paired with the next item of this order in list order, so the
        // detail page's product order must match the list order.
        var itemIndex = 0;
        // These values carry over between products; a product block with no price or quantity
        // reuses the previous product's value.
        decimal tempUnitPrice = 0;
        decimal tempQuantity = 0;
        decimal tempBilledAmount = 0;
        var tempPaymentMethod = "";
        // This 1900-01-01 value means "not found" and is compared again before billing dates are
        // applied.
        var tempBillingDate = new DateTime(1900, 1, 1);

        // 改行区切り処理
        using var reader = new StringReader(html);
        string? hpLine;

        // The first pass reads product blocks only and stops at the subtotal marker.
        while ((hpLine = reader.ReadLine()) != null)
        {
            // メイン処理終了
            if (hpLine.Contains("ecsubTotal"))
                break;

            // 単価（赤字でない ecPriceArea）
            if (!hpLine.Contains("ecPriceArea red") && hpLine.Contains("ecPriceArea"))
            {
                // Excluding the "red" variant makes a plain ecPriceArea the unit price; for
                // example, "￥1,980" becomes 1980.
                var pm = Regex.Match(hpLine, @"￥([,\d]+)");
                if (pm.Success)
                {
                    // If TryParse fails, it sets the out value to 0, which overwrites the
                    // carried-over price.
                    decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out tempUnitPrice);
                }
                else
                {
                    for (int i = 0; i < 5; i++)
                    {
                        hpLine = reader.ReadLine();
                        if (hpLine == null) break;
                        var m = Regex.Match(hpLine, @"￥([,\d]+)");
                        if (m.Success)
                        {
                            decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out tempUnitPrice);
                            break;
                        }
                    }
                }
            }

            // 数量
            if (hpLine.Contains("ecQuantityArea"))
            {
                // The quantity is the first digits between > and <, on this line or one of the
                // next five.
                var qm = Regex.Match(hpLine, @">(\d+)<");
                if (qm.Success)
                {
                    decimal.TryParse(qm.Groups[1].Value, out tempQuantity);
                }
                else
                {
                    for (int i = 0; i < 5; i++)
                    {
                        hpLine = reader.ReadLine();
                        if (hpLine == null) break;
                        var m = Regex.Match(hpLine, @">(\d+)<");
                        if (m.Success)
                        {
                            decimal.TryParse(m.Groups[1].Value, out tempQuantity);
                            break;
                        }
                    }
                }
            }

            // 合計金額（赤字のecPriceArea）
            if (hpLine.Contains("ecPriceArea red"))
            {
                // The red price closes a product block and triggers writing the collected values
                // to the matching item.
                var pm = Regex.Match(hpLine, @"￥([,\d]+)");
                if (pm.Success)
                {
                    decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out tempBilledAmount);
                }
                else
                {
                    for (int i = 0; i < 5; i++)
                    {
                        hpLine = reader.ReadLine();
                        if (hpLine == null) break;
                        var m = Regex.Match(hpLine, @"￥([,\d]+)");
                        if (m.Success)
                        {
                            decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out tempBilledAmount);
                            break;
                        }
                    }
                }

                // 結果をアイテムに反映
                if (itemIndex < orderItems.Count)
                {
                    var currentItem = orderItems[itemIndex];
                    currentItem.UnitPrice = tempUnitPrice;
                    // The parsed value contains digits only, so the cast to int does not drop a
                    // fraction.
                    currentItem.Quantity = (int)tempQuantity;
                    // Cancelled items get a price and quantity of zero whatever the page shows.
                    if (currentItem.DiscountType == "キャンセル")
                    {
                        currentItem.UnitPrice = 0;
                        currentItem.Quantity = 0;
                    }
                    // Red price blocks beyond the number of items are parsed but not assigned.
                    itemIndex++;
                }
            }
        }

        // 2ndパス: 入金日・支払方法・ポイント・お支払い合計を読み込む
        using var reader2 = new StringReader(html);
        // The second pass restarts at the top and reads the whole page, regardless of where the
        // first pass stopped.
        string? line2;

        while ((line2 = reader2.ReadLine()) != null)
        {
            // 入金のご確認（入金日）
            if (line2.Contains("入金のご確認"))
            {
                for (int i = 0; i < 5; i++)
                {
                    line2 = reader2.ReadLine();
                    if (line2 == null) break;
                    // The date is read in year/month/day slash form; for example, "2024/3/5" gives
                    // 2024-03-05.
                    var dm = Regex.Match(line2, @"(\d+)/(\d+)/(\d+)");
                    if (dm.Success)
                    {
                        var y = int.Parse(dm.Groups[1].Value);
                        var mo = int.Parse(dm.Groups[2].Value);
                        var d = int.Parse(dm.Groups[3].Value);
                        tempBillingDate = new DateTime(y, mo, d);
                        break;
                    }
                }
            }

            // お支払い方法（<span> または <strong> 要素内値を取得、次行もチェック）
            if (line2.Contains("お支払い方法"))
            {
                // Looks up to ten lines ahead and prefers span content over strong content; the
                // value is stored without trimming or decoding.
                for (int i = 0; i < 10; i++)
                {
                    line2 = reader2.ReadLine();
                    if (line2 == null) break;
                    // <span>値</span> / <strong>値</strong> いずれにも対応
                    var pm = Regex.Match(line2, @"<span>([^<]+)</span>", RegexOptions.IgnoreCase);
                    if (!pm.Success)
                        pm = Regex.Match(line2, @"<strong>([^<]+)</strong>", RegexOptions.IgnoreCase);
                    if (pm.Success)
                    {
                        tempPaymentMethod = pm.Groups[1].Value;
                        break;
                    }
                }
            }

            // ポイント利用（先頭アイテムに設定）
            if (line2.Contains("ゴールドポイント値引") || line2.Contains("PayPayポイント利用"))
            {
                // Both point labels write to the first item's UsedPoints, so a later match
                // overwrites an earlier one; a minus sign is dropped, and ">-￥500<" gives 500.
                for (int i = 0; i < 5; i++)
                {
                    line2 = reader2.ReadLine();
                    if (line2 == null) break;
                    var pm = Regex.Match(line2, @">-?￥?([,\d]+)<");
                    if (pm.Success)
                    {
                        if (decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out var pointVal))
                        {
                            if (orderItems.Any()) orderItems[0].UsedPoints = pointVal;
                        }
                        break;
                    }

                    // <dd> 形式（新レイアウト）
                    pm = Regex.Match(line2, @">-?([,\d]+)pt</dd>", RegexOptions.IgnoreCase);
                    // This pattern handles point amounts written with a "pt" suffix inside a dd
                    // element.
                    if (pm.Success)
                    {
                        if (decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out var pointVal))
                        {
                            if (orderItems.Any()) orderItems[0].UsedPoints = pointVal;
                        }
                        break;
                    }
                }
            }

            // お支払い合計 / 合計金額（税込）
            if (line2.Contains("お支払い合計") || line2.Contains("合計金額（税込）") || line2.Contains("合計金額(税込)"))
            {
                // The order total goes to the first item only, from either ">￥1,729<" or
                // "1,729円</dd>", which both give 1729.
                for (int i = 0; i < 5; i++)
                {
                    line2 = reader2.ReadLine();
                    if (line2 == null) break;
                    // パターン 1: <span>￥...</span> 形式
                    var pm = Regex.Match(line2, @">￥([,\d]+)<");
                    if (pm.Success)
                    {
                        if (decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out var billedVal))
                        {
                            if (orderItems.Any()) orderItems[0].BilledAmount = billedVal;
                        }
                        break;
                    }

                    // パターン 2: <dd>1,729円</dd> 形式（新レイアウト）
                    pm = Regex.Match(line2, @"([,\d]+)円</dd>", RegexOptions.IgnoreCase);
                    if (pm.Success)
                    {
                        if (decimal.TryParse(pm.Groups[1].Value.Replace(",", ""), out var billedVal))
                        {
                            if (orderItems.Any()) orderItems[0].BilledAmount = billedVal;
                        }
                        break;
                    }
                }
            }
        }

        // 全アイテムにメタデータ反映
        foreach (var item in orderItems)
        {
            // The payment method and billing date apply to every item of the order, and only when
            // they were found.
            if (!string.IsNullOrEmpty(tempPaymentMethod))
                item.PaymentMethod = tempPaymentMethod;
            if (tempBillingDate != new DateTime(1900, 1, 1))
                item.BillingDate = tempBillingDate;
        }
    }

    /// <summary>
    /// Removes literal backslash-n and backslash-r character pairs and span, strong and br tags,
    /// then cuts at the first closing anchor tag, matched case-insensitively.
    /// </summary>
    private string CleanItemName(string name)
    {
        name = name.Replace("\\n", "");
        name = name.Replace("\\r", "");
        name = Regex.Replace(name, @"</?span>", "", RegexOptions.IgnoreCase);
        name = Regex.Replace(name, @"</?strong>", "", RegexOptions.IgnoreCase);
        name = Regex.Replace(name, @"<br\s*/?>", "", RegexOptions.IgnoreCase);
        var endMark = name.ToLower().IndexOf("</a>");
        if (endMark >= 0)
            name = name.Substring(0, endMark);
        return name.Trim();
    }
}
