/*
 * Runs two shops over 2024/01/15 to 2024/03/20 and checks the row count, the billed total in
 * num請求金額 and selected cells of each row. Each cell is fetched by column name through window.Cell,
 * and the Select keeps the names' order so it lines up with the expected array.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    public class ShopTests11
    {
        [Fact]
        public void MercariReadsThePurchasesOfThePeriodAfterもっと見るFromTheirTransactionAndShopsPages()
        {
            using (var window = new MainWindow())
            {
                window.Run("メルカリ", "https://jp.mercari.com/mypage/purchases", new DateTime(2024, 1, 15), new DateTime(2024, 3, 20));
                Assert.Equal(3, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal(new[] { "2024/02/05", "m0002", "商品B", "1200", "1", "1200", "メルペイ残高" },
                    new[] { "注文日", "注文番号", "商品名", "単価", "数量", "請求金額", "支払方法" }.Select(c => window.Cell(c, 0)));
                // Row 1 has a ストア column, and its 請求金額 2300 is 1000 × 2 plus 300 in 配送料_手数料.
                Assert.Equal(new[] { "2024/02/20", "order_s0001", "商品S", "エスショップ", "1000", "2", "300", "2300" },
                    new[] { "注文日", "注文番号", "商品名", "ストア", "単価", "数量", "配送料_手数料", "請求金額" }.Select(c => window.Cell(c, 1)));
                Assert.Equal(new[] { "2024/03/10", "m0001", "1500", "クレジットカード" },
                    new[] { "注文日", "注文番号", "請求金額", "支払方法" }.Select(c => window.Cell(c, 2)));
                // 5,000 = 1200 + 2300 + 1500.
                Assert.Equal("5,000", MainWindow.Ui(() => window.Find<Control>("num請求金額").Text));
            }
        }

        // ParseHistoryPage (the detail reader) calls NormalizeUrl and DecodeEntities, still temporary
        // declarations in Form1.Pending.cs: the test runs once the Amazon work lands them.
        [Fact]
        public void PonPareReadsTheListPagesOfThePeriodAndEachOrdersDetailPage()
        {
            using (var window = new MainWindow())
            {
                window.Run("ポンパレモール", "https://www.ponparemall.com/mypage/history/list/", new DateTime(2024, 1, 15), new DateTime(2024, 3, 20));
                Assert.Equal(2, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal(new[] { "2024/02/01", "PM-0002", "商品B & 替え", "1000", "1", "1000", "代金引換" },
                    new[] { "注文日", "注文番号", "商品名", "単価", "数量", "請求金額", "支払方法" }.Select(c => window.Cell(c, 0)));
                // The second row is checked on 小計 3000 and 割引 200 in place of 数量 and 請求金額.
                Assert.Equal(new[] { "2024/03/05", "PM-0003", "商品C", "2800", "3000", "200", "クーポン", "クレジットカード" },
                    new[] { "注文日", "注文番号", "商品名", "単価", "小計", "割引", "割引種類", "支払方法" }.Select(c => window.Cell(c, 1)));
                // 3,800 = 1000 plus 2800, which matches the second order's 小計 3000 less its 200
                // 割引.
                Assert.Equal("3,800", MainWindow.Ui(() => window.Find<Control>("num請求金額").Text));
            }
        }
    }
}
