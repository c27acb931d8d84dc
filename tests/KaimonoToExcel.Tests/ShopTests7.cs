/*
 * Runs two shops over 2025/02/01 to 2025/06/30 and compares the whole grid, one line per row,
 * against the expected text. It then checks the billed total and that the run left no messages.
 * Rows joins raw cell values, so amounts appear without thousands separators, while num請求金額 shows
 * the sum with one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KaimonoToExcel.Tests
{
    public class ShopTests7
    {
        /// <summary>
        /// Reads every grid row inside MainWindow.Ui, joining the named cells with | and the rows
        /// with a newline; Convert.ToString turns a null cell into an empty string, so an empty
        /// cell shows as nothing between two bars.
        /// </summary>
        static string Rows(MainWindow window, params string[] columns) => MainWindow.Ui(() => string.Join("\n",
            window.Grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", columns.Select(c => Convert.ToString(r.Cells[c].Value))))));

        [Fact]
        public void AmazonReadsTheListPagesOfThePeriodThenEachOrdersDetailAndTrackingPages()
        {
            using (var window = new MainWindow())
            {
                MainWindow.Ui(() => window.Find<ComboBox>("cboSort").SelectedIndex = 1); // 降順: the Amazonフレッシュ order is read last
                window.Run("Amazon", "https://www.amazon.co.jp/your-orders/orders", new DateTime(2025, 2, 1), new DateTime(2025, 6, 30));
                Assert.Equal(string.Join("\n",
                    "2025/05/20|250-1111111-1111111|USBケーブル 1m|800|2|1600|||",
                    "2025/05/20|250-1111111-1111111|ワイヤレスマウス|1400|1|1400|3400|Visa|1111-2222-3333",
                    "2025/04/02|D01-2222222-2222222|Kindle本 サンプル|550|1|550|550|クレジットカード(Visa)|",
                    "2025/03/15|250-3333333-3333333|モバイルバッテリー|2980|1|2980|2680|Amazonポイント,Mastercard|4444-5555-6666",
                    "2025/03/01|250-6666666-6666666|ノートPCスタンド|0|1|0||キャンセル済み|",
                    "2025/02/10|250-5555555-5555555|たまご 10個|298|2|596|||",
                    "2025/02/10|250-5555555-5555555|バナナ|1280|1|1280|2266|Amazonギフト券|"),
                    Rows(window, "注文日", "注文番号", "商品名", "単価", "数量", "小計", "請求金額", "支払方法", "追跡番号"));
                // 8,896 = 3400 + 550 + 2680 + 2266; the cancelled order has no 請求金額.
                Assert.Equal("8,896", MainWindow.Ui(() => window.Find<Control>("num請求金額").Text));
                Assert.Empty(window.Messages);
            }
        }

        [Fact]
        public void NttxReadsTheListThenEachOrdersMailAndStatusPages()
        {
            using (var window = new MainWindow())
            {
                window.Run("NTT-Xストア", "https://nttxstore.jp/memberRegist/memberOrderHistory.asp", new DateTime(2025, 2, 1), new DateTime(2025, 6, 30));
                Assert.Equal(string.Join("\n",
                    "00000001|2025/03/15|51000002|SDカード 64GB|1280|1|1280|1780|代金引換|2025/03/17|9876-5432-1000",
                    "00000002|2025/05/20|51000001|USBハブ 4ポート|1980|1|1980|||2025/05/22|1234-5678-9012",
                    "00000003|2025/05/20|51000001|LANケーブル 2m|450|2|900|2880|クレジットカード|2025/05/22|1234-5678-9012"),
                    Rows(window, "No", "注文日", "注文番号", "商品名", "単価", "数量", "小計", "請求金額", "支払方法", "発送日", "追跡番号"));
                // 4,660 = 1780 + 2880; order 51000001 shows its amount and payment only on its
                // second item row.
                Assert.Equal("4,660", MainWindow.Ui(() => window.Find<Control>("num請求金額").Text));
                Assert.Empty(window.Messages);
            }
        }
    }
}
