using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Net.Http;
using System.Text.Json;
using HtmlAgilityPack;
using ClosedXML.Excel;
using KaimonoToExcel.Maui.Converters;
using KaimonoToExcel.Maui.Models;

#if WINDOWS
using Microsoft.Maui.Platform;
using KaimonoToExcel.Maui.Services;
#endif

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    static readonly HttpClient client = new();
}
