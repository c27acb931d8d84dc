/*
 * Opens the main window without running it and checks what it builds: the grid's columns, the shop
 * list and the default choices. A second test runs a period without orders and checks how the run
 * ends.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartBuildsTheMainWindowWithItsGridAndShops()
        {
            using (var window = new MainWindow())
            {
                Assert.Equal(40, MainWindow.Ui(() => window.Grid.Columns.Count));
                Assert.Contains("注文日", MainWindow.Ui(() => window.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToList()));
                var shops = window.Find<ComboBox>("cboComp");
                Assert.Equal(19, MainWindow.Ui(() => shops.Items.Count));
                // Waits until the shop box and window.Url show the default shop and its order
                // page, failing with the given description otherwise.
                window.WaitFor(() => shops.Text == "Amazon" && window.Url == "https://www.amazon.co.jp/your-orders/orders", 60, "Amazon's order history");
                Assert.Equal("購入履歴取得", MainWindow.Ui(() => window.Find<Button>("btnGetList").Text));
                Assert.Equal("1日", MainWindow.Ui(() => window.Find<ComboBox>("cboDay1").Text));
            }
        }

        [Fact]
        public void ARunOverAPeriodWithoutOrdersEndsWithTheCodesMessage()
        {
            using (var window = new MainWindow())
            {
                window.Run("Amazon", "https://www.amazon.co.jp/your-orders/orders", new DateTime(2023, 1, 1), new DateTime(2023, 12, 31));
                // After the run the button label is back to 購入履歴取得.
                Assert.Equal("購入履歴取得", MainWindow.Ui(() => window.Find<Button>("btnGetList").Text));
                Assert.Equal(0, MainWindow.Ui(() => window.Grid.Rows.Count));
                Assert.Contains(window.Messages, m => m.Contains("対象期間のデータがありません"));
            }
        }
    }
}
