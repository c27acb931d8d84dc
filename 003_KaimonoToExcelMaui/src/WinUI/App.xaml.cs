using Microsoft.UI.Xaml;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace KaimonoToExcel.Maui.WinUI;

public partial class App : Microsoft.Maui.MauiWinUIApplication
{
    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        // WebView2 のユーザーデータフォルダを実行ファイルの隣（キャッシュ画面と再起動バッチが扱う場所）に設定
        // （MSIX パッケージの LocalCache が書き込み不可になる 0x80070005 エラーの回避）
        var webView2Folder = Path.Combine(AppContext.BaseDirectory, "KaimonoToExcel.Maui.exe.WebView2");
        // WebView2 reads this variable when its environment is created, so it must be set before
        // InitializeComponent and before any WebView starts.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", webView2Folder);

        this.InitializeComponent();
    }

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
