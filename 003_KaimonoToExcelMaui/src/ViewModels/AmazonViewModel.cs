using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;

namespace KaimonoToExcel.Maui.ViewModels;

/// <summary>
/// Amazon処理の状態フェーズ
/// </summary>
public enum ProcessPhase
{
    /// <summary>待機中</summary>
    Idle,
    /// <summary>注文一覧取得中</summary>
    FetchingList,
    /// <summary>注文詳細取得中</summary>
    FetchingDetails
}

/// <summary>
/// Yahoo!オークション処理フェーズ
/// </summary>
public enum YahooAuctionPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>入札履歴取得中（下ろし）</summary>
    BidHistory,
    /// <summary>STORE TRADE NAVI取得中（売り上げ案内）</summary>
    StoreTradeNavi,
    /// <summary>支払い一覧取得中（買い手）</summary>
    PaymentList,
    /// <summary>支払い詳細取得中（買い手）</summary>
    PaymentDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// Yahoo!ショッピング処理フェーズ
/// </summary>
public enum YahooShoppingPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// 楽天市場処理フェーズ
/// </summary>
public enum RakutenPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// ヨドバシ.com処理フェーズ
/// </summary>
public enum YodobashiPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// メルカリ処理フェーズ
/// </summary>
public enum MercariPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>購入した商品一覧取得中</summary>
    PurchaseList,
    /// <summary>取引詳細取得中</summary>
    TransactionDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// ビックカメラ処理フェーズ
/// </summary>
public enum BicCameraPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// dショッピング処理フェーズ
/// </summary>
public enum DShoppingPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// モノタロウ処理フェーズ
/// </summary>
public enum MonotaroPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// タワーレコード処理フェーズ
/// </summary>
public enum TowerRecordsPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// au PAY マーケット処理フェーズ
/// </summary>
public enum AuPayMarketPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// ラクマ処理フェーズ
/// </summary>
public enum RakumaPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// Qoo10処理フェーズ
/// </summary>
public enum Qoo10Phase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>注文一覧取得中</summary>
    OrderList,
    /// <summary>注文詳細取得中</summary>
    OrderDetail,
    /// <summary>完了</summary>
    Complete
}

/// <summary>
/// OCN(NTT-X)処理フェーズ
/// </summary>
public enum NttXPhase
{
    /// <summary>待機中</summary>
    None,
    /// <summary>購読履歴一覧取得中</summary>
    OrderList,
    /// <summary>購読履歴詳細取得中</summary>
    OrderDetail,
    /// <summary>契約状況取得中（解約日用）</summary>
    OrderStatus,
    /// <summary>完了</summary>
    Complete
}
