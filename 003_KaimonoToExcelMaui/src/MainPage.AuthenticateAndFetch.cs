/*
 * Code-behind for the main page: it creates a MainPageViewModel as its binding context and
 * forwards each button click to the matching async command on that view model. After
 * authentication it rebuilds the warning log panel by hand. Quantity entries are cleaned up before
 * the view model is asked to recompute that row's total. Each click handler does nothing unless
 * the binding context is a MainPageViewModel.
 */
namespace KaimonoToExcel.Maui;

using CommunityToolkit.Mvvm.Input;
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.ViewModels;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
        BindingContext = new MainPageViewModel();
    }

    private async void OnAuthenticateClicked(object? sender, EventArgs e)
    {
        if (BindingContext is MainPageViewModel viewModel)
        {
            await viewModel.AuthenticateCommand.ExecuteAsync(null);

            if (viewModel.IsWarningLogVisible)
            {
                // The panel is filled only after the command has finished, the view model reports
                // the log as visible, and a 100 ms pause has passed.
                await Task.Delay(100);
                AddWarningLogItems(viewModel.WarningLog);
            }
        }
    }

    private void AddWarningLogItems(IEnumerable<string> logItems)
    {
        // Clearing first means a repeated authentication replaces the earlier log lines instead of
        // appending to them.
        WarningLogPanel.Children.Clear();

        bool isFirst = true;
        foreach (var logText in logItems)
        {
            // Only the first entry gets the lighter background, and every later entry uses the
            // darker one.
            var line = new Border
            {
                BackgroundColor = isFirst ? Color.FromArgb("#FFF9E6") : Color.FromArgb("#FFF3CD"),
                Padding = 10
            };

            var label = new Label
            {
                Text = logText,
                FontFamily = "MS Gothic, Consolas, monospace",
                FontSize = 12,
                TextColor = Colors.Black,
                LineBreakMode = LineBreakMode.CharacterWrap
            };

            line.Content = label;
            WarningLogPanel.Children.Add(line);
            isFirst = false;
        }
    }

    private async void OnFetchClicked(object? sender, EventArgs e)
    {
        if (BindingContext is MainPageViewModel viewModel)
        {
            await viewModel.FetchCommand.ExecuteAsync(null);
        }
    }

    private async void OnUpdateStatusClicked(object? sender, EventArgs e)
    {
        if (BindingContext is MainPageViewModel viewModel)
        {
            await viewModel.UpdateStatusCommand.ExecuteAsync(null);
        }
    }

    private async void OnProgressDateClicked(object? sender, EventArgs e)
    {
        if (BindingContext is MainPageViewModel viewModel)
        {
            await viewModel.UpdateProgressDateCommand.ExecuteAsync(null);
        }
    }

    private async void OnTrackingNumberClicked(object? sender, EventArgs e)
    {
        if (BindingContext is MainPageViewModel viewModel)
        {
            await viewModel.UpdateTrackingNumberCommand.ExecuteAsync(null);
        }
    }

    private async void OnQuantityChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is not Entry entry || entry.BindingContext is not OrderItem item)
            return;

        var text = entry.Text ?? string.Empty;

        foreach (var c in text)
        {
            // Any non-digit strips all non-digits at once, so "1a2" becomes "12".
            if (!char.IsDigit(c))
            {
                entry.Text = new string(text.Where(char.IsDigit).ToArray());
                break;
            }
        }

        // Leading zeros are dropped, so "007" becomes "7". Empty text or a value too large for int
        // becomes "0". QuantityText is set only when the text changes here.
        var newText = int.TryParse(entry.Text, out var val) ? val.ToString() : "0";
        if (entry.Text != newText)
        {
            entry.Text = newText;
            item.QuantityText = newText;
        }

        if (BindingContext is MainPageViewModel viewModel)
        {
            // The row total is recalculated on every text change, even when nothing was corrected.
            await viewModel.UpdateRowTotalForItemAsync(item);
        }
    }
}
