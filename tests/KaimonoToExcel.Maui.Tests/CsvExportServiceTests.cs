/*
 * Checks the CSV export with two orders. Order A has two item rows and order C is a single
 * cancelled row. The test reads the written file back byte for byte.
 */
using System.Text;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;

namespace KaimonoToExcel.Maui.Tests;

public class CsvExportServiceTests
{
    [Fact]
    public async Task ExportWritesOrderFieldsOnTheLastRowOfEachOrder()
    {
        var date = new DateTime(2025, 11, 1);
        // The first row's ShippingFee and BilledAmount of 999 must not reach the file. Order-level
        // fields are expected only on the last row of each order.
        OrderItem[] items =
        [
            new() { No = 1, OrderDate = date, OrderId = "A", ProductName = "Pen", UnitPrice = 100, ShippingFee = 999, BilledAmount = 999 },
            new() { No = 2, OrderDate = date, OrderId = "A", ProductName = "Tea, \"green\"", UnitPrice = 200, Quantity = 2,
                    ShippingFee = 500, UsedPoints = 10, Discount = 90, DiscountType = "クーポン", BilledAmount = 900,
                    PaymentMethod = "カード", BillingDate = date, CardLast4Digits = "1234" },
            new() { No = 3, OrderDate = date, OrderId = "C", ProductName = "Cup", UnitPrice = 300, ShippingFee = 500, BilledAmount = 800,
                    PaymentMethod = "キャンセル済み" },
        ];
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        Assert.True(await new CsvExportService().ExportToFileAsync(items, path));

        var bytes = File.ReadAllBytes(path);
        File.Delete(path);
        // The file must start with the UTF-8 byte order mark.
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes[..3]);
        var lines = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3).Split(Environment.NewLine);
        Assert.Equal("No,店頭,注文日,注文番号,商品名,単価,数量,小計,送料,利用ポイント,割引種類,割引額,請求金額,支払方法,請求日,カード番号の一部,", lines[0]);
        // No is zero-padded to eight digits. A missing Quantity is written as 1, and the 小計 column
        // holds UnitPrice × Quantity. Every line ends with a comma.
        Assert.Equal("00000001,,2025/11/01,A,Pen,100,1,100,,,,,,,,,", lines[1]);
        // The comma-and-quote product name is wrapped in quotes with its inner quotes doubled. The
        // subtotal here is 200 × 2 = 400.
        Assert.Equal("00000002,,2025/11/01,A,\"Tea, \"\"green\"\"\",200,2,400,500,10,クーポン,90,900,カード,2025/11/01,1234,", lines[2]);
        // For this order, marked キャンセル済み, the payment method is written but its shipping fee of
        // 500 and billed amount of 800 are left blank.
        Assert.Equal("00000003,,2025/11/01,C,Cup,300,1,300,,,,,,キャンセル済み,,,", lines[3]);
        // The file ends with a newline, so splitting leaves an empty last piece.
        Assert.Equal("", lines[4]);
    }
}
