/*
 * Runs three shops and checks single cells and whole columns of the grid, fetched by name, plus
 * the billed total. The auction tests use a November that has already begun or passed: y is this
 * year from November on, otherwise last year. Expected dates are formed by DateTime.ToString, so
 * they follow the current culture's format.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    public class ShopTests9
    {
        /// <summary>
        /// Collects one column for every row; the row count is read once inside MainWindow.Ui, and
        /// each cell through window.Cell.
        /// </summary>
        static string[] Column(MainWindow window, string column) =>
            Enumerable.Range(0, MainWindow.Ui(() => window.Grid.Rows.Count)).Select(r => window.Cell(column, r)).ToArray();

        /// <summary>
        /// Returns num請求金額's text as shown, thousands separator included.
        /// </summary>
        static string Total(MainWindow window) => MainWindow.Ui(() => window.Find<Control>("num請求金額").Text);

        [Fact]
        public void YahooAuctionReadsTheWonListThenStatusPaymentTradeAndItemPages()
        {
            // The won list shows month/day only: a month after this one is last year's.
            int y = DateTime.Now.Month >= 11 ? DateTime.Now.Year : DateTime.Now.Year - 1;
            using (var window = new MainWindow())
            {
                window.Run("ヤフオク", "https://auctions.yahoo.co.jp/my/won", new DateTime(y, 11, 1), new DateTime(y, 11, 30), 240);
                Assert.Equal(new DateTime(y, 11, 25).ToString(), window.Cell("注文日", 0));
                Assert.Equal(new[] { "x100000001", "x100000002", "x100000003" }, Column(window, "注文番号"));
                Assert.Equal("木製ブックスタンド 2個組", window.Cell("商品名", 0));
                Assert.Equal("1500", window.Cell("単価", 0));
                Assert.Equal("木工ストア", window.Cell("出品者", 0));
                Assert.Equal("東京都千代田区1-1 山田太郎", window.Cell("発送先", 0));
                Assert.Equal("1500", window.Cell("小計", 0));
                Assert.Equal("2300", window.Cell("請求金額", 0));
                Assert.Equal("クレジットカード", window.Cell("支払方法", 0));
                Assert.Equal(new DateTime(y, 11, 26).ToString(), window.Cell("請求日", 0));
                Assert.Equal("PayPay残高", window.Cell("支払方法", 1));
                Assert.Equal("日本郵便", window.Cell("配送会社", 1));
                Assert.Equal("EJ123456789JP", window.Cell("追跡番号", 1));
                // The third item shows 支払いデータなし(1年超過) as payment yet still has ストア as carrier and
                // an image URL.
                Assert.Equal("支払いデータなし(1年超過)", window.Cell("支払方法", 2));
                Assert.Equal("ストア", window.Cell("配送会社", 2));
                Assert.Equal("https://auctions.c.yimg.jp/images/x100000003.jpg", window.Cell("ImageUrl", 2));
                // 4,900 includes row 0's 2300, so rows 1 and 2 bill 2600 between them.
                Assert.Equal("4,900", Total(window));
            }
        }

        [Fact]
        public void YahooAuctionGoesOnToTheTradeAndItemPagesWhenEveryItemIsPaid()
        {
            int y = DateTime.Now.Month >= 11 ? DateTime.Now.Year : DateTime.Now.Year - 1;
            using (var window = new MainWindow())
            {
                // Starting on 11/15 drops x100000003, leaving two items whose carrier, tracking
                // number and image URL must all be filled.
                window.Run("ヤフオク", "https://auctions.yahoo.co.jp/my/won", new DateTime(y, 11, 15), new DateTime(y, 11, 30), 240);
                Assert.Equal(new[] { "x100000001", "x100000002" }, Column(window, "注文番号"));
                Assert.Equal(new[] { "ヤマト運輸", "日本郵便" }, Column(window, "配送会社"));
                Assert.Equal(new[] { "1234-5678-9012", "EJ123456789JP" }, Column(window, "追跡番号"));
                Assert.Equal(new[] { "https://auctions.c.yimg.jp/images/x100000001.jpg", "https://auctions.c.yimg.jp/images/x100000002.jpg" }, Column(window, "ImageUrl"));
            }
        }

        [Fact]
        public void YahooAuctionEndsARunWithoutWonItemsInThePeriod()
        {
            using (var window = new MainWindow())
            {
                // January 2020 holds no won item, so the run ends with no rows and with
                // 対象期間のデータがありません among the messages.
                window.Run("ヤフオク", "https://auctions.yahoo.co.jp/my/won", new DateTime(2020, 1, 1), new DateTime(2020, 1, 31));
                Assert.Equal(0, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Contains(window.Messages, m => m.Contains("対象期間のデータがありません"));
            }
        }

        [Fact]
        public void YahooShoppingReadsTheYearsListPagesThenEachOrdersDetail()
        {
            using (var window = new MainWindow())
            {
                window.Run("Yahoo!ショッピング", "https://odhistory.shopping.yahoo.co.jp/order-history/list", new DateTime(2024, 6, 15), new DateTime(2024, 9, 30));
                // storea-10000003 spans rows 2 and 3, and its 請求金額 and 支払方法 sit on row 3 only.
                Assert.Equal(new[] { "storec-10000001", "storeb-10000002", "storea-10000003", "storea-10000003" }, Column(window, "注文番号"));
                Assert.Equal(new DateTime(2024, 6, 20).ToString(), window.Cell("注文日", 0));
                Assert.Equal(new[] { "コーヒー豆 1kg", "布製ブックカバー", "ステンレス水筒 500ml", "替えパッキン" }, Column(window, "商品名"));
                Assert.Equal(new[] { "5000", "980", "2480", "330" }, Column(window, "単価"));
                Assert.Equal(new[] { "1", "1", "1", "2" }, Column(window, "数量"));
                // 4500 = 5000 less 500 ギフト券; 3040 = 2480 + 330 × 2 less 100 利用ポイント.
                Assert.Equal(new[] { "4500", "1330", "", "3040" }, Column(window, "請求金額"));
                Assert.Equal(new[] { "コンビニ払い", "PayPay残高", "", "クレジットカード決済" }, Column(window, "支払方法"));
                Assert.Equal(new[] { "500", "", "", "" }, Column(window, "ギフト券"));
                Assert.Equal(new[] { "", "200", "", "" }, Column(window, "割引"));
                Assert.Equal("100", window.Cell("利用ポイント", 3));
                Assert.Equal("1234", window.Cell("カード番号の一部", 3));
                // 8,870 = 4500 + 1330 + 3040.
                Assert.Equal("8,870", Total(window));
            }
        }

        [Fact]
        public void DShoppingReadsTheListPagesThenEachOrdersDetail()
        {
            using (var window = new MainWindow())
            {
                window.Run("dショッピング", "https://dshopping.docomo.ne.jp/history/purchase", new DateTime(2024, 4, 1), new DateTime(2024, 5, 31));
                // D0009 spans rows 2 and 3, with its amounts on row 3.
                Assert.Equal(new[] { "D0007", "D0008", "D0009", "D0009" }, Column(window, "注文番号"));
                Assert.Equal(new DateTime(2024, 5, 20).ToString(), window.Cell("注文日", 3));
                Assert.Equal(new[] { "はちみつ 500g", "緑茶 100g", "お米 5kg", "味噌 1kg" }, Column(window, "商品名"));
                Assert.Equal(new[] { "1500", "600", "2500", "800" }, Column(window, "単価"));
                Assert.Equal(new[] { "1", "2", "2", "1" }, Column(window, "数量"));
                // The cancelled D0007 bills 0 and shows ×キャンセル×; 5800 = 2500 × 2 + 800 + 500
                // 配送料_手数料 − 300 利用ポイント − 200 割引.
                Assert.Equal(new[] { "0", "1200", "", "5800" }, Column(window, "請求金額"));
                Assert.Equal(new[] { "×キャンセル×", "d払い", "", "クレジットカード" }, Column(window, "支払方法"));
                Assert.Equal(new[] { "0", "0", "", "500" }, Column(window, "配送料_手数料"));
                Assert.Equal("300", window.Cell("利用ポイント", 3));
                Assert.Equal("200", window.Cell("割引", 3));
                // 7,000 = 0 + 1200 + 5800.
                Assert.Equal("7,000", Total(window));
            }
        }
    }
}
