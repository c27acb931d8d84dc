using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// エクスポートサービスインターフェース
/// </summary>
public interface IExportService
{
    /// <summary>
    /// 出力形式名
    /// </summary>
    string FormatName { get; }

    /// <summary>
    /// 出力形式の拡張子（先頭のドットなし）
    /// </summary>
    string FileExtension { get; }

    /// <summary>
    /// 注文データをファイルにエクスポート
    /// </summary>
    Task<bool> ExportToFileAsync(IEnumerable<OrderItem> items, string filePath);

    /// <summary>
    /// デフォルトのファイル名を取得
    /// </summary>
    string GetDefaultFileName(DateTime fromDate, DateTime toDate);
}
