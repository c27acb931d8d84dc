/*
 * Supplies a per-platform log folder and an append helper that never throws, falling back to
 * standard error.
 */
namespace KaimonoToExcel.Maui.Services;

/// <summary>
/// デバッグログ出力先ヘルパー。
/// </summary>
internal static class DebugLogHelper
{
    /// <summary>
    /// ログ保存先ディレクトリを返す。
    /// Windows: %LocalApplicationData%\KaimonoToExcel\logs\
    /// その他: 一時フォルダ/KaimonoToExcel/
    /// </summary>
    internal static string LogDirectory
    {
        get
        {
            string dir;
            if (OperatingSystem.IsWindows())
            {
                dir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "KaimonoToExcel", "logs");
            }
            else
            {
                dir = Path.Combine(
                    Path.GetTempPath(),
                    "KaimonoToExcel");
            }
            // A creation failure is swallowed, so the returned path may not exist.
            try { Directory.CreateDirectory(dir); } catch { }
            return dir;
        }
    }

    /// <summary>
    /// ログの書き込みに失敗してもアプリを停止させず、標準エラー(Console)へフォールバック出力する。
    /// </summary>
    internal static void SafeAppendLog(string path, string text)
    {
        try
        {
            File.AppendAllText(path, text);
        }
        catch
        {
            // The fallback drops trailing whitespace, and a failure here is swallowed too.
            try { Console.Error.WriteLine(text.TrimEnd()); } catch { }
        }
    }
}
