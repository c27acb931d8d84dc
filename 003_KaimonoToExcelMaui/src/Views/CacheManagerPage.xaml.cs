/*
 * Binds the injected view model to a page of cache profiles, keeps the list's selection and the
 * view model's SelectedProfile in step, and closes the page as a modal.
 */
using KaimonoToExcel.Maui.Models;
using KaimonoToExcel.Maui.ViewModels;

namespace KaimonoToExcel.Maui.Views;

public partial class CacheManagerPage : ContentPage
{
    public CacheManagerPage(CacheManagerViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;

        // Runs after load, so profiles filled in after construction still get a default pick. Both
        // the view model and the list are set so they agree.
        Loaded += (_, _) =>
        {
            if (viewModel.Profiles.Count > 0 && viewModel.SelectedProfile is null)
            {
                viewModel.SelectedProfile = viewModel.Profiles[0];
                ProfileList.SelectedItem = viewModel.Profiles[0];
            }
        };
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // An emptied selection is ignored, so the view model keeps its last profile.
        if (BindingContext is CacheManagerViewModel viewModel && e.CurrentSelection.Count > 0)
        {
            viewModel.SelectedProfile = e.CurrentSelection[0] as CacheProfile;
        }
    }

    private async void OnCloseClicked(object sender, EventArgs e)
    {
        // Falls back to the first window's root page. If neither modal stack has entries, nothing
        // is popped.
        if (Navigation.ModalStack.Count > 0)
            await Navigation.PopModalAsync();
        else if (Application.Current?.Windows.FirstOrDefault()?.Page is { } page
                 && page.Navigation.ModalStack.Count > 0)
        {
            await page.Navigation.PopModalAsync();
        }
    }
}
