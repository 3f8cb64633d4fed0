/*
 * Code-behind for changing the password. It first checks that the three password fields are filled
 * and that the new password matches its confirmation. When a connection is available, it builds a
 * ChangePasswordRequest from the current base model and the entered passwords, sends it, and shows
 * each response message as a notification. Exceptions are logged and reported with a snackbar.
 */
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;
using Tally.Engage.Models;
using Tally.Engage.Models.Customer;

namespace AlleRix.Views.Account;

public partial class ChangePasswordPage : ContentPage
{
    readonly CustomerAccountApiManager _apiManager = new();

    public ChangePasswordPage()
    {
        InitializeComponent();
    }

    async void OnSubmitTapped(object sender, EventArgs args)
    {
        // All three validators are refreshed before any of them is checked, so every empty field
        // shows its state at once; the short-circuiting check below would otherwise refresh only
        // up to the first invalid field.
        RequiredCurrentValidator.RefreshValidation();
        RequiredNewValidator.RefreshValidation();
        RequiredConfirmValidator.RefreshValidation();
        if (!RequiredCurrentValidator.IsValid || !RequiredNewValidator.IsValid || !RequiredConfirmValidator.IsValid)
        {
            Utils.ShowSnackBar(AppResources.RequiredFieldsDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            return;
        }
        // The match check runs only after every field is filled, and a mismatch returns without a
        // snackbar.
        ConfirmValidator.RefreshValidation();
        if (!ConfirmValidator.IsValid)
            return;

        await AppShell.ExecuteIfConnected(async () =>
        {
            try
            {
                // Copies the shared BaseModel fields into a new request; the mapper configuration
                // is rebuilt on every submit.
                var mapper = new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<BaseModel, ChangePasswordRequest>()).CreateMapper();
                var request = mapper.Map<ChangePasswordRequest>(AppShell.CurrentBaseModel());
                request.OldPassword = entryCurrentPassword.Text;
                request.NewPassword = entryNewPassword.Text;

                var result = await _apiManager.UpdateUserPassword(request);
                // A null message list is treated as empty. Information messages show as success,
                // and every other type shows as an error.
                foreach (var response in result.ResponseMessages ?? [])
                {
                    Utils.ShowNotification(response.Message, response.MessageType == ResponseMessageType.Information ? ToastNotificationType.Success : ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, GetType().Name);
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            }
        });
    }
}
