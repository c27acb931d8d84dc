using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;
using Syncfusion.Maui.DataGrid;

#if IOS
using UIKit;
#elif ANDROID
using Android.Content;
using AndroidActivity = Android.App.Activity;
#endif



namespace KaimonoToExcel.Maui
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            BindingContext = new MainPageModel(new PageService());
        }

        public class ItemsToQuotesConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
            {
                IEnumerable<OrderItem> items = value as IEnumerable<OrderItem> ?? Enumerable.Empty<OrderItem>();
                ObservableCollection<string> quotes = new ObservableCollection<string>();
                foreach (OrderItem item in items) { if (!quotes.Contains(item.QuoteNumber)) { quotes.Add(item.QuoteNumber); } }
                ObservableCollection<string> ordered = new ObservableCollection<string>(quotes.OrderByDescending((q) => { return q.ToString().Length > 5 ? int.TryParse(q.ToString().Substring(5, q.Length - 5), out int result) ? result : int.MaxValue : int.MaxValue; }));
                return ordered;
            }
            public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => null;
        }

        private void SyncTotalAndCustomis(string option)
        {
            MainPageModel vm = BindingContext as MainPageModel;
            OrderItem selected = orderItemGrid.SelectedItem as OrderItem;
            if (vm == null || selected == null) { return; }
            if (option == "Total" && totalCost.SelectedItem is PriceData ps) { if (cost.SelectedItem is PriceData pr) { if (!ReferenceEquals(ps, pr)) { cost.SelectedItem = ps; } } else { cost.SelectedItem = ps; } return; }
            if ((option == "Customis" || option == "CDSOnly") && cost.SelectedItem is PriceData ps2) { if (totalCost.SelectedItem is PriceData pr2) { if (!ReferenceEquals(ps2, pr2)) { totalCost.SelectedItem = ps2; } } else { totalCost.SelectedItem = ps2; } }
        }

        public class QuoteGroup : List<OrderItem>
        {
            public bool HasCredit { get; set; }
            public QuoteGroup(string name, bool isCredit, IEnumerable<OrderItem> items) : base(items) { Name = name; HasCredit = isCredit; }
            public string Name { get; set; }
            public string Color { get => HasCredit ? "#FF0000" : ""; set => HasCredit = value == "#FF0000"; }
        }
    }
}
