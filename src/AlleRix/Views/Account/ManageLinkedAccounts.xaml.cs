/*
 * Lets the user link an account by typing its number, and unlink an existing one after confirming.
 * Both actions go through the view model and then reload the linked list with GetLinkedAccounts
 * before the result shows as a toast, so the list is already current when the message appears. The
 * same view model instance is kept in _viewModel and set as the binding context. Accounts load
 * when the page appears, after a fixed delay.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.ApplicationModel;
using Tally.Engage.Models;
using Tally.Engage.Models.Customer;
using AlleRix.Constants;
using AlleRix.Resources.Languages;
using AlleRix.ViewModels;

namespace AlleRix.Views.Account;

public partial class ManageLinkedAccounts : ContentPage
{
    private readonly ManageLinkedAccountsViewModel _viewModel;

    public ManageLinkedAccounts()
	{
		InitializeComponent();
		BindingContext = _viewModel = new ManageLinkedAccountsViewModel();
	}

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Task.Delay(AppConstants.PageAppearingDelay);
        // The type check skips loading if something has replaced the binding context since the
        // constructor set it.
        if (BindingContext is ManageLinkedAccountsViewModel viewModel)
        {
            viewModel.LoadAccountsCommand.Execute(null);
        }
    }

    private async void OnLinkAccountClicked(object sender, EventArgs e)
    {
        var inputAccountNumber = AccountNumberEntry.Text;
        if (string.IsNullOrWhiteSpace(inputAccountNumber))
        {
            Utils.ShowNotification(AppResources.EnterValidAccountText, ToastNotificationType.Info);
            return;
        }

        // The button stays disabled for the whole link request and the list refresh that follows.
        OnIsBusy(true);
        var response = await _viewModel.LinkAccount(inputAccountNumber);
        await _viewModel.GetLinkedAccounts();
        OnIsBusy(false);
        DisplayResponseMessage(response);
        // The entry is cleared whether linking succeeded or failed.
        AccountNumberEntry.Text = "";
    }

    private async void OnDeLinkAccountClicked(object sender, EventArgs e)
    {
        // Only a button whose CommandParameter is a string account id starts an unlink. Any other
        // sender is ignored.
        if (sender is Button button && button.CommandParameter is string accountId)
        {
            var accountNumber = _viewModel.GetAccountNumberById(accountId);
            // The dialog title shows the account number looked up from the id. Unlinking runs only
            // if the user picks Yes.
            if (await DisplayAlert(string.Format(AppResources.DelinkAccountWarningTitleText, accountNumber), AppResources.DelinkAccountWarningMessageDesc, AppResources.YesText, AppResources.NoText))
            {
                await DelinkAccountAsync(accountId);
            }
        }
    }

    private async Task DelinkAccountAsync(string accountId)
    {
        ShowProgress();
        var response = await _viewModel.DeLinkAccount(accountId);
        await _viewModel.GetLinkedAccounts();
        HideProgress();
        DisplayResponseMessage(response);
    }

    private void DisplayResponseMessage(AccountResponse response)
    {
        // The code is compared case-insensitively, so "SUCCESS" shows a success toast and any
        // other code shows an error toast. A null response shows nothing.
        if (response != null &&
            response.ResultCode.ToLower() == "Success".ToLower())
        {
            Utils.ShowNotification(response.ResultMsg.ToString(),ToastNotificationType.Success);
        }
        else if(response != null)
        {
            Utils.ShowNotification(response.ResultMsg.ToString(),ToastNotificationType.Error);
        }
    }

    private void ShowProgress()
    {
    }

    private void HideProgress()
    {
    }

    async void OnIsBusy(bool value)
    {
        if (value)
        {
            // Disabling the button blocks a second tap while a request is running.
            btnLinkAccount.IsEnabled = false;
            btnLinkAccount.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnLinkAccount.IsEnabled = true;
            btnLinkAccount.Text = AppResources.LinkAccountBtnText;
            InnerActivityIndicator.IsVisible = false;
        }
        InnerActivityIndicator.IsRunning = value;
    }
}
