using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using ClosedXML.Excel;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Services;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    readonly SettingsService _settings;
    readonly HttpClient _http;
    readonly ObservableCollection<OrderItem> _pending = new();
    readonly ObservableCollection<OrderItem> _completed = new();
    readonly ObservableCollection<OrderItem> _else = new();

    string _logPath = "";
    OrderType? _selectedCategory;

    // Classification totals (counts by OrderType)
    int _sheetCount, _offsetCount, _refundCount;

    // Live extension-connection state. Driven by Alive messages from the
    // page-side content script; the watchdog flips us back to disconnected if
    // no heartbeat arrives for a while.
    bool _extConnected;
    /// <summary>
    /// MinValue means no heartbeat has been seen yet, so any staleness check treats the extension
    /// as disconnected until the first Alive arrives.
    /// </summary>
    DateTime _extLastSeenUtc = DateTime.MinValue;
    /// <summary>
    /// With heartbeats every 5 s, 12 s tolerates one missed beat plus jitter before the watchdog
    /// reports the extension as disconnected.
    /// </summary>
    const double ExtStaleSeconds = 12; // > 2 heartbeat intervals (5 s)

    // Settings dialog state
    bool _settingsOpen;
    IReadOnlyList<GSheetOption>? _cachedSheets;

    public MainPage()
    {
        InitializeComponent();

        _settings = new SettingsService();

        // Force the dark color scheme regardless of the OS theme.
        Application.Current!.UserAppTheme = AppTheme.Dark;

        _http = new HttpClient();
        // The Cache-Control: no-cache default rides on every request this client sends, so
        // responses are not served from an intermediate cache.
        _http.DefaultRequestHeaders.TryAddWithoutValidation("Cache-Control", "no-cache");

        _logPath = DevicePaths.DefaultLogPath();
        LogPathSettings.Text = _logPath;

        CategoryFilters.ItemsSource = Enum.GetValues<OrderType>();
        PendingList.ItemsSource = _pending;
        CompletedList.ItemsSource = _completed;
        ElseList.ItemsSource = _else;
        // -1 starts the pending list with no selection.
        PendingList.SelectedIndex = -1;
        CategoryFilters.SelectionChanged += (_, _) => ApplyFilters();

        // Settings must be loaded before the UI is refreshed and before the Monitoring flag is
        // read below.
        _settings.Load();
        RefreshSettingsUi();

        // Restore whether the log is being watched. This only (re)starts the
        // watcher; it never compiles or renames an orders-file, so a re-launch
        // can't trigger an extraction.
        if (_settings.Monitoring)
            _ = StartMonitoring();

        // Restore the persisted language.
        _ = I18nService.LoadSavedLanguageAsync();

        // Re-apply chrome on every localization change.
        I18nService.Instance.PropertyChanged += OnLanguageChanged;

        // Watch the log so freshly-captured deltas append automatically with
        // no Compile press needed.
        FolderWatcherService.LogChanged += OnLogChanged;

        // Browser-extension channel: orders-file delivery over HTTP only.
        var bridge = BridgeService.Instance;
        bridge.OrdersFileReceived += OnBridgeOrdersFileReceived;
        // Page-side RPC: Excel reads/writes, sheet picker, tab refresh.
        bridge.ExcelRequested += OnBridgeExcelRequested;
        bridge.SheetsRequested += OnBridgeSheetsRequested;
        bridge.RefreshRequested += OnBridgeRefreshRequested;
        // Connection status: heartbeat-driven Alive pill + watchdog reconcile.
        bridge.AliveReceived += async tabId => await MainThread.InvokeOnMainThreadAsync(() => OnBridgeAlive(tabId));
        bridge.TabLifecycleChanged += async () => await MainThread.InvokeOnMainThreadAsync(ReconcileConnectionState);
        _ = bridge.StartAsync();

        ApplyFilters();
    }

    // ---------------- Settings (modal) -----------------

    public void OpenSettings()
    {
        _settingsOpen = true;
        PeltavanApp.Current?.AppShell.Overlay.IsOpen = true;
        RefreshSettingsUi();
        _ = LoadSheetsAsync();
    }

    void RefreshSettingsUi()
    {
        // Index 1 means a source is configured and index 0 means none, so the picker's item order
        // must match this mapping.
        SettingsSource.SelectedIndex = _settings.SourceConfigured ? 1 : 0;
        SettingsBotenum.Text = _settings.Botenum;
        SettingsSpreadsheetId.Text = _settings.SpreadsheetId;
        SettingsSheetLabel.Text = _settings.SheetId is long gid
            ? T.SetupModalSheetItem(gid)
            : T.SetupModalMainSheet;
        // A blank stored ID shows the default, so clearing the field falls back to the default
        // instead of showing an empty box.
        SettingsAdministratorId.Text = string.IsNullOrWhiteSpace(_settings.AdministratorId)
            ? settingsDefaultAdministratorId
            : _settings.AdministratorId;
        SettingsMonitoring.Text = _settings.Monitoring ? T.Stop : T.Watch;
        LogPathSettings.Text = _logPath;
    }

    string settingsDefaultAdministratorId => SettingsService.DefaultAdministratorId;

    // Kintone REST configuration, persisted on every change.

    public string? KintoneDomain  { get => _settings.KintoneDomain;  set { _settings.KintoneDomain = value; _settings.Save(); } }
    /// <summary>
    /// Each setter saves immediately, so assigning several fields writes the settings once per
    /// field.
    /// </summary>
    public string? KintoneApiToken { get => _settings.KintoneApiToken; set { _settings.KintoneApiToken = value; _settings.Save(); } }
    public string? KintoneAppId   { get => _settings.KintoneAppId;   set { _settings.KintoneAppId = value; _settings.Save(); } }

    /// <summary>Lowercase unique supplier set of the current Pending
    /// orders. Recomputes on demand.</summary>
    public IReadOnlyList<string> PendingSuppliers()
        => _pending.Select(o => (o.Supplier ?? "").ToLowerInvariant())
                   .Where(s => !string.IsNullOrEmpty(s))
                   .Distinct().OrderBy(s => s).ToList();

    // ---------------- Actions -----------------

    OneDriveAppClient? _oneDrive;

    string? _pendingOneDriveDriveId;

    void OnLanguageChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // "Item[]" is the indexer change notification, raised when localized strings are swapped,
        // so the settings labels are re-read then too.
        if (e.PropertyName is "Language" or "Item[]")
            RefreshSettingsUi();
    }

    /// <summary>
    /// The log watcher raises this off the UI thread; compiling updates the bound collections, so
    /// it is posted to the main thread and not awaited.
    /// </summary>
    void OnLogChanged() => MainThread.BeginInvokeOnMainThread(() => _ = OnCompileClick());
}
