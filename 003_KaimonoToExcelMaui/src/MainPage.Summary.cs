using KaimonoToExcel.Maui.Models;
using System.Net.Http;
using System.Web;
using KaimonoToExcel.Maui.Services;
using ClosedXML.Excel;

namespace KaimonoToExcel.Maui;

/// <summary>
/// Main page of the application
/// </summary>
public partial class MainPage : ContentPage
{
}
