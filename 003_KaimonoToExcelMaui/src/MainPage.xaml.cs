using System.Text.Json;
using Microsoft.Maui.Controls;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        // Loads the XAML layout; named controls are null until this runs.
        InitializeComponent();
    }

    private sealed class en
    {
        public en()
        {
        }
    }
}
