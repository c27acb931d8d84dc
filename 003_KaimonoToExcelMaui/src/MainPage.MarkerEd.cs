/*
 * Nests a sealed class in MainPage whose public parameterless constructor does nothing.
 */
using Microsoft.Maui.Controls;

namespace KaimonoToExcel.Maui
{
    public partial class MainPage : ContentPage
    {
        private sealed partial class ed
        {
            public ed() { }
        }
    }
}
