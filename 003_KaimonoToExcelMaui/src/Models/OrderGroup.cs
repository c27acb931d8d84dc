/*
 * Holds one order's details as raw text fields and turns the split order and delivery date parts
 * into nullable dates only when they form a real calendar date. Clear returns an instance to its
 * freshly constructed state, and Clone makes a separate copy, so one instance can be filled,
 * copied out and reset again.
 */
using System;

namespace KaimonoToExcel.Maui.Models
{
    public class OrderGroup
    {
        public string OrderId { get; set; } = string.Empty;
        public string Year { get; set; } = string.Empty;
        public string Month { get; set; } = string.Empty;
        public string Day { get; set; } = string.Empty;
        public string DeliverYear { get; set; } = string.Empty;
        public string DeliverMonth { get; set; } = string.Empty;
        public string DeliverDay { get; set; } = string.Empty;
        public string DeliverDayOrWeek { get; set; } = string.Empty;
        public string Price { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Author { get; set; } = string.Empty;
        public string ProductGroupName { get; set; } = string.Empty;
        public string Seller { get; set; } = string.Empty;
        public string Num { get; set; } = string.Empty;
        public string PaymentMethod { get; set; } = string.Empty;
        public string CardPartialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Starts false, and Clear sets it back to false.
        /// </summary>
        public bool IsFinished { get; set; } = false;

        /// <summary>
        /// Returns null unless Year, Month and Day all parse as integers and form a valid date; for
        /// example Month "2" and Day "30" parse, but the DateTime constructor throws, and the catch
        /// turns that into null.
        /// </summary>
        public DateTime? GetOrderDate()
        {
            if (int.TryParse(Year, out int y) && int.TryParse(Month, out int m) && int.TryParse(Day, out int d))
            {
                try { return new DateTime(y, m, d); }
                catch { return null; }
            }
            return null;
        }

        /// <summary>
        /// Same rule as GetOrderDate, using only the three Deliver date parts; DeliverDayOrWeek
        /// plays no part in the result.
        /// </summary>
        public DateTime? GetDeliveryDate()
        {
            if (int.TryParse(DeliverYear, out int y) && int.TryParse(DeliverMonth, out int m) && int.TryParse(DeliverDay, out int d))
            {
                try { return new DateTime(y, m, d); }
                catch { return null; }
            }
            return null;
        }

        /// <summary>
        /// Puts every field back to its initial value, so a reused instance matches a new one.
        /// </summary>
        public void Clear()
        {
            OrderId = Year = Month = Day = DeliverYear = DeliverMonth = DeliverDay = DeliverDayOrWeek = "";
            Price = Title = Author = ProductGroupName = Seller = Num = PaymentMethod = CardPartialNumber = "";
            IsFinished = false;
        }

        /// <summary>
        /// Copies every property; because strings are immutable, later changes to either object do
        /// not affect the other.
        /// </summary>
        public OrderGroup Clone()
        {
            return new OrderGroup
            {
                Year = Year, Month = Month, Day = Day,
                OrderId = OrderId,
                DeliverYear = DeliverYear, DeliverMonth = DeliverMonth, DeliverDay = DeliverDay, DeliverDayOrWeek = DeliverDayOrWeek,
                Price = Price, Author = Author, ProductGroupName = ProductGroupName, Seller = Seller, Title = Title, Num = Num,
                PaymentMethod = PaymentMethod, CardPartialNumber = CardPartialNumber, IsFinished = IsFinished
            };
        }
    }
}
