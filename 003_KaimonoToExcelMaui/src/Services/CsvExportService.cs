/*
 * Builds a CSV purchase history from OrderItem rows, either as an in-memory stream or as a file on
 * disk. Both paths write the same 17-column layout with the same per-row rules, and share
 * EscapeCsvField for text cells. Rows without a product name are dropped. Order-wide amounts
 * (shipping, points, discount, billed total) appear only on the last product row of each order,
 * found by looking ahead to the next named row. Output is UTF-8 with a byte order mark.
 */
using System.Text;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// CSVエクスポートサービス
/// </summary>
public class CsvExportService : IExportService
{
    public string FormatName => "CSV";
    public string FileExtension => ".csv";

    /// <summary>
    /// Writes the header and every named item into a new MemoryStream, then returns it rewound to
    /// position 0; the caller owns the stream and must dispose it.
    /// </summary>
    public async Task<MemoryStream> ExportToStreamAsync(IEnumerable<OrderItem> items)
    {
        // The encoder emits the UTF-8 byte order mark at the start of the stream, before the
        // header line.
        var utf8Bom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
        var stream = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the writer is disposed in the finally
        // block; without it the returned stream would already be closed.
        var writer = new StreamWriter(stream, utf8Bom, leaveOpen: true);
        
        try
        {
            // ヘッダー
            string[] headers = ["No", "店頭", "注文日", "注文番号", "商品名", "単価", "数量", "小計", "送料", "利用ポイント", "割引種類", "割引額", "請求金額", "支払方法", "請求日", "カード番号の一部", ""];
            // The trailing empty header, like the trailing empty cell in each row, makes every
            // line end with a comma, giving 17 columns.
            await writer.WriteLineAsync(string.Join(",", headers));

            // データ行: 商品数削減版
            var itemList = items.ToList();
            // Items with a null or empty ProductName are skipped entirely and are also ignored by
            // the look-ahead below.
            for (int i = 0; i < itemList.Count; i++)
            {
                var item = itemList[i];
                if (string.IsNullOrEmpty(item.ProductName))
                    continue;
                
                // 次の行が同じ注文の商品でない場合のみ、注文共通のフィールドを出力
                bool isLastItemForOrder = true;
                // Looks ahead to the next item that has a product name and stops there. For orders
                // X, X, Y the first X row is not last, the second X row is last, and Y is last
                // because its next named row differs or none exists.
                for (int j = i + 1; j < itemList.Count; j++)
                {
                    if (!string.IsNullOrEmpty(itemList[j].ProductName))
                    {
                        // 商品データ行が次に出てきたとき
                        isLastItemForOrder = itemList[j].OrderId != item.OrderId;
                        break;
                    }
                }
                
                // A cancelled row is matched by exact equality with this literal, and it blanks
                // every order-level amount.
                bool isCancelled = item.PaymentMethod == "キャンセル済み";
                // Order IDs with the "D01-" prefix get an empty shipping cell even on their last
                // row; a null OrderId counts as not matching.
                bool isGiftCard = item.OrderId?.StartsWith("D01-") ?? false;

                // Amounts use the "0" format, which rounds to a whole number, so 1280.4 becomes
                // "1280".
                string shippingFeeStr = isLastItemForOrder && !isCancelled && !isGiftCard ? item.ShippingFee.ToString("0") : "";
                string pointsStr = isLastItemForOrder && !isCancelled ? item.UsedPoints.ToString("0") : "";
                string discountTypeStr = isLastItemForOrder && !isCancelled ? EscapeCsvField(item.DiscountType) : "";
                // The discount cell also stays empty when Discount is zero or negative, while the
                // discount type still prints on the last row.
                string discountStr = isLastItemForOrder && !isCancelled && item.Discount > 0 ? item.Discount.ToString("0") : "";
                string billedAmountStr = isLastItemForOrder && !isCancelled ? item.BilledAmount.ToString("0") : "";
                
                // The card digits are blanked when the payment method contains this message; they
                // are written without CSV escaping.
                string cardLast4 = (item.PaymentMethod?.Contains("現在、支払いの詳細を表示することができません") ?? false) ? "" : item.CardLast4Digits;
                
                // No is zero-padded to eight digits (42 becomes "00000042"). In the date format,
                // "/" is the current culture's date separator, and a missing BillingDate gives an
                // empty cell.
                var row = new[]
                {
                    item.No.ToString("D8"),
                    EscapeCsvField(item.Store),
                    item.OrderDate.ToString("yyyy/MM/dd"),
                    EscapeCsvField(item.OrderId),
                    EscapeCsvField(item.ProductName),
                    item.UnitPrice.ToString("0"),
                    item.Quantity.ToString(),
                    item.Subtotal.ToString("0"),
                    shippingFeeStr,
                    pointsStr,
                    discountTypeStr,
                    discountStr,
                    billedAmountStr,
                    EscapeCsvField(item.PaymentMethod),
                    item.BillingDate?.ToString("yyyy/MM/dd") ?? "",
                    cardLast4,
                    ""
                };
                await writer.WriteLineAsync(string.Join(",", row));
            }

            await writer.FlushAsync();
            // Flushing and then rewinding lets the caller read from the first byte, starting with
            // the byte order mark.
            stream.Position = 0;
            return stream;
        }
        finally
        {
            // The writer is disposed whether or not writing fails; because of leaveOpen this does
            // not close the returned stream.
            writer.Dispose();
        }
    }

    /// <summary>
    /// Runs the same row logic synchronously on a thread-pool thread and writes straight to
    /// filePath, reporting success as a bool instead of throwing.
    /// </summary>
    public Task<bool> ExportToFileAsync(IEnumerable<OrderItem> items, string filePath)
    {
        return Task.Run(() =>
        {
            try
            {
                var utf8Bom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
                // append is false, so an existing file at filePath is overwritten from the start.
                using var writer = new StreamWriter(filePath, false, utf8Bom);
                
                // ヘッダー
                string[] headers = ["No", "店頭", "注文日", "注文番号", "商品名", "単価", "数量", "小計", "送料", "利用ポイント", "割引種類", "割引額", "請求金額", "支払方法", "請求日", "カード番号の一部", ""];
                writer.WriteLine(string.Join(",", headers));

                // データ行: 商品数削減版
                var itemList = items.ToList();
                for (int i = 0; i < itemList.Count; i++)
                {
                    var item = itemList[i];
                    if (string.IsNullOrEmpty(item.ProductName))
                        continue;
                    
                    // 次の行が同じ注文の商品でない場合のみ、注文共通のフィールドを出力
                    bool isLastItemForOrder = true;
                    for (int j = i + 1; j < itemList.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(itemList[j].ProductName))
                        {
                            // 商品データ行が次に出てきたとき
                            isLastItemForOrder = itemList[j].OrderId != item.OrderId;
                            break;
                        }
                    }
                    
                    bool isCancelled = item.PaymentMethod == "キャンセル済み";
                    bool isGiftCard = item.OrderId?.StartsWith("D01-") ?? false;

                    string shippingFeeStr = isLastItemForOrder && !isCancelled && !isGiftCard ? item.ShippingFee.ToString("0") : "";
                    string pointsStr = isLastItemForOrder && !isCancelled ? item.UsedPoints.ToString("0") : "";
                    string discountTypeStr = isLastItemForOrder && !isCancelled ? EscapeCsvField(item.DiscountType) : "";
                    string discountStr = isLastItemForOrder && !isCancelled && item.Discount > 0 ? item.Discount.ToString("0") : "";
                    string billedAmountStr = isLastItemForOrder && !isCancelled ? item.BilledAmount.ToString("0") : "";

                    string cardLast4 = (item.PaymentMethod?.Contains("現在、支払いの詳細を表示することができません") ?? false) ? "" : item.CardLast4Digits;

                    var row = new[]
                    {
                        item.No.ToString("D8"),
                        EscapeCsvField(item.Store),
                        item.OrderDate.ToString("yyyy/MM/dd"),
                        EscapeCsvField(item.OrderId),
                        EscapeCsvField(item.ProductName),
                        item.UnitPrice.ToString("0"),
                        item.Quantity.ToString(),
                        item.Subtotal.ToString("0"),
                        shippingFeeStr,
                        pointsStr,
                        discountTypeStr,
                        discountStr,
                        billedAmountStr,
                        EscapeCsvField(item.PaymentMethod),
                        item.BillingDate?.ToString("yyyy/MM/dd") ?? "",
                        cardLast4,
                        ""
                    };
                    writer.WriteLine(string.Join(",", row));
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a bad path, a locked file or a failure while enumerating
                // items, is turned into false and the exception itself is discarded.
                return false;
            }
        });
    }

    /// <summary>
    /// Puts both dates as eight digits with no separators (year, month, day) between the fixed
    /// prefix and FileExtension, for example prefix_YYYYMMDD_YYYYMMDD.csv.
    /// </summary>
    public string GetDefaultFileName(DateTime fromDate, DateTime toDate)
    {
        return $"購入履歴_{fromDate:yyyyMMdd}_{toDate:yyyyMMdd}{FileExtension}";
    }

    /// <summary>
    /// Null or empty text gives an empty cell. Text containing a comma, double quote, CR or LF is
    /// wrapped in quotes with inner quotes doubled, so a,b"c becomes "a,b""c"; any other text is
    /// returned unchanged.
    /// </summary>
    private static string EscapeCsvField(string? field)
    {
        if (string.IsNullOrEmpty(field))
            return "";
            
        // カンマ、ダブルクォート、改行が含まれる場合はエスケープ
        if (field.Contains(',') || field.Contains('"') || field.Contains('\n') || field.Contains('\r'))
        {
            return $"\"{field.Replace("\"", "\"\"")}\"";
        }
        return field;
    }
}
