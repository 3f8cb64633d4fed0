/*
 * Code-behind that sets a new view model as the binding context and loads linked accounts shortly
 * after the page appears. It recomputes the total whenever the selection changes and shows an
 * alert when paying leaves an error.
 */
using AlleRix.Constants;
using AlleRix.Resources.Languages;
using AlleRix.ViewModels;

namespace AlleRix.Views.Payment;

public partial class PayLinkedAccountPage : ContentPage
{
    private readonly PayLinkedAccountViewModel _viewModel;

    public PayLinkedAccountPage()
    {
        InitializeComponent();
        BindingContext = _viewModel = new PayLinkedAccountViewModel();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Waits PageAppearingDelay before loading. OnAppearing runs on every appearance, so the
        // accounts reload each time the page is shown again.
        await Task.Delay(AppConstants.PageAppearingDelay);
        _viewModel.LoadAccountsCommand.Execute(null);
    }

    private void OnSelectAllChanged(object sender, CheckedChangedEventArgs e)
    {
        foreach (var account in _viewModel.LinkedAccounts)
            account.IsSelected = e.Value;
        _viewModel.UpdateTotalAmountToPay();
    }

    private void OnAccountChanged(object sender, EventArgs e)
    {
        _viewModel.UpdateTotalAmountToPay();
    }

    private async void OnPayClicked(object sender, EventArgs e)
    {
        // Clears any earlier error first, so a stale error does not raise the alert after a
        // successful payment.
        _viewModel.Error = null;
        await _viewModel.ProceedExecute();
        if (_viewModel.Error != null)
            await DisplayAlert("Error", _viewModel.Error.ErrorMessage, AppResources.OkText);
    }
}
