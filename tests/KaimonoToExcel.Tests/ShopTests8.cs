/*
 * Runs three shops end to end and compares every grid row, rendered as the cells of a fixed column
 * list joined with |, against the expected lines, then checks the billed total. Reading
 * FormattedValue gives amounts as the grid displays them, so 1500 appears as 1,500. In these tests
 * an order with several items puts its fees, points, discount, 請求金額 and payment on its last item
 * row only.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace KaimonoToExcel.Tests
{
    /// <summary>Issue 8: Qoo10, 楽天市場 and au PAY マーケット collect their orders end to end.</summary>
    public class ShopTests8
    {
        static readonly string[] columns = { "注文日", "注文番号", "商品名", "単価", "数量", "配送料_手数料", "利用ポイント", "割引", "請求金額", "支払方法" };

        /// <summary>
        /// Rows are read by index inside MainWindow.Ui; an empty grid gives an empty array.
        /// </summary>
        static string[] Rows(MainWindow window) => MainWindow.Ui(() => Enumerable.Range(0, window.Grid.Rows.Count)
            .Select(r => string.Join("|", columns.Select(c => Convert.ToString(window.Grid[c, r].FormattedValue)))).ToArray());

        static string Billed(MainWindow window) => MainWindow.Ui(() => window.Find<System.Windows.Forms.Control>("num請求金額").Text);

        [Fact]
        public void Qoo10ReadsThePeriodsListPagesThenEachPacksDetail()
        {
            using (var window = new MainWindow())
            {
                window.Run("Qoo10", "https://www.qoo10.jp/gmkt.inc/My/OrderContractList.aspx", new DateTime(2024, 1, 1), new DateTime(2024, 3, 15));
                Assert.Equal(new[]
                {
                    "2024/01/20|5003|靴下|500|3|150|0||1,650|Qoo10キャッシュ",
                    "2024/02/01|5002|マスク|980|1|0|0||980|コンビニ決済",
                    "2024/03/10|5001|イヤホン|1,500|2|||||",
                    "2024/03/10|5001|ケーブル|300|1|200|50|100|3,350|クレジットカード",
                }, Rows(window));
                // 5,980 = 1,650 + 980 + 3,350, where 3,350 = 1,500 × 2 + 300 + 200 配送料_手数料 − 50
                // 利用ポイント − 100 割引.
                Assert.Equal("5,980", Billed(window));
            }
        }

        [Fact]
        public void RakutenReadsEachMonthsPagesThenBothOrderPageLayouts()
        {
            using (var window = new MainWindow())
            {
                window.Run("楽天市場", "https://order.my.rakuten.co.jp/?page=myorder", new DateTime(2024, 1, 1), new DateTime(2024, 2, 15));
                Assert.Equal(new[]
                {
                    "2024/01/05|123-20240105-02|楽天紅茶|2,000|1|500|100||2,400|クレジットカード決済 (VISA)",
                    "2024/01/25|123-20240125-01|楽天マグカップ|1,000|2|||||",
                    "2024/01/25|123-20240125-01|楽天プレート|800|1|0|200||2,600|カード番号 JCB下4桁 5678",
                }, Rows(window));
                // 5,000 = 2,400 + 2,600, that is 2,000 + 500 − 100 and 1,000 × 2 + 800 − 200.
                Assert.Equal("5,000", Billed(window));
            }
        }

        [Fact]
        public void RakutenEndsTheRunWhenThePeriodHasNoOrder()
        {
            using (var window = new MainWindow())
            {
                // 2023/05/01 to 2023/06/15 holds no order, so the run must end with an empty grid.
                window.Run("楽天市場", "https://order.my.rakuten.co.jp/?page=myorder", new DateTime(2023, 5, 1), new DateTime(2023, 6, 15), 60);
                Assert.Empty(Rows(window));
            }
        }

        [Fact]
        public void AuPayMarketWalksBackTheYearsThenReadsEachOrdersItems()
        {
            // The years after 2024 up to this one have no orders.
            string pages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pages", "wowma.jp");
            // Writes, for each year from 2025 through the current one, a page reporting no orders
            // under pages/wowma.jp, named after that year's first list page; when the current year
            // is before 2025 the loop writes nothing.
            for (int year = 2025; year <= DateTime.Today.Year; year++)
            {
                File.WriteAllText(Path.Combine(pages, "orders?year=" + year + "&page=1"), "<html><head><meta charset=\"utf-8\"></head><body><h1>購入履歴</h1><p>該当するご注文は見つかりませんでした</p></body></html>");
            }
            using (var window = new MainWindow())
            {
                window.Run("au PAY マーケット", "https://wowma.jp/orders?", new DateTime(2024, 1, 1), new DateTime(2024, 2, 28));
                Assert.Equal(new[]
                {
                    "2024/01/20|3100001|au商品X|1,200|2|||||",
                    "2024/01/20|3100001|au商品Y|800|1|300|100||3,400|クレジットカード",
                    "2024/02/10|3100002|au商品Z|2,500|1|0|0|200|2,300|au PAY",
                }, Rows(window));
                // 5,700 = 3,400 + 2,300, that is 1,200 × 2 + 800 + 300 − 100, and 2,500 − 200.
                Assert.Equal("5,700", Billed(window));
            }
        }
    }
}
