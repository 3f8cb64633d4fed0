/*
 * Shows the signed-in customer's profile, fills its fields from the API once the page has loaded,
 * and sends edited values back when Save is tapped. Both the load and the save run inside
 * AppShell.ExecuteIfConnected; any exception is logged, and a snackbar appears after the catch.
 * The "editable" query value sets isEditScreen and the view model. The loader then reads that flag
 * to decide whether the ID validators are forced valid.
 */
using System.Linq;
using AlleRix.Constants;
using AlleRix.ViewModels;
using Tally.Engage.Models;
using System.Globalization;
using AlleRix.Managers;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Account;

public partial class MyProfilePage : IQueryAttributable
{
    /// <summary>
    /// One manager instance serves both the details fetch in OnLoaded and the update in
    /// OnSaveTapped.
    /// </summary>
    readonly CustomerAccountApiManager _apiManager = new();
    /// <summary>
    /// Defaults to false when no "editable" value arrives, so the ID validators are then forced
    /// valid.
    /// </summary>
    bool isEditScreen;

    public MyProfilePage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The key match is case-sensitive. A missing key yields a default pair with a null Value,
        // which fails the bool pattern below and leaves the flag and BindingContext unchanged.
        var valueObject = query.FirstOrDefault(a => a.Key.Equals("editable")).Value;
        if (valueObject is bool value)
        {
            isEditScreen = value;
            BindingContext = new ProfileViewModel(value);
        }
    }

    async void OnLoaded(object sender, EventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            // Set inside the catch so the snackbar is shown only after the try/catch has finished.
            var showAlert = false;
            try
            {
                var accountItems = await _apiManager.GetCustomerDetails(AppShell.CurrentBaseModel());
                txtAccountNameEn.Text = accountItems.AccountName;
                txtAccountNameAr.Text = accountItems.AccountNameAlt;
                entryEmail.Text = accountItems.Email;
                entryPostalAddress.Text = accountItems.Address;
                entryEmirate.Text = accountItems.Suburb;
                txtCountry.Text = accountItems.State;

                var types = new Dictionary<string, string>
                {
                    { "EMIRATES", "Emirates Id" },
                    { "PASSPORT", "Passport" }
                };

                // Normalize and map CustIdType
                var custType = accountItems.CustIdType?.ToUpper() ?? "EMIRATES";
                // A null CustIdType was already turned into "EMIRATES". An unknown code such as
                // "DRIVING" gives null here, which equals no picker item, so the index stays -1
                // and the picker keeps its current selection.
                var selectedValue = types.ContainsKey(custType) ? types[custType] : null;

                // Find the index of the matching value in the ItemsSource
                var selectedIndex = pickerDocumentType.ItemsSource.Cast<string>()
                    .Select((value, idx) => new { Value = value, Index = idx })
                    .FirstOrDefault(item => string.Equals(item.Value, selectedValue, StringComparison.OrdinalIgnoreCase))?
                    .Index ?? -1;

                // Set the SelectedIndex if a match is found
                if (selectedIndex != -1)
                {
                    pickerDocumentType.SelectedIndex = selectedIndex;
                }

                // When not editing, both ID validators report valid whatever the fields hold.
                requiredEmiratesIDValidator.ForceValid = !isEditScreen;
                requiredPassportIDValidator.ForceValid = !isEditScreen;

                // Any type other than "EMIRATES", including an unknown one, takes the passport
                // branch.
                if (custType == "EMIRATES")
                {
                    // Hyphens become spaces for display, so "12-34" shows as "12 34".
                    txtEmiratesId.Text = accountItems.CustIdCode != null ? accountItems.CustIdCode.Replace('-', ' ') : string.Empty;
                    stackPassport.IsVisible = false;
                }
                else
                {
                    txtPassport.Text = accountItems.CustIdCode;
                    stackEmirates.IsVisible = false;
                }

                if (accountItems.CustIdDate != null)
                {
                    // The API value must match this exact pattern. Any other shape throws
                    // FormatException, which the catch turns into the error snackbar.
                    DateTime dateTime = DateTime.ParseExact(accountItems.CustIdDate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    var formattedDate = dateTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    CultureInfo culture = new CultureInfo("en-GB");
                    // Formatting to dd/MM/yyyy and parsing back keeps only the day. A value
                    // stamped 10:30:00 reaches the picker at midnight.
                    DateTime dateTimeFormat = DateTime.ParseExact(formattedDate, "dd/MM/yyyy", culture);
                    pickerDate.Date = dateTimeFormat;
                }

                txtPhoneNumber.Text = accountItems.PhoneNo;
                entryMobile.Text = accountItems.MobileNo;

                // The language picker is matched ignoring case. A null or unlisted
                // PreferredLanguage finds no item and leaves the selection as it is.
                selectedIndex = pickerLanguage.ItemsSource.Cast<string>()
                        .Select((value, idx) => new { Value = value, Index = idx })
                        .FirstOrDefault(item => string.Equals(item.Value, accountItems.PreferredLanguage, StringComparison.OrdinalIgnoreCase))?
                    .Index ?? -1;

                // Set the SelectedIndex if a match is found
                if (selectedIndex != -1)
                {
                    pickerLanguage.SelectedIndex = selectedIndex;
                }

            }
            catch (Exception ex)
            {
                showAlert = true;
                Utils.LogError(ex, GetType().Name);
            }
            if (showAlert)
            {
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            }
        });
    }

    async void OnSaveTapped(object sender, EventArgs args)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            var showAlert = false;
            try
            {
                // Get the custIdCode based on the selected document type
                var custIdCode = pickerDocumentType.SelectedIndex == 0 ? txtEmiratesId.Text : txtPassport.Text;
                // Refreshing first makes IsValid below reflect the current email text.
                EmailValidator.RefreshValidation();
                // Validate input fields
                if (!string.IsNullOrEmpty(entryEmail.Text) &&
                    !string.IsNullOrEmpty(entryPostalAddress.Text) &&
                    !string.IsNullOrEmpty(entryEmirate.Text) &&
                    !string.IsNullOrEmpty(entryMobile.Text) &&
                    EmailValidator.IsValid &&
                    !string.IsNullOrEmpty(custIdCode))
                {
                    // Show loading indicator
                    OnIsBusy(true);

                    // Introduce a delay to display the loader
                    await Task.Delay(1000);

                    // Map current base model to customer details
                    var mapper = new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<BaseModel, CustomerDetails>()).CreateMapper();
                    // The mapper is rebuilt on every save. It copies the matching members of the
                    // current base model, and the form values then overwrite the fields set below.
                    var baseModel = AppShell.CurrentBaseModel();
                    var customerDetail = mapper.Map<CustomerDetails>(baseModel);

                    // Update customerDetail with input values
                    customerDetail.Suburb = entryEmirate.Text;
                    customerDetail.Email = entryEmail.Text;
                    customerDetail.PostalAddress = entryPostalAddress.Text;
                    customerDetail.State = txtCountry.Text;
                    // Uses the same index rule as custIdCode, so the type and code sent always
                    // come from the same field.
                    customerDetail.CustIdType = pickerDocumentType.SelectedIndex == 0 ? "EMIRATES" : "PASSPORT";
                    customerDetail.CustIdCode = pickerDocumentType.SelectedIndex == 0 ? txtEmiratesId.Text : txtPassport.Text;
                    // Sent as day/month/year, not the month-first pattern that was loaded. No
                    // CultureInfo is passed, so "/" follows the current culture's date separator.
                    // A null picker date sends null.
                    customerDetail.CustIdDate = pickerDate.Date?.ToString("dd/MM/yyyy");
                    customerDetail.PhoneNo = txtPhoneNumber.Text;
                    customerDetail.MobileNo = entryMobile.Text;

                    // Perform the asynchronous operation
                    var resultObj = await _apiManager.UpdateCustomerDetails(customerDetail);

                    // With no response messages, the save gives no feedback at all.
                    if (resultObj.ResponseMessages != null)
                    {
                        foreach (var response in resultObj.ResponseMessages)
                        {
                            if (response.MessageType == ResponseMessageType.Information)
                            {
                                Utils.ShowNotification(response.Message, ToastNotificationType.Success);
                            }
                            else
                            {
                                Utils.LogInfo("UpdatePassword", GetType().Name, $"Error result:{response.Message}");
                                // Messages carrying "Sql Exception:" are replaced with a generic
                                // error text instead of being shown raw.
                                Utils.ShowNotification(response.Message.Contains("Sql Exception:") ? AppResources.ApplicationError : response.Message, ToastNotificationType.Error);
                            }
                        }
                    }
                }
                else
                {
                    // Refreshing makes these validators show their errors. The email validator was
                    // already refreshed before the check.
                    RequiredMobileNoValidator.RefreshValidation();
                    RequiredAddressValidator.RefreshValidation();
                    RequiredSuburbValidator.RefreshValidation();
                    Utils.ShowSnackBar(AppResources.RequiredFieldsDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);

                }
            }
            catch (Exception ex)
            {
                // The finally block then calls OnIsBusy(false) on every path, including the
                // validation-failure path that never set the page busy.
                showAlert = true;
                Utils.LogError(ex, GetType().Name);
            }
            finally
            {
                // Hide loading indicator
                OnIsBusy(false);
            }
            // Checked after finally, so the save button is back to normal before the error
            // snackbar appears.
            if (showAlert)
            {
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            }
        });
    }

    async void OnMobileLabelTapped(object sender, EventArgs args)
    {
        Utils.ShowNotification(AppResources.MobileTooltip, ToastNotificationType.Info);
    }

    async void OnAddressLabelTapped(object sender, EventArgs args)
    {
        Utils.ShowNotification(AppResources.PostalAddressTooltip, ToastNotificationType.Info);
    }

    async void OnDocTypeChanged(object sender, EventArgs args)
    {
        // Index 0 shows the Emirates ID block. Every other index, including -1, shows the passport
        // block.
        if ((sender as Picker).SelectedIndex == 0)
        {
            stackPassport.IsVisible = false;
            stackEmirates.IsVisible = true;
        }
        else
        {
            stackPassport.IsVisible = true;
            stackEmirates.IsVisible = false;
        }
    }

    /// <summary>
    /// While busy, the save button is disabled and its text cleared so the inner activity indicator
    /// can show. Clearing busy restores the localized button text.
    /// </summary>
    void OnIsBusy(bool value)
    {
        if (value)
        {
            btnSave.IsEnabled = false;
            btnSave.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnSave.IsEnabled = true;
            btnSave.Text = AppResources.UpdateAccountText;
            InnerActivityIndicator.IsVisible = false;
        }
        // Runs in both branches, so the spinner's animation always matches its visibility.
        InnerActivityIndicator.IsRunning = value;
    }
}
