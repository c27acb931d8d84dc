/*
 * Handles the sheet picker buttons, a separate window for editing the item-name examples, and the
 * order grid's row height, filter and cell style events. Sheet choices move names from _allSheets
 * into _selectedSheets. The example editor turns _replacementExamples into one text block and
 * splits it back on save, then writes every config value. While a grid filter changes, the rows in
 * view are copied to _lastFilteredData and HideZeroItem is off; once the filter has changed, both
 * are reset.
 */
using Syncfusion.Maui.DataGrid;
using KaimonoToExcel.Maui.Constants;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using KaimonoToExcel.Maui.Business;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.Services;
using Color = Microsoft.Maui.Graphics.Color;

namespace KaimonoToExcel.Maui;

public partial class MainPage : ContentPage
{
    private async void SelectSheetButton_Clicked(object? sender, EventArgs e)
    {
        // The result is the text of the chosen button, or null when the sheet is dismissed;
        // passing null as the destruction button shows none.
        var action = await DisplayActionSheet("シートを選択してください", "キャンセル", null, _allSheets.ToArray());
        // The cancel label is checked because choosing cancel returns that text; Contains keeps a
        // sheet from being added twice.
        if (action != null && action != "キャンセル" && !_selectedSheets.Contains(action))
        {
            _selectedSheets.Add(action);
        }
    }

    private void SelectAllSheetsButton_Clicked(object? sender, EventArgs e)
    {
        // The spread builds a new list, so later additions to _selectedSheets leave _allSheets
        // unchanged.
        _selectedSheets = [.. _allSheets];
    }

    private void ExampleEditButton_Clicked(object? sender, EventArgs e)
    {
        // The window opens 100 units right of and below the first app window, which must exist.
        var editor = new Window {
            Title = "品名の例を編集",
            Width = 500,
            Height = 500,
            MinimumWidth = 400,
            MinimumHeight = 380,
            X = Application.Current!.Windows[0].X + 100,
            Y = Application.Current!.Windows[0].Y + 100,
        };

        var label = new Label { Text = "品名の例を編集:" };
        var editorEntry = new Editor {
            Text = string.Join("\r", _replacementExamples),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            AutoSize = EditorAutoSizeOption.TextChanges,
        };

        var scrollView = new ScrollView { Content = editorEntry };

        var saveButton = new Button { Text = "保存" };
        saveButton.Clicked += (s, _) => {
            _replacementExamples.Clear();
            foreach (var item in (editorEntry.Text ?? string.Empty).Split('\r')) {
                _replacementExamples.Add(item);
            }
            // Saving here writes all config values, not only the examples, before SaveConfig
            // persists them.
            _configService.SaveDownloadFilePath(SaveDir);
            _configService.SaveLogFilePath(LogDir);
            _configService.SaveSheetId(CurrentSpreadSheetId);
            _configService.SaveExamples(_replacementExamples);
            SaveConfig();
            Application.Current!.CloseWindow(editor);
        };

        var cancelButton = new Button { Text = "キャンセル" };
        cancelButton.Clicked += (s, _) => {
            Application.Current!.CloseWindow(editor);
        };

        var buttonArea = new HorizontalStackLayout {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.End,
            Spacing = 5,
            Children = {
                new Button { Text = "置換パターンを整形", Command = ReplacePatternCommand },
                new Label(),
                saveButton,
                cancelButton,
            }
        };

        var grid = new Grid {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions = [
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto },
            ],
            Padding = new Thickness(10),
        };
        grid.Add(label, 0, 0);
        grid.Add(scrollView, 0, 1);
        grid.Add(buttonArea, 0, 2);

        editor.Page = new ContentPage { Content = grid };

        // The window is not modal, so this method returns as soon as it opens.
        Application.Current!.OpenWindow(editor);
    }

    void _OrderDataGrid_QueryRowHeight(object? sender, DataGridQueryRowHeightEventArgs e)
    {
        if (e.RowIndex is 0 or > 1000) {
            // 見出し行、または終端行の高さを設定しない
            e.Handled = true;
        }
    }

    void _OrderDataGrid_FilterChanging(object? sender, FilterChangingEventArgs e)
    {
        // The rows still in view are copied before the new filter applies; a row that is not an
        // OrderItem is stored as null.
        HideZeroItem = false;
        _lastFilteredData = [];
        foreach (var item in e.View) {
            _lastFilteredData.Add(item as OrderItem);
        }
    }

    void _OrderDataGrid_FilterChanged(object? sender, FilterChangedEventArgs e)
    {
        HideZeroItem = true;
        _lastFilteredData = [];
    }

    void _OrderDataGrid_QueryCellStyle(object? sender, DataGridQueryCellStyleEventArgs e)
    {
        if (e.RowIndex is 0 or > 1000) {
            // 見出し行、または終端行の色を設定しない
            e.Handled = true;
            return;
        }
        // Even rows get light gray and odd rows keep the default, so row 2 is gray and row 3 is
        // not.
        if (e.RowIndex % 2 == 0) {
            e.Style!.BackgroundColor = Color.FromUint(0xfff5f5f5);
        }
    }
}
