using System.Text.Json;
using ClosedXML.Excel;
using HtmlAgilityPack;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
#if ANDROID
using Android.Content;
using Android.Provider;
#endif

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    private sealed partial class Context { public Context() { } }
}
