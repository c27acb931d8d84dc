/*
 * Runs the main window against five shop settings over 2024/02/01 to 2024/06/30 and checks the
 * collected rows and the billed total. Each test opens a MainWindow and calls Run with the shop
 * name, its start URL and the period. It then reads the row count inside MainWindow.Ui and
 * compares whole rows through the Row helper. Last, it checks that num請求金額 shows the sum of the
 * 請求金額 column with a thousands separator.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    // Issue 10: くまポン, ビックカメラ, サンプル百貨店 (both) and ひかりTVショッピング, each run from its start page to its end.
    public class ShopTests10
    {
        const string Columns = "注文日 注文番号 商品名 単価 数量 請求金額 支払方法";

        /// <summary>
        /// Row appends extra, which starts with a space so Split gives it its own entry, and gets
        /// the row's cells joined by single spaces. An empty cell therefore leaves a doubled space,
        /// and a name that contains spaces blends into its neighbours: only the joined text as a
        /// whole is compared.
        /// </summary>
        static string Row(MainWindow window, int row, string extra = "") => window.Row(row, (Columns + extra).Split(' '));

        [Fact]
        public void KumaponReadsTheListPagesAndTheReceiptsOfTheOrdersInThePeriod()
        {
            using (var window = new MainWindow())
            {
                window.Run("くまポン", "https://kumapon.jp/member", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30));
                Assert.Equal(2, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal("2024/03/05 1003 エステ 60分コース 4980 1 4980 楽天ペイ https://kumapon.jp/purchases/1003/receipt", Row(window, 0, " 領収証URL"));
                Assert.Equal("2024/05/10 1002 温泉宿 1泊2食付 12800 2 25000 クレジットカード 600", Row(window, 1, " 利用ポイント"));
                // 29,980 is 4980 plus 25000, the 請求金額 of the two rows.
                Assert.Equal("29,980", window.Find<Control>("num請求金額").Text);
            }
        }

        [Fact]
        public void BiccameraStepsBackToTheStartYearAndReadsTheDetailsAndTheStorePurchases()
        {
            using (var window = new MainWindow())
            {
                // Ticking cbo店頭 before the run brings in the store purchase dated 2024/05/05, one
                // of the four rows.
                MainWindow.Ui(() => window.Find<CheckBox>("cbo店頭").Checked = true);
                window.Run("ビックカメラ", "https://www.biccamera.com/bc/member/MemOrderHistory.jsp", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30));
                Assert.Equal(4, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal("2024/03/03 50003 電動歯ブラシ 7980 1 8530 代金引換 550", Row(window, 0, " 配送料_手数料"));
                // The store purchase leaves 単価 and 数量 empty, hence the three spaces after the
                // name, and carries the store's name in both 支払方法 and 店頭.
                Assert.Equal("2024/05/05 0123/4567 乾電池 単3形 8本   5500 有楽町店 ビックカメラ 有楽町店", Row(window, 1, " 店頭"));
                Assert.Equal("2024/06/20 50001 ワイヤレスイヤホン 12800 1 17000 クレジットカード 760", Row(window, 2, " 利用ポイント"));
                // The second item of order 50001 repeats its date and number but leaves 請求金額 and
                // 支払方法 empty, which the two trailing spaces show; the order's amount sits on row 2
                // only.
                Assert.Equal("2024/06/20 50001 USB充電器 2480 2  ", Row(window, 3));
                // 31,030 = 8530 + 5500 + 17000; the empty cell of row 3 adds nothing.
                Assert.Equal("31,030", window.Find<Control>("num請求金額").Text);
            }
        }

        [Fact]
        public void SampleHyakkatenReadsTheListTheDetailsAndThePay4shipPage()
        {
            using (var window = new MainWindow())
            {
                window.Run("サンプル百貨店(本家)", "https://www.3ple.jp/mypage/orderHistory/?page=1", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30));
                Assert.Equal(2, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal("2024/05/20 S1002 季節のフルーツ詰め合わせ 4320 2 9410 d払い 770", Row(window, 0, " 配送料_手数料"));
                Assert.Equal("2024/06/01 S1001 今治タオルセット 5500 1 5500 クレジットカード 880", Row(window, 1, " 配送料_手数料"));
                Assert.Equal("14,910", window.Find<Control>("num請求金額").Text);
            }
        }

        [Fact]
        public void SampleHyakkatenDShoppingReadsTheTopPageAndThePagedList()
        {
            using (var window = new MainWindow())
            {
                window.Run("サンプル百貨店(dショッピング)", "https://dshopping-3ple.docomo.ne.jp/mypage/", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30));
                Assert.Equal(2, MainWindow.Ui(() => window.Grid.Rows.Count));
                // No extra column here: the trailing space is the empty 支払方法 cell.
                Assert.Equal("2024/03/03 D2002 ひな祭り ちらし寿司セット 2980 1 2980 ", Row(window, 0));
                Assert.Equal("2024/06/10 D2003 国産 うなぎ蒲焼 3240 2 6130 ", Row(window, 1));
                Assert.Equal("9,110", window.Find<Control>("num請求金額").Text);
            }
        }

        [Fact]
        public void HikariTvRequestsTheListReadsItsPagesAndTheOrderDetails()
        {
            using (var window = new MainWindow())
            {
                window.Run("ひかりTVショッピング", "https://shop.hikaritv.net/mypage/order_history", new DateTime(2024, 2, 1), new DateTime(2024, 6, 30));
                Assert.Equal(3, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Equal("2024/04/01 H0002 電気ケトル 3280 1 3830 代金引換 550", Row(window, 0, " 配送料_手数料"));
                Assert.Equal("2024/06/15 H0001 4K液晶テレビ 43型 59800 1 60200 クレジットカード 1560", Row(window, 1, " 利用ポイント"));
                Assert.Equal("2024/06/15 H0001 HDMIケーブル 980 2  ", Row(window, 2));
                // 64,030 = 3830 + 60200, the order amounts on rows 0 and 1.
                Assert.Equal("64,030", window.Find<Control>("num請求金額").Text);
            }
        }
    }
}
