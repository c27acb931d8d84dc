/*
 * Holds one purchased line item as bindable properties, each generated by the toolkit from a
 * private field so that setting it raises a change notification. The subtotal and the formatted
 * date and money strings are read-only properties computed on each read. They raise no
 * notification of their own, so the partial change hooks at the end raise them by name when a
 * source property changes. Nothing here validates the money fields or ties them to each other;
 * each is stored as given.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace KaimonoToExcel.Maui.Models;

/// <summary>
/// 注文アイテムを表すクラス
/// </summary>
public partial class OrderItem : ObservableObject
{
	[ObservableProperty]
	private int _no;
	[ObservableProperty]
	private string _imageUrl = string.Empty;
	[ObservableProperty]
	private string _itemUrl = string.Empty; // 商品詳細ページのURL
	[ObservableProperty]
	private string _store = string.Empty; // あんしん補償 or 購入証明書
	[ObservableProperty]
	private DateTime _orderDate; // 注文日
	[ObservableProperty]
	private DateTime? _shippingDate; // 発送日
	[ObservableProperty]
	private string _seller = string.Empty; // Yahoo! or 店舗名
	[ObservableProperty]
	private string _companyName = string.Empty; // 会社名
	[ObservableProperty]
	private string _orderId = string.Empty; // 注文番号（購入証明書PDFの左上から取得）
	[ObservableProperty]
	private string _purchaseType = string.Empty; // 店舗注文 or ネット注文
	[ObservableProperty]
	private string _orderCode = string.Empty; // 注文コード（注文明細ページから取得）
	[ObservableProperty]
	private string _productName = string.Empty;
	[ObservableProperty]
	private string _storeName = string.Empty; // 店舗名（Yahoo!ショッピング or 実店舗名）
	[ObservableProperty]
	private decimal _unitPrice;
	/// <summary>
	/// Defaults to one, so a new item's Subtotal equals its UnitPrice until a quantity is set.
	/// </summary>
	[ObservableProperty]
	private int _quantity = 1;
	[ObservableProperty]
	private string _option = string.Empty;
	[ObservableProperty]
	private decimal _itemDiscount; // 商品値引き
	[ObservableProperty]
	private decimal _priceWithoutTax; // 商品代金
	[ObservableProperty]
	private decimal _tax; // 消費税等
	[ObservableProperty]
	private decimal _shippingFee; // 送料
	[ObservableProperty]
	private decimal _giftWrapping; // ラッピング代
	[ObservableProperty]
	private decimal _usedPoints; // 利用ポイント
	[ObservableProperty]
	private decimal _giftCard; // ギフトカード
	[ObservableProperty]
	private decimal _payPayUsed; // PayPay残高利用
	[ObservableProperty]
	private decimal _discount; // その他割引（お買い物特典クーポン等）
	[ObservableProperty]
	private string _discountType = string.Empty; // クーポン種類
	[ObservableProperty]
	private decimal _billedAmount;
	[ObservableProperty]
	private decimal _paymentFee; // 決済手数料
	[ObservableProperty]
	private string _paymentMethod = string.Empty;
	[ObservableProperty]
	private DateTime? _billingDate; // 請求日
	[ObservableProperty]
	private string _cardLast4Digits = string.Empty;
	[ObservableProperty]
	private string _paymentId = string.Empty;
	[ObservableProperty]
	private string _externalOrderId = string.Empty;
	[ObservableProperty]
	private string _deliveryCompany = string.Empty;
	[ObservableProperty]
	private string _trackingNumber = string.Empty;
	[ObservableProperty]
	private DateTime? _deliveryDate; // 配送サービス完了日
	[ObservableProperty]
	private string _shippingAddress = string.Empty;
	[ObservableProperty]
	private string _transactionUrl = string.Empty;
	[ObservableProperty]
	private string _receiptUrl = string.Empty;
	[ObservableProperty]
	private string _orderDetailUrl = string.Empty;
	[ObservableProperty]
	private string _settleId = string.Empty; // 決済ID
	[ObservableProperty]
	private bool _isStore; // 実店舗注文かどうか
	[ObservableProperty]
	private Color _backgroundColor = Colors.Transparent;
	[ObservableProperty]
	private Color _textColor = Color.FromArgb("#1E293B");

	// ハイライト色の定義
	public static readonly Color AlternateBackgroundColor = Color.FromArgb("#E6F0FF");
	public static readonly Color DefaultBackgroundColor = Colors.White;

	// --- 計算プロパティ ---

	/// <summary>
	/// 小計（単価 × 数量）
	/// </summary>
	public decimal Subtotal => UnitPrice * Quantity;

	/// <summary>
	/// OrderDate を表示用フォーマット（yyyy/MM/dd）で返す
	/// </summary>
	public string OrderDateText => OrderDate.ToString("yyyy/MM/dd");
	/// <summary>
	/// A null date gives an empty string instead of a formatted one; the slash in the custom format
	/// is the current culture's date separator.
	/// </summary>
	public string ShippingDateText => ShippingDate?.ToString("yyyy/MM/dd") ?? "";
	public string DeliveryDateText => DeliveryDate?.ToString("yyyy/MM/dd") ?? "";
	public string BillingDateText => BillingDate?.ToString("yyyy/MM/dd") ?? "";

	// 表示用プロパティ（ゼロや未入力は空文字）
	public string UnitPriceText => UnitPrice.ToString("N0");
	/// <summary>
	/// Recomputed from Subtotal on each read, so it follows price and quantity without storing a
	/// value of its own.
	/// </summary>
	public string SubtotalText => Subtotal.ToString("N0");
	public string BilledAmountText => BilledAmount.ToString("N0");
	/// <summary>
	/// Only amounts above zero are shown, and zero or a negative amount gives an empty string. N0
	/// rounds to whole units with group separators, so 1500 becomes "1,500" in a culture that
	/// groups with commas.
	/// </summary>
	public string ShippingFeeText => ShippingFee > 0 ? ShippingFee.ToString("N0") : "";
	public string UsedPointsText => UsedPoints > 0 ? UsedPoints.ToString("N0") : "";
	public string GiftCardText => GiftCard > 0 ? GiftCard.ToString("N0") : "";
	public string DiscountText => Discount > 0 ? Discount.ToString("N0") : "";
	/// <summary>
	/// True when the order number begins with an uppercase D; an empty OrderId gives false.
	/// </summary>
	public bool IsDigital => OrderId.StartsWith("D");

	// --- プロパティ変更時の再計算 ---

	partial void OnOrderDateChanged(DateTime value) => OnPropertyChanged(nameof(OrderDateText));
	partial void OnShippingDateChanged(DateTime? value) => OnPropertyChanged(nameof(ShippingDateText));
	/// <summary>
	/// Subtotal depends on both price and quantity, so this hook and the quantity hook raise the
	/// same two names. For example, a price of 1200 with a quantity of 3 notifies a Subtotal of
	/// 3600.
	/// </summary>
	partial void OnUnitPriceChanged(decimal value)
	{
		OnPropertyChanged(nameof(Subtotal));
		OnPropertyChanged(nameof(SubtotalText));
	}
	partial void OnQuantityChanged(int value)
	{
		OnPropertyChanged(nameof(Subtotal));
		OnPropertyChanged(nameof(SubtotalText));
	}
	partial void OnShippingFeeChanged(decimal value) => OnPropertyChanged(nameof(ShippingFeeText));
	partial void OnUsedPointsChanged(decimal value) => OnPropertyChanged(nameof(UsedPointsText));
	partial void OnGiftCardChanged(decimal value) => OnPropertyChanged(nameof(GiftCardText));
	partial void OnDiscountChanged(decimal value) => OnPropertyChanged(nameof(DiscountText));
	partial void OnBilledAmountChanged(decimal value) => OnPropertyChanged(nameof(BilledAmountText));
	partial void OnBillingDateChanged(DateTime? value) => OnPropertyChanged(nameof(BillingDateText));
	partial void OnDeliveryDateChanged(DateTime? value) => OnPropertyChanged(nameof(DeliveryDateText));
}
