/*
 * Extracts shipped Tower Records orders from an already fetched order-list page, using string
 * splitting and regular expressions. ParseOrderListHtml cuts the page into delivery blocks and
 * keeps only the blocks marked as shipped. It reads header fields one way for in-store purchases
 * and another way for online orders, then reads the shared point and coupon rows. It then hands
 * each block to ParseProducts, which fills that order's product list. An order is returned only
 * when its parsed date falls inside the inclusive range.
 */
using System.Text.RegularExpressions;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

public class TowerRecordsScrapingService : IWebScrapingService
{
    public ShopType ShopType => ShopType.TowerRecords;
    public string LoginUrl => "https://tower.jp/login";
    public string OrderHistoryUrl => "https://tower.jp/ec/Customer/OrderList";

    /// <summary>
    /// The year and start index are ignored, so every request goes to the same order-list address;
    /// with HasNextPage returning false, the history is read as a single page.
    /// </summary>
    public string GetOrderListUrl(int year, int startIndex) => OrderHistoryUrl;
    public string GetOrderDetailUrl(string orderId) => "";

    /// <summary>
    /// The page counts as a login page when it contains either the login prompt text or a heading
    /// that ends in the login word.
    /// </summary>
    public bool IsLoginPage(string html)
    {
        // ログインが必要かどうかを判定する文言
        return html.Contains("ログインしてください") || html.Contains("ログイン</h1>");
    }

    public bool IsPasswordPage(string html) => false;
    public bool HasNextPage(string html) => false;

    public Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate)
    {
        return Task.FromResult(new List<OrderItem>());
    }

    public Task<OrderItem> ParseOrderDetailAsync(string html, OrderItem item)
    {
        return Task.FromResult(item);
    }

    /// <summary>
    /// Returns an empty list for null or empty input. If any step throws, the exception is caught
    /// and discarded, and the orders collected up to that point are returned.
    /// </summary>
    public List<TowerRecordsOrder> ParseOrderListHtml(string html, DateTime fromDate, DateTime toDate)
    {
        var orders = new List<TowerRecordsOrder>();
        if (string.IsNullOrEmpty(html)) return orders;

        try
        {
            // 配送ブロックで分割
            var blocks = html.Split(new[] { "<div class=\"deliveryBox\">" }, StringSplitOptions.None);
            // 先頭の不要な部分を除外し、適切なブロックを取得
            var deliveryBlocks = new List<string>();
            for (int k = 1; k < blocks.Length; k++)
            {
                var block = blocks[k];
                var nextDiv = block.IndexOf("<div class=\"deliveryBox\">");
                if (nextDiv > 0) block = block.Substring(0, nextDiv);
                deliveryBlocks.Add(block);
            }

            int shippedCount = 0;
            System.Text.StringBuilder debugLines = new System.Text.StringBuilder();
            debugLines.AppendLine($"[TowerRecords] 分割ブロック数: {deliveryBlocks.Count}");
            foreach (var b in deliveryBlocks)
            {
                if (b.Contains("出荷しました"))
                {
                    shippedCount++;
                }
                // デバッグ出力
                var debugContent = b.Length > 200 ? b.Substring(0, 200) : b;
                debugLines.AppendLine($"[TowerRecords] ブロック内容: {debugContent}...");
                var statusMatch = System.Text.RegularExpressions.Regex.Match(b, "<span class=\"deliverySt\">([^<]*)</span>");
                if (statusMatch.Success)
                {
                    debugLines.AppendLine($"[TowerRecords] 出荷ステータス: {statusMatch.Groups[1].Value}");
                }
            }
            debugLines.AppendLine($"[TowerRecords] 出荷しました含むブロック数: {shippedCount}");

            // A block without the shipped status text produces no order.
            foreach (var b in deliveryBlocks)
            {
                if (b.Contains("出荷しました"))
                {
                    var order = new TowerRecordsOrder();
                    // A block counts as a store purchase when it contains the "purchased at"
                    // phrase; the payment regex below reads the text before that phrase from the
                    // status span.
                    order.IsStore = b.Contains("にて購入");

                    // 1. 実店舗の場合
                    if (order.IsStore)
                    {
                        // Reads the number, purchase date, quantity and payment total from one
                        // table in that order. If any one label is missing, the whole match fails
                        // and the order keeps its defaults, including the default date that the
                        // range check later rejects.
                        var storeMatch = Regex.Match(b, @"<td class=""ttl"">No\.</td><td>：(.*?)</td>.*?<td class=""ttl"">購入日</td><td>：(.*?)</td>.*?<td class=""ttl"">数量</td><td>：(.*?)点</td>.*?<td class=""ttl"">支払合計</td><td>：￥(.*?)</td>", RegexOptions.Singleline);
                        if (storeMatch.Success)
                        {
                            order.OrderId = storeMatch.Groups[1].Value.Trim();
                            if (DateTime.TryParse(storeMatch.Groups[2].Value.Trim(), out var date)) order.OrderDate = date;
                            // Commas are stripped before parsing, so "1,650" becomes 1650.
                            if (decimal.TryParse(storeMatch.Groups[4].Value.Replace(",", ""), out var total)) order.TotalAmount = total;
                        }

                        var paymentMatch = Regex.Match(b, @"<span class=""deliverySt"">(.*?) にて購入</span>", RegexOptions.Singleline);
                        if (paymentMatch.Success) order.PaymentMethod = paymentMatch.Groups[1].Value.Trim();
                    }
                    else // 2. EC注文の場合
                    {
                        // 注文番号と注文日を取得
                        var orderIdMatch = Regex.Match(b, @"<td class=""ttl"">注文番号</td><td>：(.*?)(?:<span|</td>)", RegexOptions.Singleline);
                        // The lazy capture stops at a following span or at the cell end, so any
                        // markup after the number inside the cell is kept out of the ID.
                        if (orderIdMatch.Success) order.OrderId = orderIdMatch.Groups[1].Value.Trim();

                        var orderDateMatch = Regex.Match(b, @"<td class=""ttl"">注文日</td><td>：(.*?)</td>", RegexOptions.Singleline);
                        if (orderDateMatch.Success && DateTime.TryParse(orderDateMatch.Groups[1].Value.Trim(), out var date)) order.OrderDate = date;

                        // 合計金額
                        var totalMatch = Regex.Match(b, @"<td class=""ttl"">(注文合計|支払合計)</td><td[^>]*>：?￥?([\d,]+)</td>", RegexOptions.Singleline);
                        // Accepts either total label, an optional colon and yen sign, and then
                        // only digits and commas; a cell reading "：￥3,300" gives group 2 "3,300"
                        // and a total of 3300.
                        if (totalMatch.Success && decimal.TryParse(totalMatch.Groups[2].Value.Replace(",", ""), out var total)) order.TotalAmount = total;

                        // 支払方法
                        var payMatch = Regex.Match(b, @"<td class=""ttl"">お支払い</td><td class=""flexCentered"">：(.*?)</td>", RegexOptions.Singleline);
                        if (payMatch.Success) order.PaymentMethod = payMatch.Groups[1].Value.Trim();

                        // 送料
                        var shippingMatch = Regex.Match(b, @"<td class=""ttl"">送料</td><td class=""result"">￥(.*?)</td>", RegexOptions.Singleline);
                        if (shippingMatch.Success && decimal.TryParse(shippingMatch.Groups[1].Value.Replace(",", ""), out var shipping)) order.ShippingFee = shipping;

                        // 別途手数料
                        var feeMatch = Regex.Match(b, @"<td class=""ttl"">別途手数料</td><td class=""result"">￥(.*?)</td>", RegexOptions.Singleline);
                        // Shipping and the separate fee stay zero when their rows are absent.
                        if (feeMatch.Success && decimal.TryParse(feeMatch.Groups[1].Value.Replace(",", ""), out var fee)) order.Fee = fee;
                    }

                    // ポイント利用（実店舗・EC共通）
                    var pointMatch = Regex.Match(b, @"<td class=""ttl"">ポイント利用</td><td class=""result"">(.*?)pt</td>", RegexOptions.Singleline);
                    // The points row is read for both store and online orders; its text ends in
                    // pt, so "1,200pt" gives 1200.
                    if (pointMatch.Success && decimal.TryParse(pointMatch.Groups[1].Value.Replace(",", ""), out var points)) order.PointsUsed = points;

                    // クーポン・割引分（実店舗・EC共通）
                    var couponMatch = Regex.Match(b, @"<td class=""ttl"">クーポン・割引分</td><td class=""result"">￥(.*?)</td>", RegexOptions.Singleline);
                    if (couponMatch.Success && decimal.TryParse(couponMatch.Groups[1].Value.Replace(",", ""), out var coupon)) order.CouponUsed = coupon;

                    // 商品解析
                    ParseProducts(b, order);


                    // Both ends of the range are inclusive and whole timestamps are compared, so
                    // an order on the same day as toDate but later in the day is left out. An
                    // unparsed date stays DateTime.MinValue and fails any later fromDate.
                    if (order.OrderDate >= fromDate && order.OrderDate <= toDate)
                    {
                        orders.Add(order);
                    }
                }
            }
        }
        catch (Exception) { }

        return orders;
    }

    /// <summary>
    /// Fills order.Products from the item area of one delivery block, and returns without adding
    /// anything when the item area pattern finds nothing.
    /// </summary>
    private void ParseProducts(string orderHtml, TowerRecordsOrder order)
    {
        // The lazy capture ends at the first closing div that is followed, after optional
        // whitespace, by the right-column div, so earlier nested closing divs stay inside the item
        // area.
        var itemAreaMatch = Regex.Match(orderHtml, @"<div class=""deliveryItemArea"">(.*?)</div>\s*<div class=""deliveryRightClm"">", RegexOptions.Singleline);
        if (!itemAreaMatch.Success) return;

        var itemHtml = itemAreaMatch.Groups[1].Value;
        // 商品ブロックを分割（<div class="deliveryItemBox">以降から <p class="customersVoice"> または <p class="pDetail"> までマッチ）
        var itemBoxMatches = Regex.Matches(itemHtml, @"<div class=""deliveryItemBox"">.*?<p class=""customersVoice"">.*?</p></div>", RegexOptions.Singleline);
        // The pattern without the customer-voice paragraph is tried only when the first pattern
        // finds no box at all.
        if (itemBoxMatches.Count == 0)
        {
            itemBoxMatches = Regex.Matches(itemHtml, @"<div class=""deliveryItemBox"">.*?<p class=""pDetail"">.*?</p>.*?</div>", RegexOptions.Singleline);
        }

        foreach (Match itemBox in itemBoxMatches)
        {
            var itemBoxHtml = itemBox.Value;
            var product = new TowerRecordsProduct();

            // 商品名
            var nameMatch = Regex.Match(itemBoxHtml, @"<p class=""title""><a.*?>(.*?)</a></p>", RegexOptions.Singleline);
            if (nameMatch.Success)
            {
                // Titles are HTML-decoded, so "&amp;" shows as "&" in the sheet.
                product.ProductName = System.Web.HttpUtility.HtmlDecode(nameMatch.Groups[1].Value.Trim());
            }

            // 単価と数量
            var priceMatch = Regex.Match(itemBoxHtml, @"<p class=""pDetail"">￥([,\d]+)　数量：(\d+)</p>", RegexOptions.Singleline);
            if (priceMatch.Success)
            {
                if (decimal.TryParse(priceMatch.Groups[1].Value.Replace(",", ""), out var price)) product.UnitPrice = price;
                if (int.TryParse(priceMatch.Groups[2].Value, out var quantity)) product.Quantity = quantity;
            }
            else
            {
                // 実店舗などで価格が0円表示の場合
                var quantityMatch = Regex.Match(itemBoxHtml, @"<p class=""pDetail"">数量：(\d+)</p>", RegexOptions.Singleline);
                // When no price is shown, the unit price stays zero, and the quantity falls back
                // to 1 if the quantity-only line is absent or cannot be parsed.
                if (quantityMatch.Success && int.TryParse(quantityMatch.Groups[1].Value, out var quantity)) 
                    product.Quantity = quantity;
                else
                    product.Quantity = 1;
            }

            // 画像URL
            var imgMatch = Regex.Match(itemBoxHtml, @"<img src=""([^""]+)""", RegexOptions.Singleline);
            if (imgMatch.Success) product.ImageUrl = imgMatch.Groups[1].Value;

            // 商品URL
            var linkMatch = Regex.Match(itemBoxHtml, @"href=""(/item/[^""]+)""", RegexOptions.Singleline);
            // Only links under /item/ are taken, and the relative path is prefixed with the site
            // host.
            if (linkMatch.Success) product.ItemUrl = "https://tower.jp" + linkMatch.Groups[1].Value;

            // A box whose title was not found is dropped, so a nameless product never reaches the
            // order.
            if (!string.IsNullOrEmpty(product.ProductName))
            {
                order.Products.Add(product);
            }
        }
    }
}

/// <summary>
/// Holds the header values and products of one shipped delivery block. TotalAmount is the total
/// read from the page, not a sum of the products, and every money field stays zero when its row is
/// missing.
/// </summary>
public class TowerRecordsOrder
{
    public string OrderId { get; set; } = "";
    public DateTime OrderDate { get; set; }
    public bool IsStore { get; set; } // 実店舗かどうか
    public string PaymentMethod { get; set; } = "";
    public decimal TotalAmount { get; set; }
    public decimal ShippingFee { get; set; }
    public decimal Fee { get; set; } // 別途手数料
    public decimal PointsUsed { get; set; } // 利用ポイント
    public decimal CouponUsed { get; set; } // クーポン・割引分
    public List<TowerRecordsProduct> Products { get; set; } = new();
}

/// <summary>
/// UnitPrice stays zero when the item box shows only a quantity.
/// </summary>
public class TowerRecordsProduct
{
    public string ProductName { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public int Quantity { get; set; } = 1;
    public string ImageUrl { get; set; } = "";
    public string ItemUrl { get; set; } = "";
}
