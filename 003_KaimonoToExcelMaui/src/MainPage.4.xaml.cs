using Microsoft.Maui.Controls;
using KaimonoToExcel.Services;
using Syncfusion.Maui.DataGrid;
using Windows.Storage.Pickers;
using KaimonoToExcel.Services.Sites.Rakuten;
using System.Net.Http;
using System.Web;
using CommunityToolkit.Mvvm.Input;
using WinRT.Interop;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Media;
using Windows.ApplicationModel.DataTransfer;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Devices;
using Windows.UI.Core.Preview;
using System.Text.Json;


namespace KaimonoToExcel.Maui;
public partial class MainPage: ContentPage {
}
