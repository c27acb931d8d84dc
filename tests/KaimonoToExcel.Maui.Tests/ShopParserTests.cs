/*
 * Runs each shop's HTML parser on saved pages copied beside the test assembly. The period runs
 * from October 1 to November 30. Each test parses a list page first, checking which orders fall
 * inside the period. It then fills or builds the item rows from a detail page and checks the
 * amounts and payment details.
 */
using KaimonoToExcel.Maui.Services;

namespace KaimonoToExcel.Maui.Tests;

// Each list page holds two orders inside the period and a third, older one outside it (the BicCamera page also a cancelled store order).
public class ShopParserTests
{
    static readonly DateTime From = new(2025, 10, 1), To = new(2025, 11, 30);
    /// <summary>
    /// Pages are read from the pages folder next to the test binaries.
    /// </summary>
    static string Page(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pages", name));

    [Fact]
    public void BicCamera()
    {
        var s = new BicCameraScrapingService();
        var items = s.ParseOrderListHtml(Page("bic-list.html"), From, To, out var more);
        Assert.False(more);
        Assert.Equal(["1001", "1001", "1002"], items.Select(i => i.OrderId));
        Assert.Equal(["USB & LAN Cable", "Battery", "Kettle"], items.Select(i => i.ProductName));
        // The store order is expected to carry the store name as its payment method.
        Assert.Equal(("有楽町店", 5500m), (items[2].PaymentMethod, items[2].BilledAmount));
        // Adding a 次へ link in front of the same page must set the more-pages flag without changing
        // the parsed items.
        var paged = s.ParseOrderListHtml("<a href=\"?p=2\">次へ</a>\n" + Page("bic-list.html"), From, To, out more);
        Assert.True(more);
        Assert.Equal(items.Select(i => i.ProductName), paged.Select(i => i.ProductName));

        // Only rows whose OrderId is 1001 are expected to be filled from this detail page.
        s.ParseOrderDetailHtml(Page("bic-detail.html"), items, "1001");
        Assert.Equal((1000m, 2, 500m, 1), (items[0].UnitPrice, items[0].Quantity, items[1].UnitPrice, items[1].Quantity));
        // Only the total billed across both rows of the order is checked, not how it is split
        // between them.
        Assert.Equal(2400m, items[0].BilledAmount + items[1].BilledAmount);
        Assert.Equal(("クレジットカード", 100m, new DateTime(2025, 11, 5)), (items[0].PaymentMethod, items[0].UsedPoints, items[0].ShippingDate));
    }

    [Fact]
    public async Task DShopping()
    {
        var s = new DShoppingScrapingService();
        var (list, hasNext) = s.ParseOrderListHtml(Page("d-list.html"), From, To);
        Assert.False(hasNext);
        Assert.Equal(["D100", "D200"], list.Select(i => i.OrderId));

        // The detail parser receives the order's single list row and is expected to grow the list
        // to two product rows.
        var order = new List<Models.OrderItem> { list[0] };
        s.ParseOrderDetailHtml(Page("d-detail.html"), order);
        Assert.Equal(["お茶 2L", "水"], order.Select(i => i.ProductName));
        Assert.Equal((1200m, 2, new DateTime(2025, 11, 10)), (order[0].UnitPrice, order[0].Quantity, order[0].OrderDate));
        var last = order[1];
        Assert.Equal((500m, 100m, 200m, 2900m, "クレジットカード"), (last.ShippingFee, last.UsedPoints, last.Discount, last.BilledAmount, last.PaymentMethod));
        // Order-level amounts sit on the last row, so the first row's BilledAmount stays 0.
        Assert.Equal(0m, order[0].BilledAmount);
        // An error page given to the async detail parse with a null argument is expected to yield
        // null.
        Assert.Null(await s.ParseOrderDetailAsync("<p>画面遷移に異常がありました</p>", null));
    }

    [Fact]
    public void TowerRecords()
    {
        var orders = new TowerRecordsScrapingService().ParseOrderListHtml(Page("tower-list.html"), From, To);
        Assert.Equal(["T100", "S200"], orders.Select(o => o.OrderId));
        var web = orders[0];
        // A web order keeps its products in a nested list, unlike the flat item rows of the other
        // shops.
        Assert.Equal((false, 3300m, 300m, 50m, "クレジットカード"), (web.IsStore, web.TotalAmount, web.ShippingFee, web.PointsUsed, web.PaymentMethod));
        var cd = Assert.Single(web.Products);
        Assert.Equal(("CD & DVD", 1500m, 2, "https://tower.jp/item/1"), (cd.ProductName, cd.UnitPrice, cd.Quantity, cd.ItemUrl));
        var store = orders[1];
        Assert.Equal((true, 2000m, "渋谷店", new DateTime(2025, 10, 5)), (store.IsStore, store.TotalAmount, store.PaymentMethod, store.OrderDate));
        // A store order's product gets unit price 0 and quantity 1.
        Assert.Equal((0m, 1), (store.Products[0].UnitPrice, store.Products[0].Quantity));
    }

    [Fact]
    public void YahooShopping()
    {
        var s = new YahooShoppingScrapingService();
        // The total count includes the order outside the period, so it is 3 while the list below
        // holds only 2 orders.
        Assert.Equal(3, s.ParseTotalCount(Page("yahoo-list.html")));
        var list = s.ParseOrderListHtml(Page("yahoo-list.html"), From, To);
        // The order id is built from the store id and order number. StoreId and Oid are kept
        // separately for the detail lookup.
        Assert.Equal(["store-a-10001", "store-b-20002"], list.Select(o => o.OrderId));
        Assert.Equal(("store-a", "oid-1"), (list[0].StoreId, list[0].Oid));

        // The Yahoo detail parser returns its own result object rather than filling list rows.
        var d = s.ParseOrderDetailHtml(Page("yahoo-detail.html"), list[0].OrderId);
        Assert.Equal(["タオル, 2枚組", "石鹸 & ケース"], d.Items.Select(i => i.ProductName));
        Assert.Equal((2560m, 500m), (d.Items[0].Subtotal, d.Items[1].Subtotal));
        Assert.Equal((300m, 100m, 3260m, "1234", false), (d.ShippingFee, d.UsedPoints, d.TotalAmount, d.CardLast4, d.IsCancelled));
    }

    [Fact]
    public void Yodobashi()
    {
        var s = new YodobashiScrapingService();
        var items = s.ParseOrderListHtml(Page("yodo-list.html"), From, To, out var more);
        Assert.False(more);
        Assert.Equal(["ノートPC 15インチ", "マウス", "電池"], items.Select(i => i.ProductName));
        Assert.Equal(["1234567890", "1234567890", "2234567890"], items.Select(i => i.OrderId));
        Assert.Equal("https://www.yodobashi.com/product/100/index.html", items[0].ItemUrl);

        // Filling order 1234567890 must leave the third row, which belongs to another order,
        // untouched: its unit price stays 0 and its payment method stays an empty string.
        s.ParseOrderDetailHtml(Page("yodo-detail.html"), items, "1234567890");
        Assert.Equal((100000m, 1, 2000m, 2), (items[0].UnitPrice, items[0].Quantity, items[1].UnitPrice, items[1].Quantity));
        // Billed amounts and used points are checked only as sums over the order's two rows.
        Assert.Equal((103000m, 1000m), (items[0].BilledAmount + items[1].BilledAmount, items[0].UsedPoints + items[1].UsedPoints));
        Assert.All(items.Take(2), i => Assert.Equal(("クレジットカード", new DateTime(2025, 11, 16)), (i.PaymentMethod, i.BillingDate)));
        Assert.Equal((0m, ""), (items[2].UnitPrice, items[2].PaymentMethod));
    }
}
