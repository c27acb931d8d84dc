using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using HtmlAgilityPack;
using KaimonoToExcel.Maui.Models;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Services;
using Syncfusion.Maui.DataGrid;

#if WINDOWS
using KaimonoToExcel.Maui.Platforms.Windows;
using Microsoft.UI.Xaml;
#endif

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    private readonly ObservableCollection<OrderItem> _items = [];
    private readonly Dictionary<string, string> _addressSheetIdMap = [];
    private readonly Dictionary<string, string> _addressSheetDisplayMap = [];
    private readonly Dictionary<string, string> _addressSpreadsheetIdMap = [];
    private readonly Dictionary<string, string> _addressSpreadsheetDisplayMap = [];
    private readonly HashSet<string> _removedActiveItemKeys = [];
    private readonly HashSet<string> _removedCompleteItemKeys = [];
    private readonly HashSet<string> _guidedModalSelectionStepIds = [];
    private readonly HashSet<int> _autoHiddenColumnIndexes = [];
    private readonly Dictionary<string, bool> _customerListVisibilityByAddress = [];
    private string? _applyPreviousAddress;
    private string? _selectedAddress;
    private CancellationTokenSource? _addressDebounce;
    private CancellationTokenSource? _selectedItemsBadgeCts;
    private System.Timers.Timer? _guidedModalTimer;
    private int _guidedModalRemainingSeconds;
    private ModalActionMode _modalActionMode = ModalActionMode.None;
    private List<DataGridColumn>? _dataGridColumns;
    private bool _hasUnsavedExcelOutput;

    public string SelectedAddress
    {
        get => _selectedAddress ?? string.Empty;
        private set => _selectedAddress = value;
    }

    public ObservableCollection<OrderItem> Items => _items;

    private async void OnApplyAddressSelectionClicked(object sender, EventArgs e)
    {
        if (AddressPicker.SelectedItem is not string displayedAddress
            || string.IsNullOrWhiteSpace(displayedAddress))
        {
            return;
        }

        EnsureAddressChangeAllowed();

        var appSettings = AppSettings.Load();
        if (!TryGetSpreadsheetId(displayedAddress, appSettings, out var spreadsheetId))
        {
            AddressInfoLabel.Text = UsesLocalOnlyExecution
                ? Sheets.GetMessage("localOnly.workspaceMissing")
                : Sheets.GetMessage("addressInfo.noSpreadsheetId");
            return;
        }

        Sheets.SetSpreadsheetId(spreadsheetId, persist: true);
        _selectedAddress = displayedAddress;
        var saved = Sheets.LoadSelectedEntries();
        await SearchItemsAsync();
        _applyPreviousAddress = null;
        ApplyPreviousAddressButton.IsVisible = false;
        SaveCurrentEntriesToWorkbook(saved);
    }

    private async void OnApplyPreviousAddressClicked(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(_applyPreviousAddress))
        {
            return;
        }

        EnsureAddressChangeAllowed();

        var previousAddress = _applyPreviousAddress;
        var appSettings = AppSettings.Load();
        if (!TryGetSpreadsheetId(previousAddress, appSettings, out var spreadsheetId))
        {
            AddressInfoLabel.Text = UsesLocalOnlyExecution
                ? Sheets.GetMessage("localOnly.workspaceMissing")
                : Sheets.GetMessage("addressInfo.noSpreadsheetId");
            return;
        }

        Sheets.SetSpreadsheetId(spreadsheetId, persist: true);
        _selectedAddress = previousAddress;
        var saved = Sheets.LoadSelectedEntries();
        await SearchItemsAsync();
        _applyPreviousAddress = null;
        ApplyPreviousAddressButton.IsVisible = false;
        SaveCurrentEntriesToWorkbook(saved);
    }

    private void UpdateApplyPreviousAddressButtonVisibility()
    {
        if (string.IsNullOrWhiteSpace(_applyPreviousAddress))
        {
            ApplyPreviousAddressButton.IsVisible = false;
            return;
        }

        ApplyPreviousAddressButton.Text = Sheets.GetMessage("address.applyPreviousButton", _applyPreviousAddress);
        ApplyPreviousAddressButton.IsVisible = true;
    }

    private static Microsoft.Maui.Controls.DataTemplate CreateUsedPointsCellTemplate()
    {
        return new Microsoft.Maui.Controls.DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, static (OrderItem item) => item.UsedPointsText);
            label.SetBinding(Label.TextColorProperty, static (OrderItem item) => item.TextColor);
            label.SetBinding(VisualElement.BackgroundColorProperty, static (OrderItem item) => item.BackgroundColor);
            return label;
        });
    }
}
