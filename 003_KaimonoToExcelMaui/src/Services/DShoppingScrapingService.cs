/*
 * Scrapes the shop's purchase-history pages by reading the HTML line by line with substring tests
 * and regular expressions. ParseOrderListHtml turns the list page into stub items that hold only
 * an order date and ID. It also reports whether another page should be fetched.
 * ParseOrderDetailHtml then replaces such a stub with one item per product found on the detail
 * page. It copies the order-wide amounts onto the last product. The async interface methods wrap
 * these parsers in completed tasks. Every parse depends on the exact markup and label text the
 * code searches for.
 */
using System.Text.RegularExpressions;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// dショッピング スクレイピングサービス
/// </summary>
public class DShoppingScrapingService : IWebScrapingService
{
    public ShopType ShopType => ShopType.DShopping;
    public string LoginUrl => "https://dshopping-3ple.docomo.ne.jp/mypage/";
    
    /// <summary>
    /// year is not used; only the page number varies the URL.
    /// </summary>
    public string GetOrderListUrl(int year, int page = 1)
    {
        return $"https://dshopping.docomo.ne.jp/history/purchase?page={page}";
    }
    
    public string GetOrderDetailUrl(string orderId)
    {
        return $"https://dshopping.docomo.ne.jp/history/purchase/detail?order_number={orderId}";
    }

    /// <summary>
    /// A page counts as a login page when its HTML mentions any of the three login-related hosts
    /// anywhere, including inside links.
    /// </summary>
    public bool IsLoginPage(string html)
    {
        return html.Contains("dshopping-3ple.docomo.ne.jp/mypage") 
            || html.Contains("id.smt.docomo.ne.jp") 
            || html.Contains("cfg.smt.docomo.ne.jp");
    }

    /// <summary>
    /// Always false, whatever the page contains.
    /// </summary>
    public bool IsPasswordPage(string html)
    {
        return false;
    }
    
    /// <summary>
    /// Always false; the next-page decision is only returned by ParseOrderListHtml, and
    /// ParseOrderListAsync discards it.
    /// </summary>
    public bool HasNextPage(string html)
    {
        return false;
    }

    public Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate)
    {
        var (items, _) = ParseOrderListHtml(html, fromDate, toDate);
        return Task.FromResult(items);
    }
    
    public Task<OrderItem?> ParseOrderDetailAsync(string html, OrderItem? item)
    {
        // A null item gives an empty list. When the detail page yields no products the list is
        // left unchanged, so the same item comes back.
        var orderItems = item == null ? new List<OrderItem>() : new List<OrderItem> { item };
        ParseOrderDetailHtml(html, orderItems);
        // FirstOrDefault takes only the first product, so any further products parsed from a
        // multi-product order are not returned here.
        return Task.FromResult(orderItems.FirstOrDefault() ?? item);
    }

    /// <summary>
    /// dショッピングの注文一覧をパース
    /// </summary>
    public (List<OrderItem>, bool hasNextPage) ParseOrderListHtml(string html, DateTime from, DateTime to)
    {
        // Produces one stub item per date line that is followed by an order-number line and falls
        // within from..to, both ends inclusive.
        var orderItems = new List<OrderItem>();
        // Year 1900 marks "no current date", so no item is added until a date line has been seen.
        var date = new DateTime(1900, 1, 1);
        var orderId = "";
        bool reachedOldData = false;
        int inRangeCount = 0;
        using var reader = new StringReader(html);
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            // 注文日取得
            var dateMatch = Regex.Match(line, @"注文日：(\d+)/(\d+)/(\d+)");
            if (dateMatch.Success)
            {
                int year = int.Parse(dateMatch.Groups[1].Value);
                int month = int.Parse(dateMatch.Groups[2].Value);
                int day = int.Parse(dateMatch.Groups[3].Value);
                date = new DateTime(year, month, day);
                // Clearing the ID on each new date stops an ID from an earlier order being paired
                // with the new date.
                orderId = ""; // 新しい日付になったらIDをリセット
            }
            
            // 注文番号取得
            var orderIdMatch = Regex.Match(line, @"order_number=([^<]*)"">");
            if (orderIdMatch.Success)
            {
                // The captured ID is everything after order_number= up to the closing quote and
                // angle bracket.
                orderId = orderIdMatch.Groups[1].Value;

                // ページごとに件数確認を行う
                if (date >= from && date <= to)
                {
                    inRangeCount++;
                }
                
                // Any order dated before from shows that the list has reached data older than the
                // requested range.
                if (date < from)
                {
                    reachedOldData = true;
                }
            }
            
            // レスポンスをItemに格納
            if (date >= from && date <= to && date.Year != 1900 && !string.IsNullOrEmpty(orderId))
            {
                orderItems.Add(new OrderItem
                {
                    OrderDate = date,
                    OrderId = orderId
                });
                
                date = new DateTime(1900, 1, 1);
            }
        }

        // 例外4対策（ポイント調整などで10件に満たない場合のフェールセーフ）
        // すでに古いデータが見えている（reachedOldData）なら追加の安全策は不要。
        // まだ古いデータが見えておらず、10件未満しかない場合は強制終了。
        if (inRangeCount < 10)
        {
            // Fewer than ten in-range orders on a page also ends paging. Seven in-range orders
            // give a false hasNextPage; ten or more with no older order give true.
            reachedOldData = true;
        }

        return (orderItems, !reachedOldData);
    }

    /// <summary>
    /// dショッピングの注文詳細をパース
    /// </summary>
    public void ParseOrderDetailHtml(string html, List<OrderItem> orderItems)
    {
        // キャンセルされた注文が検索された場合の処理
        if (html.Contains("画面遷移に異常がありました"))
        {
            // This error-page text marks every incoming item with a deletion message and returns
            // without parsing products.
            foreach (var item in orderItems)
            {
                item.PaymentMethod = "ご指定の注文履歴が削除されています。";
            }
            return;
        }

        // These accumulate per product (name, URLs, price, quantity) and per order (payment,
        // shipping, points, coupon, total) while the page is scanned.
        string orderId = "";
        string paymentMethod = "";
        string productName = "";
        string itemUrl = "";
        string imageUrl = "";
        
        decimal unitPrice = 0;
        // -1 means no quantity has been read yet; an item is created only once a quantity replaces
        // it.
        decimal quantity = -1;
        decimal shippingFee = 0;
        decimal usedPoints = 0;
        decimal couponDiscount = 0;
        decimal totalAmount = 0;
        
        int count = 0;
        var newOrderItems = new List<OrderItem>();

        using var reader = new StringReader(html);
        string? line;

        // Both the order date and the billing date of new items come from the first incoming item,
        // or DateTime.MinValue when the list is empty.
        var date = orderItems.FirstOrDefault()?.OrderDate ?? DateTime.MinValue;
        // The incoming item's order ID, the fallback ID when the page gives none.
        var fallbackOrderId = orderItems.FirstOrDefault()?.OrderId ?? "";

        // The inner scans advance the reader themselves, so the label checks that follow in the
        // same pass test whatever line the previous scan stopped on; their order matters.
        while ((line = reader.ReadLine()) != null)
        {
            // 注文番号取得
            if (line.Contains("ご注文番号"))
            {
                orderId = "";
                // The order number is taken from the first of up to seven lines, starting with the
                // label line, whose content ends in </dd>.
                for (int i = 0; i < 7; i++)
                {
                    var m = Regex.Match(line, @">([^<]*)</dd>");
                    if (m.Success)
                    {
                        orderId = m.Groups[1].Value;
                        break;
                    }
                    line = reader.ReadLine();
                    if (line == null) break;
                }
            }
            
            // Everything else is ignored until an order number has been found.
            if (!string.IsNullOrEmpty(orderId))
            {
                // 支払方法取得
                if (line.Contains("お支払い方法") && paymentMethod != "×キャンセル×")
                {
                    // Scans up to five lines for one containing <p>, then uses the following line,
                    // trimmed, as the payment method; once the cancel marker is set it is no
                    // longer overwritten.
                    for (int i = 0; i < 5; i++)
                    {
                        if (line.Contains("<p>"))
                        {
                            line = reader.ReadLine();
                            if (line == null) break;
                            paymentMethod = line.Trim();
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // キャンセル確認
                if (line.Contains("キャンセルされました。") && !line.Contains("-->"))
                {
                    // Lines containing "-->" are excluded, so a cancellation notice that closes an
                    // HTML comment does not mark the order cancelled.
                    paymentMethod = "×キャンセル×";
                }
                
                // 商品画像
                if (line.Contains("class=\"thumb\""))
                {
                    // A thumbnail starts a new product, so the product fields are cleared; the
                    // price carries over until a new price is read.
                    productName = "";
                    imageUrl = "";
                    itemUrl = "";
                    quantity = -1;
                    
                    // Scans up to six lines for the link, the alt text used as the name, and the
                    // src image; finding src ends the scan.
                    for (int i = 0; i < 6; i++)
                    {
                        if (string.IsNullOrEmpty(itemUrl))
                        {
                            var itemUrlMatch = Regex.Match(line, @"href=""([^""]*)""");
                            if (itemUrlMatch.Success)
                            {
                                itemUrl = itemUrlMatch.Groups[1].Value;
                                if (!itemUrl.StartsWith("http"))
                                    itemUrl = "https://dshopping.docomo.ne.jp" + itemUrl;
                            }
                        }
                        
                        if (string.IsNullOrEmpty(productName))
                        {
                            var nameMatch1 = Regex.Match(line, @"alt=""([^""]*)""\s");
                            if (nameMatch1.Success)
                            {
                                productName = nameMatch1.Groups[1].Value;
                            }
                        }
                        
                        var srcMatch = Regex.Match(line, @"src=""([^""]*)""");
                        if (srcMatch.Success)
                        {
                            if (string.IsNullOrEmpty(productName))
                            {
                                // Fallback name pattern for alt text followed by another attribute
                                // before the closing quote, tried only on the src line.
                                var nameMatch2 = Regex.Match(line, @"alt=""([^""]*)""\s+[^""]*=""([^""]*)""");
                                if (nameMatch2.Success)
                                {
                                    productName = nameMatch2.Groups[1].Value;
                                }
                            }
                            // Relative link and image paths are made absolute by prefixing the
                            // site root; values already starting with http are kept.
                            imageUrl = srcMatch.Groups[1].Value;
                            if (!imageUrl.StartsWith("http"))
                                imageUrl = "https://dshopping.docomo.ne.jp" + imageUrl;
                            count++;
                            break;
                        }
                        
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // 単価取得
                if (line != null && line.Contains("価格："))
                {
                    // Takes the first run of digits and commas within eight lines and drops the
                    // commas, so "価格：1,280円" gives 1280.
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line.Trim(), @"([,\d]+)");
                        if (m.Success)
                        {
                            unitPrice = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // 数量取得
                if (line != null && line.Contains("個数："))
                {
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line.Trim(), @"([,\d]+)");
                        if (m.Success)
                        {
                            quantity = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // アイテム格納
                if (quantity != -1)
                {
                    // fallbackOrderId would apply only if orderId were empty, but this block is
                    // reached only when orderId is set.
                    var foundOrderId = string.IsNullOrEmpty(orderId) ? fallbackOrderId : orderId;
                    
                    newOrderItems.Add(new OrderItem
                    {
                        OrderDate = date,
                        OrderId = foundOrderId,
                        ProductName = productName,
                        UnitPrice = unitPrice,
                        Quantity = (int)quantity,
                        ImageUrl = imageUrl,
                        ItemUrl = itemUrl,
                        OrderDetailUrl = GetOrderDetailUrl(foundOrderId)
                    });
                    
                    // Resetting the sentinel ensures each quantity line adds exactly one item.
                    quantity = -1;
                }
                
                // 送料取得
                if (line != null && line.Contains("送料"))
                {
                    // The order-level amounts use the same digit scan. A later match overwrites an
                    // earlier one, and an amount never matched stays 0.
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)");
                        if (m.Success)
                        {
                            shippingFee = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // ポイント取得
                if (line != null && line.Contains("ポイント利用"))
                {
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)");
                        if (m.Success)
                        {
                            usedPoints = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // 割引・クーポン取得
                if (line != null && line.Contains("クーポン値引"))
                {
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)");
                        if (m.Success)
                        {
                            couponDiscount = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // 合計金額取得
                if (line != null && line.Contains("ご注文合計金額"))
                {
                    for (int i = 0; i < 8; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)");
                        if (m.Success)
                        {
                            totalAmount = decimal.Parse(m.Groups[1].Value.Replace(",", ""));
                            break;
                        }
                        line = reader.ReadLine();
                        if (line == null) break;
                    }
                }
                
                // 1件の注文情報を格納
                if (line != null && line.Contains("この注文を問い合わせる"))  // 注文情報の終端
                {
                    // The end marker copies the order-wide amounts onto the last product only,
                    // then stops parsing, so at most one order block per page is read.
                    if (newOrderItems.Count > 0)
                    {
                        var lastItem = newOrderItems[^1];
                        lastItem.ShippingFee = shippingFee;
                        lastItem.UsedPoints = usedPoints;
                        lastItem.BilledAmount = totalAmount;
                        lastItem.PaymentMethod = paymentMethod;
                        lastItem.BillingDate = date;
                        if (couponDiscount > 0)
                        {
                            lastItem.DiscountType = "クーポン";
                            lastItem.Discount = couponDiscount;
                        }
                    }
                    
                    break;
                }
            }
        }

        // 結果を反映
        if (newOrderItems.Count > 0)
        {
            // The stub list is replaced only when products were found; otherwise the incoming
            // items are left as they were.
            orderItems.Clear();
            orderItems.AddRange(newOrderItems);
        }
    }
}
