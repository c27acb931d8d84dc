using KaimonoToExcel.Core;
using KaimonoToExcel.Maui.Models;
using System.Net.Http;
using System.Web;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using KaimonoToExcel.Maui.Services;
using KaimonoToExcel.Cli;
using ClosedXML.Excel;

namespace KaimonoToExcel.Maui;

/// <summary>
/// Main page of the application
/// </summary>
public partial class MainPage : ContentPage
{
}
