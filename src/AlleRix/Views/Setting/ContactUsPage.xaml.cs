/*
 * Loads contact details and enquiry types when the page appears, but only while connected, and
 * sends the description as a service request on submit. The contact record is cached on
 * AppShell.MobileConfiguration.Unauthenticated, so it is fetched only while that is null. Its
 * phone, email and website values drive the three tap handlers, which animate a press and then
 * hand the value to the dialer or browser. Submitting maps the current base model into a
 * ServiceRequest and adds the picker's code, the description and the copy flag. It shows one
 * snackbar per returned message, with OnIsBusy switching the button and spinner around the work.
 */
using AutoMapper;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using AlleRix.Constants;
using Tally.Engage.Models;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.CustomerCare;
using AlleRix.Managers;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Setting;

public partial class ContactUsPage : ContentPage
{
    #region Fields

    /// <summary>
    /// One manager instance serves both the contact-details fetch in OnLoaded and AddServiceRequest
    /// on submit.
    /// </summary>
    private readonly CustomerCareApiManager _apiManager = new();

    private LookupValueDisplay _selected;

    #endregion

    #region Properties

    public string PhoneNumber { get; set; }

    public string Email { get; set; }

    public string Website { get; set; }

    public ObservableCollection<LookupValueDisplay> EnquiryTypeList { get; set; }

    /// <summary>
    /// Setting Selected raises a change notification for bindings; the picker's own SelectedItem is
    /// what submit reads.
    /// </summary>
    public LookupValueDisplay Selected
    {
        get => _selected;
        set { _selected = value; OnPropertyChanged(nameof(Selected)); }
    }

    #endregion

    #region Constructor

    public ContactUsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    #endregion

    #region Helper Methods

    private async void OnLoaded(object sender, EventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            try
            {
                // The null check makes the cached record the source for later loads, so repeat
                // visits skip the contact-details request.
                if (AppShell.MobileConfiguration.Unauthenticated == null)
                {
                    var baseModel = AppShell.CurrentBaseModel();

                    // A PartyId that is empty or has any non-digit becomes "-1". For example "A12"
                    // or "" is replaced, while "123" is kept as is.
                    if (string.IsNullOrEmpty(baseModel.PartyId) || !baseModel.PartyId.All(char.IsDigit))
                    {
                        baseModel.PartyId = "-1";
                    }

                    AppShell.MobileConfiguration.Unauthenticated = await _apiManager.GetContactUsDetails(baseModel);
                }

                // These can end up null or empty, in which case the matching tap handler does
                // nothing.
                PhoneNumber = AppShell.MobileConfiguration.Unauthenticated.PhoneNumber;
                Email = AppShell.MobileConfiguration.Unauthenticated.Email;
                Website = AppShell.MobileConfiguration.Unauthenticated.Website;

                var lookupApiManager = new LookupApiManager();
                var enquiryTypes = await lookupApiManager.GetLookupDetails(AppConstants.LookupCodes.Enquiry);
                EnquiryTypeList = enquiryTypes.ToObservableCollection();

                pickerEnquiry.ItemsSource = EnquiryTypeList;
                // Index 0 preselects the first enquiry type, so a submit normally carries a code
                // without the user touching the picker.
                pickerEnquiry.SelectedIndex = 0;

                // The submit handler is attached only here, so if any earlier step throws, the
                // button gets no handler for this load.
                btnSubmit.Clicked += OnSubmitClicked;
            }
            catch (Exception exception)
            {
                // The failure is logged under the page's type name, and fields assigned before the
                // throw keep their values.
                exception.LogError(GetType().Name);
            }
        });
    }

    #endregion

    #region Event Handlers

    private async void OnDescriptionTapped(object sender, EventArgs args)
    {
        Utils.ShowNotification(AppResources.DescriptionTooltip);
    }

    private async void OnCallTapped(object sender, EventArgs args)
    {
        // Scales to 0.95 and back over two 50 ms steps. Each step is awaited, so the call logic
        // starts only after the press animation ends.
        await borderCall.ScaleTo(0.95, 50, Easing.CubicOut);
        await borderCall.ScaleTo(1, 50, Easing.CubicIn);

        if (!string.IsNullOrEmpty(PhoneNumber))
        {
            // The dialer opens only if permission is granted, the user answers yes to the
            // confirmation and the platform supports dialing.
            var status = await Utils.CheckPhonePermissions();

            if (status == PermissionStatus.Granted)
            {

                var result = await DisplayAlert(AppResources.DialNumberText, AppResources.CallText + " " + PhoneNumber + "?", AppResources.YesText, AppResources.NoText);

                if (result)
                {
                    if (PhoneDialer.Default.IsSupported)
                    {
                        PhoneDialer.Default.Open(PhoneNumber);
                    }
                }
            }

        }
    }

    private async void OnEmailTapped(object sender, EventArgs args)
    {
        await borderEmail.ScaleTo(0.95, 50, Easing.CubicOut);
        await borderEmail.ScaleTo(1, 50, Easing.CubicIn);

        try
        {
            if (!string.IsNullOrEmpty(Email))
            {
                // The address is wrapped in a mailto URI so the platform hands it to a mail
                // handler.
                await Browser.Default.OpenAsync(new Uri("mailto:" + Email));
            }
        }
        catch (Exception)
        {
        }
    }

    private async void OnWebsiteTapped(object sender, EventArgs args)
    {
        await borderWebsite.ScaleTo(0.95, 50, Easing.CubicOut);
        await borderWebsite.ScaleTo(1, 50, Easing.CubicIn);

        try
        {
            if (!string.IsNullOrEmpty(Website))
            {
                var url = Website.ToUpperInvariant().StartsWith("HTTP") ? Website : "http://" + Website;
                await Browser.Default.OpenAsync(new Uri(url));
            }
        }
        catch (Exception)
        {
        }
    }

    private async void OnSubmitClicked(object sender, EventArgs e)
    {
        // Busy state is shown first, and the fixed 1000 ms wait keeps it visible before the
        // request starts; it is cleared after the request, or at once when offline.
        OnIsBusy(true);
        await Task.Delay(1000);

        await AppShell.ExecuteIfConnected(async () =>
        {
            var showAlert = false;
            try
            {
                if (!string.IsNullOrEmpty(editorDescription.Text))
                {
                    // The mapping configuration is built on each submit and copies matching
                    // members from BaseModel onto the new ServiceRequest.
                    IMapper mapper = new MapperConfiguration(cfg => cfg.CreateMap<BaseModel, ServiceRequest>()).CreateMapper();
                    var baseModel = AppShell.CurrentBaseModel();
                    var serviceRequest = mapper.Map<ServiceRequest>(baseModel);
                    // With nothing selected, RequestType gets the default value instead of a
                    // lookup code.
                    serviceRequest.RequestType = pickerEnquiry.SelectedItem != null ? ((LookupValueDisplay)pickerEnquiry.SelectedItem).Code : default;
                    serviceRequest.RequestBody = editorDescription.Text;
                    // The copy-to-customer switch is sent as the string flag "Y" or "N".
                    serviceRequest.EmailCustCopy = switchValue.IsToggled ? "Y" : "N";

                    var response = await _apiManager.AddServiceRequest(serviceRequest);

                    // Each message is handled on its own, so a response with several messages
                    // shows several snackbars. Any non-error message also clears the description.
                    if (response.ResponseMessages != null)
                    {
                        foreach (var responseMessage in response.ResponseMessages)
                        {
                            if (responseMessage.MessageType != ResponseMessageType.Error)
                            {
                                editorDescription.Text = string.Empty;
                                Utils.ShowSnackBar(responseMessage.Message, AppConstants.ToastTimeSpan,
                                    ToastNotificationType.Success);
                            }
                            else
                            {
                                // Error text containing "Sql Exception:" is replaced by the
                                // generic application error; other error text is shown as
                                // received.
                                Utils.ShowSnackBar(
                                    responseMessage.Message.Contains("Sql Exception:")
                                        ? AppResources.ApplicationError
                                        : responseMessage.Message, AppConstants.ToastTimeSpan,
                                    ToastNotificationType.Error);
                            }
                        }
                    }
                }
                else
                {

                    // An empty description sends no request and only shows the required-fields
                    // message.
                    Utils.ShowSnackBar(AppResources.RequiredFieldsDesc, AppConstants.ToastTimeSpan,
                        ToastNotificationType.Error);
                }
            }
            catch (Exception exception)
            {
                // The flag holds back the generic error snackbar until the finally block has
                // restored the button.
                showAlert = true;
                exception.LogError(GetType().Name);
            }
            finally
            {
                OnIsBusy(false);
            }

            if (showAlert)
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan,
                    ToastNotificationType.Error);
        });
        OnIsBusy(false);
    }

    /// <summary>
    /// True disables the button, blanks its text and shows the inner spinner; false re-enables it
    /// and restores the submit label.
    /// </summary>
    private async void OnIsBusy(bool value)
    {
        if (value)
        {
            btnSubmit.IsEnabled = false;
            btnSubmit.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnSubmit.IsEnabled = true;
            btnSubmit.Text = AppResources.SubmitText;
            InnerActivityIndicator.IsVisible = false;
        }

        // The spinner's running state follows the same flag in both branches.
        InnerActivityIndicator.IsRunning = value;
    }

    #endregion
}
