/*
 * Declares an empty, sealed, private class nested inside the MainPage page.
 */
using Microsoft.Maui.Controls;
namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
  private sealed class em { }
}
