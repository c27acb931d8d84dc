namespace KaimonoToExcel.Maui
{
    public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class dy
        {
        }
    }
}
