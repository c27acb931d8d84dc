/*
 * Runs three shops over the shared From–To period and compares whole rows, built as arrays of
 * cells fetched by column name, against expected values. It then checks num請求金額 as the sum of the
 * 請求金額 column. In these tests an order with several items spreads over rows that repeat its date,
 * number and payment method. Only the first of those rows carries the order's 配送料_手数料 or 利用ポイント
 * and its 請求金額.
 */
using System;
using System.Linq;
using Xunit;

namespace KaimonoToExcel.Tests
{
    // モノタロウ, ヨドバシ.com and ラクマ: each run walks two list pages and the detail pages of the orders in
    // the period (2024/01/10 - 2024/12/20); one order of each shop lies before it.
    public class ShopTests12
    {
        static readonly DateTime From = new DateTime(2024, 1, 10), To = new DateTime(2024, 12, 20);

        /// <summary>
        /// Reads the given columns of one row in the order given, so the result lines up with an
        /// expected array.
        /// </summary>
        static string[] Row(MainWindow window, int row, params string[] columns) => columns.Select(c => window.Cell(c, row)).ToArray();

        [Fact]
        public void MonotaroReadsTheListPagesThenEachOrdersItems()
        {
            using (var window = new MainWindow())
            {
                window.Run("モノタロウ", "https://www.monotaro.com/order-history/", From, To);
                string[] columns = { "注文日", "注文番号", "商品名", "単価", "数量", "小計", "配送料_手数料", "請求金額", "支払方法" };
                Assert.Equal(4, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal(new[] { "2024/03/15", "240315000003", "結束バンド", "300", "3", "900", "500", "1400", "代金引換" }, Row(window, 0, columns));
                // A cancelled order keeps its date and number, leaves every amount empty and shows
                // ×キャンセル× as payment, so it adds nothing to the total.
                Assert.Equal(new[] { "2024/06/03", "240603000002", "", "", "", "", "", "", "×キャンセル×" }, Row(window, 1, columns));
                // 5460 = 1960 + 3500 for the two items plus 0 配送料_手数料; row 3 holds the second
                // item.
                Assert.Equal(new[] { "2024/11/20", "241120000001", "軍手 10双組", "980", "2", "1960", "0", "5460", "クレジットカード" }, Row(window, 2, columns));
                Assert.Equal(new[] { "2024/11/20", "241120000001", "安全靴", "3500", "1", "3500", "", "", "クレジットカード" }, Row(window, 3, columns));
                // 6,860 = 1400 + 5460; the cancelled row's empty 請求金額 counts as nothing.
                Assert.Equal("6,860", MainWindow.Ui(() => window.Find<System.Windows.Forms.Control>("num請求金額").Text));
            }
        }

        [Fact]
        public void YodobashiSearchesAllPeriodsPagesOnThenOpensEachOrderFromTheIndex()
        {
            using (var window = new MainWindow())
            {
                window.Run("ヨドバシ.com", "https://order.yodobashi.com/yc/orderhistory/index.html", From, To);
                string[] columns = { "注文日", "注文番号", "商品名", "単価", "数量", "小計", "利用ポイント", "請求金額", "支払方法" };
                Assert.Equal(4, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal(new[] { "2024/02/01", "3333333333", "マウス", "1500", "1", "1500", "", "1500", "クレジットカード" }, Row(window, 0, columns));
                Assert.Equal(new[] { "2024/08/10", "2222222222", "電気ケトル", "4980", "1", "4980", "", "4980", "代金引換" }, Row(window, 1, columns));
                // 2080 = 980 + 1300 less the 200 利用ポイント.
                Assert.Equal(new[] { "2024/11/02", "1111111111", "USBケーブル 1m", "980", "1", "980", "200", "2080", "クレジットカード" }, Row(window, 2, columns));
                Assert.Equal(new[] { "2024/11/02", "1111111111", "単3形電池 8本", "650", "2", "1300", "", "", "クレジットカード" }, Row(window, 3, columns));
                // ItemUrl is checked apart from the row array; for row 0 it holds a product page
                // URL.
                Assert.Equal("https://www.yodobashi.com/product/100000000004/index.html", window.Cell("ItemUrl", 0));
                // 8,560 = 1500 + 4980 + 2080.
                Assert.Equal("8,560", MainWindow.Ui(() => window.Find<System.Windows.Forms.Control>("num請求金額").Text));
            }
        }

        [Fact]
        public void RakumaReadsThePurchasedPagesThenEachPurchasesDetailOrReceipt()
        {
            using (var window = new MainWindow())
            {
                window.Run("ラクマ", "https://fril.jp/buy", From, To);
                string[] columns = { "注文日", "注文番号", "商品名", "単価", "数量", "小計", "配送料_手数料", "請求金額", "支払方法", "出品者" };
                // Rows here come newest first, while the other two tests get theirs oldest first.
                Assert.Equal(3, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal(new[] { "2024/12/01", "100001", "ニットカーディガン", "2800", "1", "2800", "0", "2800", "クレジットカード", "hanako" }, Row(window, 0, columns));
                // 1410 = 1200 plus 210 配送料_手数料.
                Assert.Equal(new[] { "2024/09/15", "100002", "文庫本 5冊セット", "1200", "1", "1200", "210", "1410", "楽天ペイ", "books_taro" }, Row(window, 1, columns));
                Assert.Equal(new[] { "2024/04/04", "100003", "スニーカー", "5000", "1", "5000", "0", "5000", "コンビニ払い", "shoes_k" }, Row(window, 2, columns));
                // 9,210 = 2800 + 1410 + 5000.
                Assert.Equal("9,210", MainWindow.Ui(() => window.Find<System.Windows.Forms.Control>("num請求金額").Text));
            }
        }
    }
}
