/*
 * Carries one order's price, shipping, points, coupon discount, total, quantity, payment method,
 * card digits, and cancellation and books flags as settable properties; Quantity starts at 1 and
 * the strings start empty.
 */
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services;

public class RakutenOrderDetail
{
    public string OrderId { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public decimal ShippingFee { get; set; }
    public decimal UsedPoints { get; set; }
    public decimal CouponDiscount { get; set; }
    public decimal TotalAmount { get; set; }
    public int Quantity { get; set; } = 1;
    public string PaymentMethod { get; set; } = "";
    public string CardLast4 { get; set; } = "";
    public bool IsCancelled { get; set; }
    public bool IsBooks { get; set; }
}
