/*
 * Defines the supported shops and extension helpers on them. GetDisplayName maps each shop to a
 * Japanese label. IsImplemented reports whether the shop is marked as supported. GetAllShops
 * enumerates every member in ascending value order, which here is the declaration order because no
 * values are assigned explicitly.
 */
using System.Collections.Generic;

namespace KaimonoToExcel.Maui.Models;

/// <summary>
/// 対応ショップの種類
/// </summary>
public enum ShopType
{
    /// <summary>Amazon</summary>
    Amazon,

    /// <summary>Amazonビジネス</summary>
    AmazonBusiness,

    /// <summary>ヤフオク</summary>
    YahooAuction,

    /// <summary>Yahoo!ショッピング</summary>
    YahooShopping,

    /// <summary>楽天市場</summary>
    Rakuten,

    /// <summary>ヨドバシ.com</summary>
    Yodobashi,

    /// <summary>ポンパレモール</summary>
    PonpareMall,

    /// <summary>au PAY マーケット</summary>
    AuPayMarket,

    /// <summary>Qoo10</summary>
    Qoo10,

    /// <summary>OCNオンラインショップ(NTT-X)</summary>
    NttXStore,

    /// <summary>くまポン</summary>
    Kumapon,

    /// <summary>メルカリ</summary>
    Mercari,

    /// <summary>ビックカメラ</summary>
    BicCamera,

    /// <summary>dショッピング</summary>
    DShopping,

    /// <summary>サンプル百貨店(dショッピング)</summary>
    SampleHyakkatenD,

    /// <summary>サンプル百貨店(本家)</summary>
    SampleHyakkaten,

    /// <summary>モノタロウ</summary>
    Monotaro,

    /// <summary>ひかりTVショッピング</summary>
    HikariTvShopping,

    /// <summary>ラクマ</summary>
    Rakuma,

    /// <summary>タワーレコード</summary>
    TowerRecords
}

/// <summary>
/// ShopType拡張メソッド
/// </summary>
public static class ShopTypeExtensions
{
    /// <summary>
    /// 表示名を取得
    /// </summary>
    public static string GetDisplayName(this ShopType shopType)
    {
        // Every declared member has its own label. The discard arm only fires for a value outside
        // the declared members, such as a cast (ShopType)99, and then returns the number as text
        // through ToString, here "99".
        return shopType switch
        {
            ShopType.Amazon => "Amazon",
            ShopType.AmazonBusiness => "Amazonビジネス",
            ShopType.YahooAuction => "ヤフオク",
            ShopType.YahooShopping => "Yahoo!ショッピング",
            ShopType.Rakuten => "楽天市場",
            ShopType.Yodobashi => "ヨドバシ.com",
            ShopType.PonpareMall => "ポンパレモール",
            ShopType.AuPayMarket => "au PAY マーケット",
            ShopType.Qoo10 => "Qoo10",
            ShopType.NttXStore => "OCNオンラインショップ(NTT-X)",
            ShopType.Kumapon => "くまポン",
            ShopType.Mercari => "メルカリ",
            ShopType.BicCamera => "ビックカメラ",
            ShopType.DShopping => "dショッピング",
            ShopType.SampleHyakkatenD => "サンプル百貨店(dショッピング)",
            ShopType.SampleHyakkaten => "サンプル百貨店(本家)",
            ShopType.Monotaro => "モノタロウ",
            ShopType.HikariTvShopping => "ひかりTVショッピング",
            ShopType.Rakuma => "ラクマ",
            ShopType.TowerRecords => "タワーレコード",
            _ => shopType.ToString()
        };
    }

    /// <summary>
    /// 実装済みかどうか
    /// </summary>
    public static bool IsImplemented(this ShopType shopType)
    {
        // Fifteen of the twenty members return true. PonpareMall, Kumapon, SampleHyakkatenD,
        // SampleHyakkaten and HikariTvShopping, plus any undefined value, fall to the false arm.
        return shopType switch
        {
            ShopType.Amazon => true,
            ShopType.AmazonBusiness => true,
            ShopType.YahooAuction => true,
            ShopType.YahooShopping => true,
            ShopType.Rakuten => true,
            ShopType.Yodobashi => true,
            ShopType.Mercari => true,
            ShopType.BicCamera => true,
            ShopType.Monotaro => true,
            ShopType.TowerRecords => true,
            ShopType.AuPayMarket => true,
            ShopType.Rakuma => true,
            ShopType.Qoo10 => true,
            ShopType.DShopping => true,
            ShopType.NttXStore => true,
            _ => false
        };
    }

    /// <summary>
    /// 全ショップ一覧を取得
    /// </summary>
    public static IEnumerable<ShopType> GetAllShops()
    {
        // Returns every member whether or not it is implemented, so callers wanting only usable
        // shops must filter with IsImplemented. A newly added member shows up here automatically,
        // but until both switches gain an arm for it, it is labelled by its enum name and reported
        // as not implemented.
        return Enum.GetValues<ShopType>();
    }
}
