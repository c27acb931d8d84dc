/*
 * Lists the three export formats: Excel, CSV and Google Sheets.
 */
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;

namespace KaimonoToExcel.Maui.ViewModels;

/// <summary>
/// 出力形式
/// </summary>
public enum ExportFormat
{
    Excel,
    Csv,
    GoogleSheets
}
