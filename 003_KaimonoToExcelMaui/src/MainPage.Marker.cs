/*
 * Adds to the MainPage page a private, sealed nested type holding only an empty constructor.
 */
using Microsoft.Maui.Controls;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    private sealed class Marker
    {
        public Marker()
        {
        }
    }
}
