using System.Text.Json;
using KaimonoToExcel.Maui.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
}
