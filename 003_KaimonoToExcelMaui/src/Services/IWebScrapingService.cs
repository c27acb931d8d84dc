using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// Webスクレイピングサービスインターフェース
/// </summary>
public interface IWebScrapingService
{
    /// <summary>
    /// 対応するショップ種類
    /// </summary>
    ShopType ShopType { get; }

    /// <summary>
    /// ログインページURL
    /// </summary>
    string LoginUrl { get; }

    /// <summary>
    /// 注文一覧ページのURLを生成
    /// </summary>
    string GetOrderListUrl(int year, int startIndex);

    /// <summary>
    /// 注文詳細ページのURLを生成
    /// </summary>
    string GetOrderDetailUrl(string orderId);

    /// <summary>
    /// 注文一覧をパース
    /// </summary>
    Task<List<OrderItem>> ParseOrderListAsync(string html, DateTime fromDate, DateTime toDate);

    /// <summary>
    /// 注文詳細をパース
    /// </summary>
    Task<OrderItem?> ParseOrderDetailAsync(string html, OrderItem item);

    /// <summary>
    /// 次のページがあるか
    /// </summary>
    bool HasNextPage(string html);

    /// <summary>
    /// ログインページかどうか
    /// </summary>
    bool IsLoginPage(string html);

    /// <summary>
    /// パスワード入力ページかどうか
    /// </summary>
    bool IsPasswordPage(string html);
}
