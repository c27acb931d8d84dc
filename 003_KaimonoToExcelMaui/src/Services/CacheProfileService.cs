/*
 * Lists, labels, deletes and swaps WebView2 user-data folders under one base path. ListProfiles
 * returns the active EBWebView folder first, then its archived EBWebView.<suffix> siblings, each
 * labelled from its folder-name stamp and an optional pelrira.txt name. Clearing or switching
 * cannot rename folders while the app holds them, so those paths label the active folder if it has
 * no name yet, write a batch file, start it and quit. The batch then waits, renames the folders
 * and relaunches the executable.
 */
using System.Diagnostics;
using System.Text;
using KaimonoToExcel.Maui.Models;

namespace KaimonoToExcel.Maui.Services
{
    /// <summary>
    /// Manages WebView2 user-data folders: the active EBWebView folder plus archived
    /// EBWebView.&lt;suffix&gt; siblings. Each can be named through a pelrira.txt file.
    /// </summary>
    public class CacheProfileService
    {
        private readonly string? _basePathOverride;

        /// <summary>
        /// Runs once before any use of the class; without this provider registration,
        /// Encoding.GetEncoding("Shift_JIS") throws on .NET Core, and ReadProfileName depends on
        /// it.
        /// </summary>
        static CacheProfileService()
        {
            // Register Shift_JIS encoding provider (needed to read/write Shift_JIS pelrira.txt files on all platforms)
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public CacheProfileService() { }

        public CacheProfileService(string basePathOverride)
        {
            _basePathOverride = basePathOverride;
        }

        /// <summary>
        /// The override wins, then the WEBVIEW2_USER_DATA_FOLDER variable if non-empty, then a
        /// folder beside the executable; every other path in this class is built from this result.
        /// </summary>
        public string GetBasePath()
        {
            if (_basePathOverride != null) return _basePathOverride;

            // .NET MAUI uses an environment variable to define the WebView2 cache location
            var envPath = Environment.GetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER");
            if (!string.IsNullOrEmpty(envPath))
            {
                return envPath;
            }

            // Default WebView2 user data folder next to the executable
            return Path.Combine(AppContext.BaseDirectory, "KaimonoToExcel.Maui.exe.WebView2");
        }

        public string GetActiveDirectoryName() => "EBWebView";

        public string GetCurrentCachePath()
            => Path.Combine(GetBasePath(), GetActiveDirectoryName());

        public string GetMacContainerLibraryPath()
            => Microsoft.Maui.Storage.FileSystem.AppDataDirectory;

        /// <summary>
        /// The active entry is always added first, even when its folder does not exist yet; its
        /// CustomName is then empty.
        /// </summary>
        public List<CacheProfile> ListProfiles()
        {
            var basePath = GetBasePath();
            var activeDirName = GetActiveDirectoryName();
            var profiles = new List<CacheProfile>();

            // Active cache
            var activePath = GetCurrentCachePath();
            profiles.Add(new CacheProfile
            {
                DirectoryPath = activePath,
                DirectoryName = activeDirName,
                IsActive = true,
                ClearedAtDisplay = "現在のキャッシュ",
                CustomName = ReadProfileName(activePath)
            });

            // Timestamp-versioned profiles
            if (Directory.Exists(basePath))
            {
                // EBWebView itself also matches EBWebView.* (a trailing .* matches a name with no
                // extension), so it is skipped below; it is listed above as the active cache.
                var oldDirs = Directory.GetDirectories(basePath, activeDirName + ".*");
                // Names share one prefix and fixed-width digit stamps, so text order matches time
                // order.
                Array.Sort(oldDirs); // Ensure chronological oldest first

                foreach (var dir in oldDirs)
                {
                    var name = Path.GetFileName(dir);
                    if (name == activeDirName) continue;
                    // The batches write the stamp as yyyyMMdd.HHmmss; its dots are removed first.
                    var suffix = name.Substring(activeDirName.Length + 1).Replace(".", "");
                    var profile = new CacheProfile { DirectoryPath = dir, DirectoryName = name };

                    // A suffix under 13 characters is shown raw, so hand-named folders still
                    // appear in the list.
                    if (suffix.Length >= 13)
                    {
                        var year = suffix.Substring(0, 4);
                        var month = suffix.Substring(4, 2);
                        var day = suffix.Substring(6, 2);
                        var hour = suffix.Substring(8, 2);
                        var min = suffix.Substring(10, 2);
                        profile.ClearedAtDisplay = $"{year}/{month}/{day} {hour}:{min}";

                        // Only the first 12 digits are parsed. If they are not a valid time,
                        // ClearedAt keeps its default while the display text is still set.
                        if (DateTime.TryParseExact(suffix.Substring(0, 12), "yyyyMMddHHmm",
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out DateTime dt))
                        {
                            profile.ClearedAt = dt;
                        }
                    }
                    else
                    {
                        profile.ClearedAtDisplay = suffix;
                    }

                    // Read optional custom name from pelrira.txt
                    profile.CustomName = ReadProfileName(dir);
                    profiles.Add(profile);
                }
            }

            return profiles;
        }

        /// <summary>
        /// A missing file gives an empty name. The file is read as UTF-8 first; a U+FFFD in the
        /// result marks bytes that are not valid UTF-8, and the file is then re-read as Shift_JIS.
        /// The trailing CR/LF trim removes the newline that RenameProfileAsync appends.
        /// </summary>
        public string ReadProfileName(string directoryPath)
        {
            var pelriraPath = Path.Combine(directoryPath, "pelrira.txt");
            if (!File.Exists(pelriraPath)) return string.Empty;
            try
            {
                // Try UTF-8 first
                var text = File.ReadAllText(pelriraPath, Encoding.UTF8);
                if (text.Contains('\uFFFD'))
                {
                    // Replacement character present - file is Shift_JIS
                    var sjis = Encoding.GetEncoding("Shift_JIS");
                    text = File.ReadAllText(pelriraPath, sjis);
                }
                return text.TrimEnd('\r', '\n');
            }
            catch
            {
                // If the first read throws, Shift_JIS is tried once more; a second failure returns
                // an empty name.
                try { return File.ReadAllText(pelriraPath, Encoding.GetEncoding("Shift_JIS")).TrimEnd('\r', '\n'); }
                catch { return string.Empty; }
            }
        }

        /// <summary>
        /// Creates the folder if it is missing, so the active entry can be named before WebView2
        /// has created it. It writes UTF-8 and updates the in-memory CustomName so the list needs
        /// no reload.
        /// </summary>
        public async Task RenameProfileAsync(CacheProfile profile, string newName)
        {
            if (!Directory.Exists(profile.DirectoryPath))
                Directory.CreateDirectory(profile.DirectoryPath);
            await File.WriteAllTextAsync(Path.Combine(profile.DirectoryPath, "pelrira.txt"), newName + Environment.NewLine, Encoding.UTF8);
            profile.CustomName = newName;
        }

        /// <summary>
        /// The active folder is refused because the running WebView2 holds it. Task.Run keeps the
        /// recursive delete off the caller's thread; a folder that is already gone is skipped.
        /// </summary>
        public async Task DeleteProfileAsync(CacheProfile profile)
        {
            if (profile.IsActive)
                throw new InvalidOperationException("現在使用中のキャッシュは物理削除できません。" + Environment.NewLine +
                    "「キャッシュクリア」か「キャッシュ変更」を行ってから削除してください。");
            await Task.Run(() => { if (Directory.Exists(profile.DirectoryPath)) Directory.Delete(profile.DirectoryPath, recursive: true); });
        }

        public async Task ClearCacheAndRestartAsync()
        {
            await WindowsClearCacheAndRestart();
        }

        /// <summary>
        /// Switching to the active entry is refused, since the batch would move EBWebView onto
        /// itself.
        /// </summary>
        public async Task SwitchProfileAndRestartAsync(CacheProfile profile)
        {
            if (profile.IsActive)
                throw new InvalidOperationException("選択行は、既に現在使用中のキャッシュです。");

            await WindowsSwitchProfileAndRestart(profile);
        }

        // --- Windows implementation ---
        // Background batch file that performs the folder renames and restarts the app.
        private async Task WindowsClearCacheAndRestart()
        {
            var basePath = GetBasePath();
            var activeDirName = GetActiveDirectoryName();
            var activePath = Path.Combine(basePath, activeDirName);
            var exePath = Path.Combine(AppContext.BaseDirectory, "KaimonoToExcel.Maui.exe");
            var batPath = Path.Combine(AppContext.BaseDirectory, "ClearCache.bat");
            string pelriraFile = Path.Combine(activePath, "pelrira.txt");
            // The label is written only when the active folder exists and has no name yet. After
            // the move, the archived copy then shows when it was cleared, and a name the user gave
            // is kept.
            if (Directory.Exists(activePath) && !File.Exists(pelriraFile))
            {
                var dtClear = DateTime.Now;
                // This text uses the time now; the batch builds the folder stamp later from %date%
                // and %time%, so the two can differ by a few seconds.
                string reasonStr = $"{dtClear:yyyy}年{dtClear:MM}月{dtClear:dd}日{dtClear:HH}時{dtClear:mm}分{dtClear:ss}秒にクリアされたキャッシュ";
                await File.WriteAllTextAsync(pelriraFile, reasonStr + Environment.NewLine, Encoding.UTF8);
            }

            // The batch waits 3 seconds so the app can exit and release WebView2 file locks before
            // the move. %time% has a leading space before 10 o'clock, so it is replaced with 0.
            // The %date% offsets expect a yyyy/MM/dd style date. The batch is UTF-8 and switches cmd
            // to code page 65001 first, so non-ASCII folder names reach move and start intact.
            var batContent =
                $"@echo off\r\n" +
                $"chcp 65001 > nul\r\n" +
                $"timeout /t 3 > nul\r\n" +
                $"set time2=%time: =0%\r\n" +
                $"move \"{activePath}\" \"{basePath}\\{activeDirName}.%date:~0,4%%date:~5,2%%date:~8,2%.%time2:~0,2%%time2:~3,2%%time2:~6,2%\"\r\n" +
                $"timeout /t 2 > nul\r\n" +
                $"start \"\" \"{exePath}\"\r\n" +
                $"exit 0\r\n";

            // Written without a BOM, because cmd would read BOM bytes as part of the first
            // command, @echo off.
            await File.WriteAllTextAsync(batPath, batContent, new UTF8Encoding(false));
            // UseShellExecute lets the shell run the .bat file directly. The batch outlives the
            // app and relaunches it.
            Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = batPath, UseShellExecute = true, CreateNoWindow = true });
            // Quitting releases the WebView2 file locks during the batch's 3-second wait before
            // the move.
            Application.Current?.Quit();
        }

        private async Task WindowsSwitchProfileAndRestart(CacheProfile profile)
        {
            var basePath = GetBasePath();
            var activeDirName = GetActiveDirectoryName();
            var activePath = Path.Combine(basePath, activeDirName);
            var exePath = Path.Combine(AppContext.BaseDirectory, "KaimonoToExcel.Maui.exe");
            // Same steps as clearing, with a second move that brings the chosen archive into the
            // active name.
            var batPath = Path.Combine(AppContext.BaseDirectory, "ChangeCache.bat");
            string pelriraFile = Path.Combine(activePath, "pelrira.txt");
            if (Directory.Exists(activePath) && !File.Exists(pelriraFile))
            {
                var dtClear = DateTime.Now;
                string reasonStr = $"{dtClear:yyyy}年{dtClear:MM}月{dtClear:dd}日{dtClear:HH}時{dtClear:mm}分{dtClear:ss}秒にクリアされたキャッシュ";
                await File.WriteAllTextAsync(pelriraFile, reasonStr + Environment.NewLine, Encoding.UTF8);
            }

            var batContent =
                $"@echo off\r\n" +
                $"chcp 65001 > nul\r\n" +
                $"timeout /t 3 > nul\r\n" +
                $"set time2=%time: =0%\r\n" +
                $"move \"{activePath}\" \"{basePath}\\{activeDirName}.%date:~0,4%%date:~5,2%%date:~8,2%.%time2:~0,2%%time2:~3,2%%time2:~6,2%\"\r\n" +
                $"move \"{profile.DirectoryPath}\" \"{activePath}\"\r\n" +
                $"timeout /t 2 > nul\r\n" +
                $"start \"\" \"{exePath}\"\r\n" +
                $"exit 0\r\n";

            // Same no-BOM rule as ClearCache.bat, since this batch also starts with @echo off.
            await File.WriteAllTextAsync(batPath, batContent, new UTF8Encoding(false));
            Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = batPath, UseShellExecute = true, CreateNoWindow = true });
            Application.Current?.Quit();
        }

    }
}
