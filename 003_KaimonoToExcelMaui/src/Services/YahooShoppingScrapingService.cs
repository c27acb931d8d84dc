/*
 * Turns the order-history pages of a shopping site into order summaries and per-order details by
 * matching the raw HTML against regular expressions. The interface members either forward to the
 * public URL builders or return fixed values. ParseOrderListHtml walks the list page one line at a
 * time and remembers the most recent date, store id and oid it has seen. It then emits a summary
 * each time an order-number line appears. ParseOrderDetailHtml first checks for status messages,
 * then narrows the item search to the item section and reads the amounts from the whole page.
 */
using System.Text.RegularExpressions;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// Yahooショッピングのスクレイピング実装
/// </summary>
public class YahooShoppingScrapingService : IWebScrapingService
{
    public ShopType ShopType => ShopType.YahooShopping;
    public string LoginUrl => "https://login.yahoo.co.jp/config/login";

    /// <summary>
    /// firstOrder is an offset into the list that is passed straight into the query, and year
    /// chooses which year's history is listed.
    /// </summary>
    public string GetOrderListUrl(int year, int firstOrder = 0)
    {
        return $"https://odhistory.shopping.yahoo.co.jp/order-history/list?year={year}&firstorder={firstOrder}";
    }

    public string GetOrderDetailUrl(string storeId, string orderId)
    {
        return $"https://odhistory.shopping.yahoo.co.jp/order-history/details?list-catalog={storeId}&catalog=&oid={orderId}";
    }

    /// <summary>
    /// Callers going through the interface get the same URL as the public overload, with startIndex
    /// used as firstOrder.
    /// </summary>
    string IWebScrapingService.GetOrderListUrl(int year, int startIndex)
    {
        return GetOrderListUrl(year, startIndex);
    }

    /// <summary>
    /// The interface passes only one id, so a store id and an order id can be packed as
    /// "store|order". For example, "abc|123" yields store "abc" and oid "123". Any other shape,
    /// including a string with two or more '|' characters, is used whole as the oid with an empty
    /// store id.
    /// </summary>
    string IWebScrapingService.GetOrderDetailUrl(string orderId)
    {
        var parts = orderId.Split('|');
        if (parts.Length == 2)
        {
            return GetOrderDetailUrl(parts[0], parts[1]);
        }
        return GetOrderDetailUrl("", orderId);
    }

    public bool IsLoginPage(string html) => false;
    public bool IsPasswordPage(string html) => false;

    /// <summary>
    /// Only the page is lowercased while the search literal is already lowercase, so a rel="next"
    /// marker in any letter case counts as a further page.
    /// </summary>
    public bool HasNextPage(string html)
    {
        return html.ToLower().Contains("rel=\"next\"");
    }

    public Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate)
    {
        return Task.FromResult(new List<OrderItem>());
    }

    public Task<OrderItem?> ParseOrderDetailAsync(string html, OrderItem item)
    {
        return Task.FromResult<OrderItem?>(item);
    }

    /// <summary>
    /// Reads the digits just before the closing span that precedes the order-count text. It returns
    /// 0 when the text is missing or the digits overflow an int.
    /// </summary>
    public int ParseTotalCount(string html)
    {
        var match = Regex.Match(html, @">([0-9]+)</span>件の注文");
        if (match.Success && int.TryParse(match.Groups[1].Value, out var count))
        {
            return count;
        }
        return 0;
    }

    public List<YahooShoppingOrderSummary> ParseOrderListHtml(string html, DateTime fromDate, DateTime toDate)
    {
        var results = new List<YahooShoppingOrderSummary>();
        
        // MinValue means no date has been seen yet, so order-number lines that come before the
        // first date line are ignored.
        var currentOrderDate = DateTime.MinValue;
        string currentStoreId = "";
        string currentOid = "";
        
        using var reader = new System.IO.StringReader(html);
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            // The lowercased copy is used only for the order-number pattern, so that number is
            // captured in lowercase.
            var lineLower = line.ToLower();
            
            // The year must have four digits and the month and day one or two. A nonexistent date
            // such as month 13 makes the DateTime constructor throw.
            var dateMatch = Regex.Match(line, @"<span>(\d{4})年(\d{1,2})月(\d{1,2})日</span>");
            if (dateMatch.Success)
            {
                int year = int.Parse(dateMatch.Groups[1].Value);
                int month = int.Parse(dateMatch.Groups[2].Value);
                int day = int.Parse(dateMatch.Groups[3].Value);
                currentOrderDate = new DateTime(year, month, day);
                continue;
            }

            // Each check ends with continue, so a line contributes at most one value, tested in
            // the order date, store id, oid, order number.
            var catalogMatch = Regex.Match(line, @"name=""list-catalog""\s+value=""([^""]+)""", RegexOptions.IgnoreCase);
            if (catalogMatch.Success)
            {
                currentStoreId = catalogMatch.Groups[1].Value.Trim();
                continue;
            }

            var oidMatch = Regex.Match(line, @"name=""oid""\s+value=""([^""]+)""", RegexOptions.IgnoreCase);
            if (oidMatch.Success)
            {
                currentOid = oidMatch.Groups[1].Value.Trim();
                continue;
            }

            var orderDataMatch = Regex.Match(lineLower, @"<dd class=""elorderdata"">([^<]*)</dd>");
            if (orderDataMatch.Success)
            {
                string orderNumberStr = orderDataMatch.Groups[1].Value.Trim();
                if (currentOrderDate != DateTime.MinValue)
                {
                    // Break ends the whole scan at the first order dated before fromDate, so no
                    // later line is read even if it is in range. Orders after toDate are skipped
                    // and scanning goes on.
                    if (currentOrderDate < fromDate) break;
                    if (currentOrderDate > toDate) continue;

                    var order = new YahooShoppingOrderSummary
                    {
                        OrderDate = currentOrderDate,
                        OrderId = orderNumberStr,
                        StoreName = "", 
                        StoreId = currentStoreId,
                        Oid = currentOid,
                        OtherItemCount = 0
                    };
                    results.Add(order);
                    
                    // Clearing these stops one order's hidden-field values from carrying over to
                    // the next order. An order with no fields of its own gets empty strings.
                    currentStoreId = "";
                    currentOid = "";
                }
            }
        }
        return results;
    }

    public YahooShoppingOrderDetail ParseOrderDetailHtml(string html, string orderId)
    {
        var detail = new YahooShoppingOrderDetail
        {
            OrderId = orderId,
            Items = new List<YahooShoppingItem>()
        };

        // A cancelled order is only flagged here and keeps being parsed, so its items and amounts
        // are still filled in.
        if (html.Contains("キャンセルしました"))
        {
            detail.IsCancelled = true;
        }

        // Deleted and incomplete orders return at once with no items and all amounts at zero.
        if (html.Contains("ご指定の注文履歴を表示できません。"))
        {
            detail.IsDeleted = true;
            return detail;
        }

        if (html.Contains("寄附の手続きが完了しておりません。"))
        {
            detail.IsIncomplete = true;
            return detail;
        }

        string itemsHtml = html;
        // The section starts at the heading for ordered items or for gift items and ends at the
        // next h2 or </section>. For example, a 14-character heading at index 100 with the end
        // found 50 characters into the rest gives a 64-character slice from index 100. Without a
        // heading, the whole page is searched.
        var itemsSectionMatch = Regex.Match(html, @"<h2>ご注文商品</h2>|<h2>お礼品</h2>", RegexOptions.IgnoreCase);
        if (itemsSectionMatch.Success)
        {
            int start = itemsSectionMatch.Index;
            var endSectionMatch = Regex.Match(html.Substring(start + itemsSectionMatch.Length), @"<h2>|</section>", RegexOptions.IgnoreCase);
            if (endSectionMatch.Success)
            {
                itemsHtml = html.Substring(start, itemsSectionMatch.Length + endSectionMatch.Index);
            }
            else
            {
                itemsHtml = html.Substring(start);
            }
        }

        // The three match lists are paired only by position. An item with no price at its index
        // gets 0 and one with no quantity gets 1, and extra prices or quantities are ignored.
        var itemNameMatches = Regex.Matches(itemsHtml, @"data-cl-params=""_cl_link:itmnm;[^""]*""[^>]*>\s*<span>([^<]+)</span>", RegexOptions.IgnoreCase);
        var itemPriceMatches = Regex.Matches(itemsHtml, @"<span class=""elPrice"">([,0-9]+)円</span>", RegexOptions.IgnoreCase);
        var itemQtyMatches = Regex.Matches(itemsHtml, @"<span class=""elNum"">×(\d+)</span>", RegexOptions.IgnoreCase);

        for (int i = 0; i < itemNameMatches.Count; i++)
        {
            var item = new YahooShoppingItem
            {
                ProductName = System.Web.HttpUtility.HtmlDecode(itemNameMatches[i].Groups[1].Value.Trim()),
                UnitPrice = i < itemPriceMatches.Count ? decimal.Parse(itemPriceMatches[i].Groups[1].Value.Replace(",", "")) : 0,
                Quantity = i < itemQtyMatches.Count ? int.Parse(itemQtyMatches[i].Groups[1].Value) : 1
            };
            detail.Items.Add(item);
        }

        // These amounts are searched across the whole page, not just the item slice, and the first
        // match wins.
        var shipMatch = Regex.Match(html, @"<dt>送料</dt>\s*<dd>([,0-9]+)円</dd>", RegexOptions.Singleline);
        if (shipMatch.Success) detail.ShippingFee = decimal.Parse(shipMatch.Groups[1].Value.Replace(",", ""));

        var handlingFeeMatch = Regex.Match(html, @"手数料</dt>.*?<dd>([,0-9]+)円</dd>", RegexOptions.Singleline);
        // The handling fee is added to ShippingFee, so 500 shipping plus 330 handling is stored as
        // 830.
        if (handlingFeeMatch.Success) detail.ShippingFee += decimal.Parse(handlingFeeMatch.Groups[1].Value.Replace(",", ""));

        // The minus sign stays outside the captured group, so discounts are stored as positive
        // numbers.
        var giftCardMatch = Regex.Match(html, @"商品券利用</dt>.*?>-([,0-9]+)円</dd>", RegexOptions.Singleline);
        if (giftCardMatch.Success) detail.GiftCard = decimal.Parse(giftCardMatch.Groups[1].Value.Replace(",", ""));

        var pointsMatch = Regex.Match(html, @"PayPayポイント利用</dt>.*?>-([,0-9]+)pt</dd>", RegexOptions.Singleline);
        if (pointsMatch.Success) detail.UsedPoints = decimal.Parse(pointsMatch.Groups[1].Value.Replace(",", ""));

        var couponMatch = Regex.Match(html, @"クーポン利用</dt>.*?>-([,0-9]+)円</dd>", RegexOptions.Singleline);
        if (couponMatch.Success) detail.CouponDiscount = decimal.Parse(couponMatch.Groups[1].Value.Replace(",", ""));

        var totalMatch = Regex.Match(html, @"<dt>合計金額（税込）</dt>\s*<dd>([,0-9]+)円</dd>", RegexOptions.Singleline);
        if (totalMatch.Success) detail.TotalAmount = decimal.Parse(totalMatch.Groups[1].Value.Replace(",", ""));

        var donationTotalMatch = Regex.Match(html, @"<dt>合計寄附金額</dt>.*?([,0-9]+)円</dd>", RegexOptions.Singleline);
        // When both totals are present, the donation total overwrites the tax-included total
        // because it is assigned later.
        if (donationTotalMatch.Success) detail.TotalAmount = decimal.Parse(donationTotalMatch.Groups[1].Value.Replace(",", ""));

        var paymentMatch = Regex.Match(html, @"お支払い方法</dt>.*?""elName"">(.*?)</li>", RegexOptions.Singleline);
        if (paymentMatch.Success)
        {
            detail.PaymentMethod = System.Web.HttpUtility.HtmlDecode(paymentMatch.Groups[1].Value.Trim());
            // Entities are decoded first and tags stripped afterwards, so any markup left inside
            // the matched list item is removed from the stored text.
            detail.PaymentMethod = Regex.Replace(detail.PaymentMethod, @"<[^>]+>", "").Trim();
        }

        // This takes the first four-digit run after that label anywhere on the page, and CardLast4
        // stays empty when there is none.
        var cardMatch = Regex.Match(html, @"下4桁(\d{4})");
        if (cardMatch.Success) detail.CardLast4 = cardMatch.Groups[1].Value;

        return detail;
    }
}

/// <summary>
/// The parser fills OrderId, OrderDate, StoreId and Oid, and always leaves StoreName empty and
/// OtherItemCount at 0.
/// </summary>
public class YahooShoppingOrderSummary
{
    public string OrderId { get; set; } = "";
    public DateTime OrderDate { get; set; }
    public string StoreName { get; set; } = "";
    public string StoreId { get; set; } = "";
    public string Oid { get; set; } = "";
    public int OtherItemCount { get; set; } = 0;
}

/// <summary>
/// ShippingFee includes any handling fee, and GiftCard, UsedPoints and CouponDiscount hold positive
/// amounts.
/// </summary>
public class YahooShoppingOrderDetail
{
    public string OrderId { get; set; } = "";
    public List<YahooShoppingItem> Items { get; set; } = new();
    public decimal ShippingFee { get; set; }
    public decimal GiftCard { get; set; }
    public decimal UsedPoints { get; set; }
    public decimal CouponDiscount { get; set; }
    public decimal TotalAmount { get; set; }
    public string PaymentMethod { get; set; } = "";
    public string CardLast4 { get; set; } = "";
    public bool IsCancelled { get; set; }
    public bool IsDeleted { get; set; }
    public bool IsIncomplete { get; set; }
}

public class YahooShoppingItem
{
    public string ProductName { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public int Quantity { get; set; } = 1;
    /// <summary>
    /// Computed on every read, so 1980 with quantity 2 gives 3960.
    /// </summary>
    public decimal Subtotal => UnitPrice * Quantity;
}
