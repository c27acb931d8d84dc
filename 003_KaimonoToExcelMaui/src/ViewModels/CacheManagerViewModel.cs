/*
 * Backs a browser-cache management screen. It keeps the list of cache profiles read from
 * CacheProfileService, tracks the selected profile and an editable name, and exposes commands to
 * clear, switch, rename and delete profiles. Commands that show dialogs take the page from the
 * first application window and do nothing if there is none. Rename and delete reload the list
 * afterwards, while clear and switch call service methods named to restart the program. Errors are
 * caught and shown through StatusMessage.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;
using Microsoft.Maui.Controls;

namespace KaimonoToExcel.Maui.ViewModels;

public partial class CacheManagerViewModel : ObservableObject
{
    private readonly CacheProfileService _service;

    [ObservableProperty]
    private ObservableCollection<CacheProfile> _profiles = new();

    [ObservableProperty]
    private CacheProfile? _selectedProfile;

    [ObservableProperty]
    private string _editName = string.Empty;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    public CacheManagerViewModel(CacheProfileService service)
    {
        _service = service;
        // Loading here fills the list before first display; selecting the first profile also fills
        // EditName through OnSelectedProfileChanged.
        LoadProfiles();
    }

    public void LoadProfiles()
    {
        // The old selection is remembered by DirectoryPath because the list is rebuilt from the
        // service, so a row is found again by matching its path.
        var previousPath = SelectedProfile?.DirectoryPath;
        Profiles.Clear();
        foreach (var profile in _service.ListProfiles())
        {
            Profiles.Add(profile);
        }

        if (previousPath is not null)
        {
            SelectedProfile = Profiles.FirstOrDefault(p => p.DirectoryPath == previousPath);
        }

        // Falls back to the first row when nothing was selected or the old path is gone; with an
        // empty list SelectedProfile stays null.
        if (SelectedProfile is null)
        {
            SelectedProfile = Profiles.FirstOrDefault();
        }
    }

    [RelayCommand]
    private async Task ClearCache()
    {
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page is null) return;

        var confirm = await page.DisplayAlert(
            "ブラウザキャッシュのクリア",
            "全てのネットショップのログイン等の情報をクリアしてしまいます。" + Environment.NewLine +
            "プログラム(KaimonoToExcel)は再起動されます。" + Environment.NewLine +
            "よろしいですか？",
            "はい", "いいえ");

        if (!confirm) return;

        try
        {
            await _service.ClearCacheAndRestartAsync();
        }
        catch (Exception ex)
        {
            StatusMessage = $"エラー: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task SwitchProfile()
    {
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page is null) return;

        if (SelectedProfile is null)
        {
            StatusMessage = "プロファイルを選択してください。";
            return;
        }

        // An active profile is turned away before any confirmation, so choosing the cache already
        // in use never reaches the restarting service call.
        if (SelectedProfile.IsActive)
        {
            await page.DisplayAlert("キャッシュ変更",
                "選択行は、既に現在使用中のキャッシュです。",
                "OK");
            return;
        }

        var confirm = await page.DisplayAlert(
            "ブラウザキャッシュの変更",
            "全てのネットショップのログイン等の情報を選択行のキャッシュに変更します。" + Environment.NewLine +
            "プログラム(KaimonoToExcel)は再起動されます。" + Environment.NewLine +
            "よろしいですか？",
            "はい", "いいえ");

        if (!confirm) return;

        try
        {
            await _service.SwitchProfileAndRestartAsync(SelectedProfile);
        }
        catch (Exception ex)
        {
            StatusMessage = $"エラー: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task RenameProfile()
    {
        if (SelectedProfile is null)
        {
            StatusMessage = "プロファイルを選択してください。";
            return;
        }

        try
        {
            // EditName is passed exactly as typed, and nothing here checks it for being empty.
            await _service.RenameProfileAsync(SelectedProfile, EditName);
            // Reloading shows the new name, and the path match in LoadProfiles keeps the same row
            // selected.
            LoadProfiles();
            StatusMessage = "キャッシュ名を変更しました。";
        }
        catch (Exception ex)
        {
            StatusMessage = $"エラー: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task DeleteProfile()
    {
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page is null) return;

        if (SelectedProfile is null)
        {
            StatusMessage = "プロファイルを選択してください。";
            return;
        }

        if (SelectedProfile.IsActive)
        {
            await page.DisplayAlert("削除不可",
                "現在使用中のキャッシュは物理削除できません。" + Environment.NewLine +
                "「キャッシュクリア」か「キャッシュ変更」を行ってから削除してください。",
                "OK");
            return;
        }

        var confirm = await page.DisplayAlert("ブラウザキャッシュ履歴の削除",
            "選択行のキャッシュ履歴情報を削除します。" + Environment.NewLine +
            "よろしいですか？",
            "はい", "いいえ");

        if (!confirm) return;

        try
        {
            await _service.DeleteProfileAsync(SelectedProfile);
            LoadProfiles();
            // Setting this after LoadProfiles overrides its fallback to the first row, so no row
            // stays selected after a delete and EditName becomes empty.
            SelectedProfile = null;
            StatusMessage = "キャッシュ履歴を削除しました。";
        }
        catch (Exception ex)
        {
            StatusMessage = $"エラー: {ex.Message}";
        }
    }

    /// <summary>
    /// The toolkit calls this hook on every selection change, so EditName always shows the selected
    /// profile's CustomName, or is empty when there is none.
    /// </summary>
    partial void OnSelectedProfileChanged(CacheProfile? value)
    {
        EditName = value?.CustomName ?? string.Empty;
    }
}
