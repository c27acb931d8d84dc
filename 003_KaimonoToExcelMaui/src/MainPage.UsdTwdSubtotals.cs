/*
 * Builds a cell template whose label shows an order item's subtotal text and colors, and rewrites
 * or recolors the items when the user or admin check state changes. The label picks up each
 * rewrite through its bindings to the item properties.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Mvvm.ComponentModel;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    private static DataTemplate CreateSubtotalTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, static (OrderItem b) => b.SubtotalText);
            label.SetBinding(Label.TextColorProperty, static (OrderItem b) => b.TextColor, BindingMode.TwoWay);
            label.SetBinding(VisualElement.BackgroundColorProperty, static (OrderItem b) => b.BackgroundColor, BindingMode.TwoWay);
            return label;
        });
    }

    partial void OnIsChecked_userChanged()
    {
        if (IsChecked_user)
        {
            // ToList copies the items into a List so that ForEach can be used; the user format
            // adds the TWD amount between the USD subtotal and the weight.
            OrderItems.ToList().ForEach(
            b => b.SubtotalText = 
            $"⚠️ 小計金額: {b.Subtotal} 美金 (台幣: {b.SubtotalTWD}元) ({b.Weight})gr");
            return;
            
        }
        // Reached only when the user check is off, so the TWD amount is left out.
        OrderItems.ToList().ForEach(b=>b.SubtotalText=$"⚠️ 小計金額: {b.Subtotal} 美金 ({b.Weight})gr");
    }

    partial void OnIsChecked_adminChanged()
    {
        if (IsChecked_admin)
        {
            // Only items whose Checked is exactly true are recolored blue on an AliceBlue
            // background.
            OrderItems.Where(b=>b.Checked==true).ToList().ForEach(b =>
            {
                b.TextColor = Colors.Blue;
                b.BackgroundColor = Colors.AliceBlue;
                
            });
            
        }
    }
}
