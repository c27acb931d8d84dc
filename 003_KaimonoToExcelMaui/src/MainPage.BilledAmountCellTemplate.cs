/*
 * Builds a grid-cell template that shows an order item's billed amount text in that item's own
 * text and background colors.
 */
using Microsoft.Maui.Controls;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui
{
    public partial class MainPage : ContentPage
    {
        private static DataTemplate CreateBilledAmountCellTemplate()
        {
            // The factory runs for each created cell, so no Label is shared between cells.
            return new DataTemplate(() =>
            {
                var label = new Label();
                // These typed bindings read from the cell's BindingContext, which is expected to
                // be an OrderItem.
                label.SetBinding(Label.TextProperty, static (OrderItem item) => item.BilledAmountText);
                label.SetBinding(Label.TextColorProperty, static (OrderItem item) => item.TextColor);
                label.SetBinding(VisualElement.BackgroundColorProperty, static (OrderItem item) => item.BackgroundColor);
                return label;
            });
        }
    }
}
