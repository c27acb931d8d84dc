/*
 * Checks how cache profile folders are listed, named, renamed and deleted under a fresh temp base
 * folder. The base holds one active EBWebView folder and two archives whose timestamps are written
 * in different forms. The first test builds the view model through the app's real service
 * registrations. The other two tests use the service directly.
 */
using System.Text;
using KaimonoToExcel.Maui.Services;
using KaimonoToExcel.Maui.ViewModels;
using KaimonoToExcel.Maui.Views;
using Microsoft.Extensions.DependencyInjection;

namespace KaimonoToExcel.Maui.Tests;

// The active EBWebView (named in Shift_JIS), one archive stamped by the batches (with a dot) and one without.
public class CacheProfileTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance gives every test its own folder, so the delete and rename tests
    /// cannot affect each other.
    /// </summary>
    readonly string _base = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid());
    readonly CacheProfileService _service;

    public CacheProfileTests()
    {
        _service = new CacheProfileService(_base);
        foreach (var d in new[] { "EBWebView", "EBWebView.20251103.142530", "EBWebView.20251020091500" })
            Directory.CreateDirectory(Path.Combine(_base, d));
        // The name file is written in Shift_JIS with a trailing CRLF. The listing test expects the
        // name to come back decoded and trimmed.
        File.WriteAllText(Path.Combine(_base, "EBWebView", "pelrira.txt"), "仕事用\r\n", Encoding.GetEncoding("Shift_JIS"));
    }

    public void Dispose() => Directory.Delete(_base, true);

    [Fact]
    public void ListsActiveAndArchivedProfiles()
    {
        // As the app builds the screen: MauiProgram's registrations, the folder the WebView2 variable names.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", _base);
        var page = MauiProgram.CreateMauiApp().Services.GetRequiredService<CacheManagerPage>();
        // The variable is process-wide, so it is cleared as soon as the page is resolved.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", null);
        var vm = (CacheManagerViewModel)page.BindingContext;
        // The active profile comes first, then the archives in timestamp order: 20251020091500
        // sorts before 20251103.142530, whichever way the stamp is written.
        Assert.Equal(["EBWebView", "EBWebView.20251020091500", "EBWebView.20251103.142530"], vm.Profiles.Select(p => p.DirectoryName));
        // The stamp 142530 shows as 14:25, so seconds are dropped both from the display text and
        // from ClearedAt. The active profile has no date and shows a fixed label instead.
        Assert.Equal(["現在のキャッシュ", "2025/10/20 09:15", "2025/11/03 14:25"], vm.Profiles.Select(p => p.ClearedAtDisplay));
        Assert.Equal([null, new DateTime(2025, 10, 20, 9, 15, 0), new DateTime(2025, 11, 3, 14, 25, 0)], vm.Profiles.Select(p => p.ClearedAt));
        Assert.Equal(("仕事用", true), (vm.Profiles[0].CustomName, vm.Profiles[0].IsActive));
        Assert.Same(vm.Profiles[0], vm.SelectedProfile);
    }

    [Fact]
    public async Task RenamesTheSelectedProfile()
    {
        var vm = new CacheManagerViewModel(_service);
        vm.SelectedProfile = vm.Profiles[2];
        vm.EditName = "家族用";
        await vm.RenameProfileCommand.ExecuteAsync(null);
        // Renaming writes the new name plus a newline into the selected profile's name file, which
        // is read back here with File.ReadAllText's default decoding.
        Assert.Equal("家族用" + Environment.NewLine, File.ReadAllText(Path.Combine(_base, "EBWebView.20251103.142530", "pelrira.txt")));
        Assert.Equal(("家族用", "キャッシュ名を変更しました。"), (vm.Profiles[2].CustomName, vm.StatusMessage));

        vm.SelectedProfile = null;
        // With nothing selected, the rename command is expected to set a prompt in StatusMessage
        // rather than throw.
        await vm.RenameProfileCommand.ExecuteAsync(null);
        Assert.Equal("プロファイルを選択してください。", vm.StatusMessage);
    }

    [Fact]
    public async Task DeletesOnlyArchivedProfiles()
    {
        var profiles = _service.ListProfiles();
        // Index 1 is the oldest archive, given the order the listing test checks.
        await _service.DeleteProfileAsync(profiles[1]);
        Assert.False(Directory.Exists(profiles[1].DirectoryPath));
        // Deleting the active profile must throw InvalidOperationException and leave its folder in
        // place.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _service.DeleteProfileAsync(profiles[0]));
        Assert.True(Directory.Exists(profiles[0].DirectoryPath));
        Assert.Equal(2, _service.ListProfiles().Count);
    }
}
