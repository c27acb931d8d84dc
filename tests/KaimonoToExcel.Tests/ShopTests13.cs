/*
 * Runs one shop over 2024/02/01 to 2024/06/30, passing 180 as Run's fifth argument, and checks
 * four rows, newest first, as space-joined cells, along with the billed total.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    // Issue 13: タワーレコード, run from its order list to its end.
    public class ShopTests13
    {
        [Fact]
        public void TowerRecordsSelectsTheYearLoadsMoreAndReadsTheShippedOrders()
        {
            using (var window = new MainWindow())
            {
                window.Run("タワーレコード", "https://tower.jp/ec/Customer/OrderList", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30), 180);
                Assert.Equal(4, MainWindow.Ui(() => window.Grid.Rows.Count));
                string[] columns = "注文日 注文番号 商品名 単価 数量 請求金額 支払方法 配送料_手数料 決済手数料 利用ポイント".Split(' ');
                // 6600 = 3300 + 1750 × 2 less 200 利用ポイント; row 3's 2640 = 1870 + 440 + 330, and the
                // total 11,990 adds the store row's 2750.
                Assert.Equal("2024/06/10 T2406001 ライブ盤 CD 3300 1 6600 クレジットカード 0 0 200", window.Row(0, columns));
                Assert.Equal("2024/06/10 T2406001 スコア & 歌詞集 1750 2", window.Row(1, "注文日", "注文番号", "商品名", "単価", "数量"));
                Assert.Equal("2024/04/04 9001 アナログ盤 LP 0 1 2750 渋谷店 0 0 0", window.Row(2, columns));
                Assert.Equal("2024/02/02 T2402001 シングル CD 1870 1 2640 代金引換 440 330 0", window.Row(3, columns));
                Assert.Equal("11,990", window.Find<Control>("num請求金額").Text);
            }
        }
    }
}
