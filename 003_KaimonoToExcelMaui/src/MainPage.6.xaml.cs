using System.Text.Json;
using KaimonoToExcel.Maui.Platforms.Windows.Services;
using KaimonoToExcel.Maui.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
}
