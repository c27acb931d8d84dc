using System.Text.RegularExpressions;
using System.Web;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// Scrapes order history from the member pages. Login is detected by page text and the list is
/// paged by page number.
/// </summary>
public class BicCameraScrapingService : IWebScrapingService
{
    public ShopType ShopType => ShopType.BicCamera;
    public string LoginUrl => "https://www.biccamera.com/bc/member/CSfLogin.jsp";

    /// <summary>
    /// Pages start at 1, and the year goes into filterDm, so each year is paged on its own.
    /// </summary>
    public string GetOrderListUrl(int year, int page = 1)
        => $"https://www.biccamera.com/bc/member/MemOrderHistory.jsp?p={page}&filterDm={year}&filterRs=ALL&filterTp=ALL&#history";

    // IWebScrapingService requires string GetOrderListUrl(int year, int startIndex)
    // BicCamera uses page numbers so we convert startIndex to page
    string IWebScrapingService.GetOrderListUrl(int year, int startIndex)
        => GetOrderListUrl(year, startIndex + 1);
    public string GetOrderDetailUrl(string orderId)
        => $"https://www.biccamera.com/bc/member/MemBcOrderHistoryDtl.jsp?ordno={orderId}";

    // Compatibility helpers
    public bool IsLoginPage(string html) => html.Contains("パスワード") && html.Contains("ログイン");
    public bool IsPasswordPage(string html) => false; // BicCamera doesn't use wallet password
    /// <summary>
    /// As in ParseOrderListHtml, the link text and an anchor have to be on the same line.
    /// </summary>
    public bool HasNextPage(string html) => html.Split('\n').Any(l => l.Contains("次へ") && l.Contains("<a href="));

    // Stub methods
    public Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate)
        => Task.FromResult(new List<OrderItem>());

    public Task<OrderItem> ParseOrderDetailAsync(string html, OrderItem item)
        => Task.FromResult(item);

    /// <summary>
    /// Parse BicCamera order list HTML.
    /// Sets hasMore=true when next-page link is detected.
    /// </summary>
    public List<OrderItem> ParseOrderListHtml(string html, DateTime fromDate, DateTime toDate, out bool hasMore)
    {
        var orderItems = new List<OrderItem>();
        hasMore = false;

        // The 1900 value means no order date has been read yet. It falls before any real fromDate,
        // so items seen before a date line are treated as out of range and dropped.
        DateTime orderDate = new(1900, 1, 1);
        string itemImage = "", itemUrl = "", productName = "";
        string currentOrderId = "";
        // This holds the store name from the 購入店舗 row. It is also reused later as the payment
        // method text.
        string storeName = "";
        decimal BilledAmount = 0;
        // Used to give BilledAmount only to the first item of each order, because later items
        // carry the same order id.
        string previousOrderId = "";
        // true = no next page found (last page); false = next page exists
        bool lastPageDetected = true;

        var reader = new System.IO.StringReader(html);
        string? line;

        // Parsing works line by line, so each label has to sit on the line just before its <dd>
        // value.
        while ((line = reader.ReadLine()) != null)
        {
            // Next page link detection
            if (line.Contains("次へ") && line.Contains("<a href="))
            {
                lastPageDetected = false; // Found next page link -> not the last page
                // Only this line is skipped; the orders after the link on this page are still
                // parsed.
                continue;
            }

            // Order date
            if (line.ToLower().Contains("<dt>注文日</dt>"))
            {
                // This reads the next line, so the rest of this loop pass checks the <dd> line,
                // not the <dt> line.
                line = reader.ReadLine();
                if (line != null)
                {
                    var match = Regex.Match(line, @"<dd>(\d+)年(\d+)月(\d+)日", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        int y = int.Parse(match.Groups[1].Value);
                        int m = int.Parse(match.Groups[2].Value);
                        int d = int.Parse(match.Groups[3].Value);
                        orderDate = new DateTime(y, m, d);
                    }
                }
            }

            // Order ID
            if (line.ToLower().Contains("<dt>注文番号</dt>"))
            {
                line = reader.ReadLine();
                if (line != null)
                {
                    var match = Regex.Match(line, @"<dd>(\d+)</dd>", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        currentOrderId = match.Groups[1].Value;
                        storeName = ""; BilledAmount = 0; // nothing carries over from the previous order
                    }
                }
            }

            // Store
            if (line.ToLower().Contains("<dt>購入店舗</dt>"))
            {
                line = reader.ReadLine();
                if (line != null)
                {
                    var match = Regex.Match(line, @"<dd>([^<]*)</dd>", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        // An empty <dd> gives an empty string. That also turns off the
                        // payment-method branch further down.
                        storeName = match.Groups[1].Value;
                        // If not "ビックカメラ.com", read the payment total of this order
                        if (!storeName.Contains("ビックカメラ.com"))
                        {
                            // Search ahead for <dt>お支払い総額</dt> within 20 lines
                            int lookAhead = 0;
                            // The look-ahead reads a copy of the rest of the page, so the labels
                            // inside it, such as 現在の状況 or an item row, are still seen below.
                            var rest = reader.ReadToEnd();
                            reader = new System.IO.StringReader(rest);
                            using var ahead = new System.IO.StringReader(rest);
                            string? next;
                            while (lookAhead < 20 && (next = ahead.ReadLine()) != null)
                            {
                                if (next.Contains("<dt>お支払い総額</dt>"))
                                {
                                    next = ahead.ReadLine();
                                    if (next != null)
                                    {
                                        var totalMatch = Regex.Match(next, @"([,\d]+)円");
                                        if (totalMatch.Success)
                                        {
                                            // A failed parse leaves BilledAmount at 0, as does a
                                            // missing total line (it is reset at each 注文番号).
                                            decimal.TryParse(totalMatch.Groups[1].Value.Replace(",", ""), out BilledAmount);
                                        }
                                    }
                                    break;
                                }
                                lookAhead++;
                            }
                        }
                    }
                }
            }

            // Cancellation check: <dt>現在の状況</dt> ... <dd>...キャンセル...</dd>
            if (line.ToLower().Contains("<dt>現在の状況</dt>"))
            {
                line = reader.ReadLine();
                if (line != null)
                {
                    var match = Regex.Match(line, @"<dd>([^<]*)</dd>", RegexOptions.IgnoreCase);
                    if (match.Success && match.Groups[1].Value.Contains("キャンセル"))
                    {
                        // Clearing the order id makes the item block below skip every row until
                        // the next 注文番号 line.
                        currentOrderId = ""; // Cancel this order
                    }
                }
            }

            // Item name
            if (!string.IsNullOrEmpty(currentOrderId))
            {
                var nameMatch = Regex.Match(line, @"data-item-name=""([^""]+)""\s+data-item", RegexOptions.IgnoreCase);
                if (nameMatch.Success)
                {
                    productName = HttpUtility.HtmlDecode(nameMatch.Groups[1].Value);
                }

                // Item URL
                var urlMatch = Regex.Match(line, @"https://www\.biccamera\.com/bc/item/(\d+)/");
                if (urlMatch.Success)
                {
                    itemUrl = $"https://www.biccamera.com/bc/item/{urlMatch.Groups[1].Value}/";
                }

                // Item image
                var imgMatch = Regex.Match(line, @"src=""(https://image\.biccamera\.com/img/[^""]+)""");
                if (imgMatch.Success)
                {
                    itemImage = HttpUtility.HtmlDecode(imgMatch.Groups[1].Value);
                }

                // If date not in range, discard the collected item data
                if (orderDate < fromDate || orderDate > toDate)
                {
                    itemImage = "";
                    itemUrl = "";
                    productName = "";
                    orderDate = new DateTime(1900, 1, 1);
                }
                else if (!string.IsNullOrEmpty(productName) && !string.IsNullOrEmpty(itemImage))
                {
                    var orderItem = new OrderItem
                    {
                        OrderId = currentOrderId,
                        OrderDate = orderDate,
                        ProductName = productName,
                        ImageUrl = itemImage,
                        ItemUrl = itemUrl
                    };

                    // Only non-.com orders get a payment method here, taken from the store name
                    // with the ビックカメラ prefix removed.
                    if (!storeName.Contains("ビックカメラ.com") && !string.IsNullOrEmpty(storeName))
                    {
                        orderItem.PaymentMethod = storeName.Replace("ビックカメラ", "").Trim();
                        // Billed amount is set only on the first item of an order
                        if (previousOrderId != currentOrderId)
                        {
                             orderItem.BilledAmount = BilledAmount;
                        }
                    }
                    orderItems.Add(orderItem);
                    previousOrderId = currentOrderId;

                    // Reset slot-specific variables right after adding the item
                    itemImage = "";
                    itemUrl = "";
                    productName = "";
                }
            }
        }

        // hasMore is true when a next-page link was found anywhere on the page.
        hasMore = !lastPageDetected;
        return orderItems;
    }

    /// <summary>
    /// Parse detail page HTML entirely in C# — no WebView2 DOM eval needed.
    /// Matches items by line order; expects detail rows in the same order as list rows.
    /// </summary>
    public void ParseOrderDetailHtml(
        string html,
        List<OrderItem> items,
        string orderId)
    {
        // Items belonging to this order
        var targetItems = items.Where(i => i.OrderId == orderId).ToList();
        // Nothing is parsed unless the list pass already produced items for this order id.
        if (!targetItems.Any()) return;

        // Error page: the order history is no longer available
        if (html.Contains("画面遷移に異常がありました"))
        {
             // Every item of the order gets this message in place of a payment method, and no
             // amounts are set.
             foreach (var item in targetItems) item.PaymentMethod = "ご指定の注文履歴が削除されています。";
             return;
        }

        int itemIndex = 0;
        // CalcTotal of -1 means a price has been read but its 小計 line has not yet been seen.
        decimal UnitPrice = 0, Quantity = 0, CalcTotal = 0;
        decimal ProductsTotal = 0, ShippingFee = 0, UsedPoints = 0, BilledAmount = 0;
        string paymentMethod = "";
        DateTime shippedDate = new(1900, 1, 1);
        // The price and total checks below run only after the 注文番号 table cell has been read.
        string confirmedOrderId = "";

        using var reader = new StringReader(html);
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            if (line.Contains("注文番号"))
            {
                // Looks for the order number within the next 7 lines. The loop changes line, so
                // the checks below test whichever line it stopped on.
                for (int i = 0; i < 7 && (line = reader.ReadLine()) != null; i++)
                {
                    var m = Regex.Match(line, @">(\d+)</td>", RegexOptions.IgnoreCase);
                    if (m.Success) 
                    {
                        confirmedOrderId = m.Groups[1].Value;
                        break;
                    }
                }
            }
            if (line.Contains("出荷完了日時"))
            {
                for (int i = 0; i < 10 && (line = reader.ReadLine()) != null; i++)
                {
                    var m = Regex.Match(line, @"(\d+)年(\d+)月(\d+)日");
                    if (m.Success)
                    {
                        int y = int.Parse(m.Groups[1].Value), mo = int.Parse(m.Groups[2].Value), d = int.Parse(m.Groups[3].Value);
                        shippedDate = new DateTime(y, mo, d);
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(confirmedOrderId))
            {
                // Payment method
                if (line.Contains("お支払い方法"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"bcs_w70p"">([^<]+)</td>");
                        if (m.Success)
                        {
                            paymentMethod = m.Groups[1].Value;
                            break;
                        }
                    }
                }

                // 販売価格
                if (line.Contains("販売価格"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)円");
                        if (m.Success)
                        {
                            decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out UnitPrice);
                            // Setting -1 here stops the assign step below from firing on this
                            // line. It waits for the matching 小計.
                            CalcTotal = -1;
                            break;
                        }
                    }
                }

                // 数量
                if (line.Contains("数量") && line.Contains("<dt>"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"<dd>(\d+)</dd>");
                        // Both the <dt> and the label are required, because 数量 alone also appears
                        // in other text on the page.
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value, out Quantity); break; }
                    }
                }

                // 小計 (calc total for verification)
                if (line.Contains("<dt>小計"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)円");
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out CalcTotal); break; }
                    }
                }

                // Assign UnitPrice and Quantity to this item 
                if (CalcTotal != -1 && CalcTotal > 0)
                {
                    if (itemIndex < targetItems.Count)
                    {
                        var target = targetItems[itemIndex];
                        // Only overwrite if PaymentMethod is empty or it is a store name
                        if (string.IsNullOrEmpty(target.PaymentMethod) || target.PaymentMethod.Contains("ビックカメラ"))
                        {
                            target.UnitPrice = UnitPrice;
                            // Quantity is parsed only from whole digits, so the cast to int does
                            // not drop a fraction.
                            target.Quantity = (int)Quantity;
                        }
                        itemIndex++;
                    }
                    CalcTotal = -1;
                }

                // 商品小計 (product subtotal)
                if (line.Contains("<dt>商品小計"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)円");
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out ProductsTotal); break; }
                    }
                }

                // 送料 (shipping)
                if (line.Contains("<dt>送料"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        // 無料 means free shipping and is stored as 0 without any regex match.
                        if (line.Contains("無料")) { ShippingFee = 0; break; }
                        var m = Regex.Match(line, @"([,\d]+)円");
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out ShippingFee); break; }
                    }
                }

                // ポイント (used points)
                if (line.Contains("<dt>ご利用ポイント"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)ポイント");
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out UsedPoints); break; }
                    }
                }

                // お支払い金額合計 (total billed amount)
                if (line.Contains("<dt>お支払い金額合計"))
                {
                    for (int i = 0; i < 2 && (line = reader.ReadLine()) != null; i++)
                    {
                        var m = Regex.Match(line, @"([,\d]+)円");
                        if (m.Success) { decimal.TryParse(m.Groups[1].Value.Replace(",", ""), out BilledAmount); break; }
                    }
                }

                // Terminal marker: this is the last section of the detail page
                if (line.Contains("配送状況の確認について"))
                {
                    if (targetItems.Any())
                    {
                        var firstItem = targetItems.First();
                        // Only overwrite if paymentMethod is empty or it is a store name
                        if (string.IsNullOrEmpty(firstItem.PaymentMethod) || firstItem.PaymentMethod.Contains("ビックカメラ"))
                        {
                             firstItem.ShippingFee = ShippingFee;
                             firstItem.BilledAmount = BilledAmount;
                             firstItem.UsedPoints = UsedPoints;
                             firstItem.PaymentMethod = paymentMethod;
                             // BillingDate always takes the order date. The shipping date is set
                             // only if a 出荷完了日時 date was actually found.
                             firstItem.BillingDate = firstItem.OrderDate;
                             if (shippedDate != new DateTime(1900, 1, 1))
                             {
                                 firstItem.ShippingDate = shippedDate;
                             }
                        }
                    }
                    // Returning here ignores everything after the marker. If the marker is
                    // missing, no order-level fields are written.
                    return;
                }
            }
        }
    }

}
