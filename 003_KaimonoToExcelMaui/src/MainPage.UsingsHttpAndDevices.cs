using Microsoft.Maui.Controls;
using System.Net.Http;
using System.Web;
using CommunityToolkit.Mvvm.Input;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Media;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Devices;
using System.Text.Json;


namespace KaimonoToExcel.Maui;
public partial class MainPage: ContentPage {
}
