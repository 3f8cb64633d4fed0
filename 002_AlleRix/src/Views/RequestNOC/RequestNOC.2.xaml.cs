using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using AlleRix.Resources.Languages;
using AlleRix.Utilities;
using AlleRix.ViewModels.RequestNOCVM;

namespace AlleRix.Views.RequestNOC;

public partial class RequestNOC : ContentPage
{
	/// <summary>
	/// Also the page's BindingContext, assigned in the constructor.
	/// </summary>
	public RequestNOCViewModel _viewModel { get; set; }
	public Action loaded;

	private RequestNOC requestNOCPage;
	private Grid moveOutRequestStack;
	private Label lNOCDate;
	private Label moveOutDateIcon;
	private DatePicker dpMoveOutDate;
	private Label lblMoveOutDateMsg;
	private Entry txtEmail;
	private RequiredValidationBehavior RequiredEmailAddressValidator;
	private EmailValidatorBehavior EmailValidator;
	private Label lblEmailAddressRequired;
	private Label lblEmailAddressFormatInvalid;
	private Label lblEFTOptOut;
	private Switch switchEFTOptOut;
	private Border EFTFieldsStack;
	private Label lblEFTInformation;
	private Entry entryEFTBeneficiary;
	private RequiredValidationBehavior RequiredEFTBeneficiaryValidator;
	private CompareStringBehavior EFTBeneficiaryIsBillingValidator;
	private EntryLengthBehavior EFTBeneficiaryLengthValidator;
	private Label lblEFTBeneficiaryRequired;
	private Label lblBeneficiaryApproved;
	private Switch switchEFTBeneficiaryApproved;
	private Label lblEFTBeneficiaryNotBillingError;
	private Entry entryEFTIBAN;
	private RequiredValidationBehavior RequiredEFTIBAN;
	private MaskEntryValidatorBehavior EFTIBANMaskValidator;
	private Label lblEFTIBANRequired;
	private Label lblEFTIBANFormat;
	private Picker pickerEFTBankName;
	private PickerBehavior RequiredEFTBankNameValidator;
	private Label moveOutPickerIcon;
	private Label lblEFTBankNameRequired;
	private Button btnRequestNOC;
	private ActivityIndicator InnerActivityIndicator;
	private Switch switchIsDateSet;

	public RequestNOC()
	{
		InitializeComponent();

		BindingContext = _viewModel = new RequestNOCViewModel();

		DateTime dateNow = DateSetter.Egypt_Time;

		// The upper bound is 12 days ahead of the device clock, while the lower bound below uses
		// DateSetter.Egypt_Time.
		dpMoveOutDate.MaximumDate = DateTime.Now.AddDays(12);

		// Before the 13th of the month the earliest date is today; from the 13th on it jumps to
		// the 16th of the same month. For example, on day 5 the minimum is day 5, and on day 13 or
		// day 20 it is day 16.
		if(dateNow.Day <= 12)
		{
			dpMoveOutDate.MinimumDate = dateNow;
		}
		else
		{
			dpMoveOutDate.MinimumDate = new DateTime(dateNow.Year, dateNow.Month, 16, 0, 0, 0, 0, DateTimeKind.Unspecified);
		}

		dpMoveOutDate.Date = dateNow;

		// Re-attaches the validation requirements of every behavior held by the hidden
		// switchIsDateSet. It runs only when HelpRequestNOC_Handler invokes it.
		loaded = () =>
		{
			foreach(var behavior in switchIsDateSet.Behaviors)
			{
				if(behavior is RequiredValidationBehavior rvb)
					AddValidationRequirement(rvb);

				if(behavior is CompareStringBehavior csb)
					AddValidationRequirement(csb);

				if(behavior is MaskEntryValidatorBehavior mevb)
					AddValidationRequirement(mevb);

				if(behavior is EntryLengthBehavior elb)
					AddValidationRequirement(elb);
			}
		};

		// Count is checked before indexing so an empty customer list leaves the fields blank.
		if (DataServices.EntityData.Customers != null)
		{
			if(DataServices.EntityData.Customers.Count > 0)
			{
				var customer = DataServices.EntityData.Customers.FirstOrDefault();

                if (customer != null && !string.IsNullOrEmpty(customer.Email))
                {
                    txtEmail.Text = customer.Email;
                }

                if (customer != null && customer.DadaInfo != null)
                {
                    entryEFTBeneficiary.Text = customer.DadaInfo.AccOwnerName;
                    entryEFTIBAN.Text = customer.DadaInfo.BankAccNum;
					// The picker is only preselected for a non-empty bank name, so an empty value
					// keeps the "required" state visible.
					if(!string.IsNullOrEmpty(customer.DadaInfo.BankName))
						pickerEFTBankName.SelectedItem = customer.DadaInfo.BankName;
                }
            }
		}
	}

	private void InitializeComponent()
	{
		requestNOCPage = this;
		Shell.SetNavBarIsVisible(this, false);
		Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
		BackgroundColor = (Color)FindAppResource("OffWhite");

		switchIsDateSet = new Switch { IsVisible = false, IsToggled = false };

		// Move-out date
		lNOCDate = CaptionLabel(AppResources.NOCDateText);
		moveOutDateIcon = new Label
		{
			FontFamily = "FontAwesome",
			TextColor = (Color)FindAppResource("PrimaryThemeDark"),
			VerticalTextAlignment = TextAlignment.Center,
			Text = "\uF073"
		};
		dpMoveOutDate = new DatePicker { Format = "dd/MM/yyyy" };
		var moveOutDateRow = new HorizontalStackLayout { Spacing = 5 };
		moveOutDateRow.Children.Add(moveOutDateIcon);
		moveOutDateRow.Children.Add(dpMoveOutDate);

		lblMoveOutDateMsg = new Label { IsVisible = false };
		lblMoveOutDateMsg.SetBinding(VisualElement.StyleProperty, new Binding("IsToggled", converter: (IValueConverter)FindAppResource("boolToStyleRequired"), source: switchIsDateSet));

		var moveOutDateStack = new VerticalStackLayout { Spacing = 5, Margin = new Thickness(0, 10, 0, 0) };
		moveOutDateStack.Children.Add(lNOCDate);
		moveOutDateStack.Children.Add(EntryFrame(moveOutDateRow));
		moveOutDateStack.Children.Add(lblMoveOutDateMsg);

		// Email address
		RequiredEmailAddressValidator = new RequiredValidationBehavior();
		EmailValidator = new EmailValidatorBehavior { IsEmptyValid = true, TriggerOnUnfocus = true };
		txtEmail = new Entry();
		txtEmail.Behaviors.Add(RequiredEmailAddressValidator);
		txtEmail.Behaviors.Add(EmailValidator);

		lblEmailAddressRequired = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
		lblEmailAddressRequired.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(RequiredEmailAddressValidator, "boolToStyleRequired"));
		lblEmailAddressFormatInvalid = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
		lblEmailAddressFormatInvalid.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(EmailValidator, "boolToStyleEmail"));

		var emailGrid = new Grid
		{
			RowSpacing = 5,
			RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition() }
		};
		emailGrid.Add(CaptionLabel(AppResources.EmailAddrText), 0, 0);
		emailGrid.Add(EntryFrame(txtEmail), 0, 1);
		emailGrid.Add(lblEmailAddressRequired, 0, 2);
		emailGrid.Add(lblEmailAddressFormatInvalid, 0, 2);

		var requestGrid = new Grid
		{
			RowSpacing = 10,
			RowDefinitions = { new RowDefinition(), new RowDefinition() }
		};
		requestGrid.Add(moveOutDateStack, 0, 0);
		requestGrid.Add(emailGrid, 0, 1);

		var requestFrame = new Border
		{
			Style = (Style)FindAppResource("WhiteFrameBorder"),
			Margin = new Thickness(20, 20, 20, 0),
			Content = requestGrid
		};

		// Opt out of the bank transfer
		lblEFTOptOut = new Label
		{
			VerticalOptions = LayoutOptions.CenterAndExpand,
			Text = AppResources.EFTOptOutText,
			FontSize = (double)new OnIdiom<double> { Phone = 12, Tablet = 13 }
		};
		switchEFTOptOut = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
		switchEFTOptOut.Toggled += OnOptOutSwitchChange;
		switchEFTOptOut.IsToggled = false;

		var optOutGrid = new Grid
		{
			Margin = new Thickness(20, 0, 20, 0),
			ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
		};
		optOutGrid.Add(lblEFTOptOut, 0, 0);
		optOutGrid.Add(switchEFTOptOut, 1, 0);

		// Bank transfer details
		lblEFTInformation = new Label
		{
			Text = AppResources.EFTInformationText,
			HorizontalOptions = LayoutOptions.Center,
			TextColor = (Color)FindAppResource("PrimaryThemeDark"),
			HorizontalTextAlignment = TextAlignment.Start,
			FontSize = (double)new OnIdiom<double> { Phone = 13, Tablet = 14 }
		};

		RequiredEFTBeneficiaryValidator = new RequiredValidationBehavior();
		EFTBeneficiaryIsBillingValidator = new CompareStringBehavior { IgnoreCase = true };
		EFTBeneficiaryLengthValidator = new EntryLengthBehavior { MaxLength = 140 };
		entryEFTBeneficiary = new Entry { MaxLength = 140 };
		entryEFTBeneficiary.Behaviors.Add(RequiredEFTBeneficiaryValidator);
		entryEFTBeneficiary.Behaviors.Add(EFTBeneficiaryIsBillingValidator);
		entryEFTBeneficiary.Behaviors.Add(EFTBeneficiaryLengthValidator);

		lblEFTBeneficiaryRequired = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
		lblEFTBeneficiaryRequired.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(RequiredEFTBeneficiaryValidator, "boolToStyleRequired"));

		var beneficiaryStack = new VerticalStackLayout { Spacing = 5 };
		beneficiaryStack.Children.Add(CaptionLabel(AppResources.EFTBeneficiaryText));
		beneficiaryStack.Children.Add(EntryFrame(entryEFTBeneficiary));
		beneficiaryStack.Children.Add(lblEFTBeneficiaryRequired);

		lblBeneficiaryApproved = new Label
		{
			VerticalOptions = LayoutOptions.CenterAndExpand,
			Text = AppResources.EFTBeneficiaryApprovedText,
			FontSize = (double)new OnIdiom<double> { Phone = 12, Tablet = 13 }
		};
		switchEFTBeneficiaryApproved = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = false };

		var beneficiaryApprovedGrid = new Grid
		{
			ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
		};
		beneficiaryApprovedGrid.Add(lblBeneficiaryApproved, 0, 0);
		beneficiaryApprovedGrid.Add(switchEFTBeneficiaryApproved, 1, 0);

		lblEFTBeneficiaryNotBillingError = new Label
		{
			HorizontalOptions = LayoutOptions.StartAndExpand,
			Text = AppResources.EFTBeneficiaryNotBillingErrorText
		};
		lblEFTBeneficiaryNotBillingError.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(EFTBeneficiaryIsBillingValidator, "boolToStyleCompare"));

		var beneficiaryApprovedStack = new VerticalStackLayout();
		beneficiaryApprovedStack.Children.Add(beneficiaryApprovedGrid);
		beneficiaryApprovedStack.Children.Add(lblEFTBeneficiaryNotBillingError);

		RequiredEFTIBAN = new RequiredValidationBehavior();
		EFTIBANMaskValidator = new MaskEntryValidatorBehavior { IgnoreEmpty = true, Mask = "AE99 9999 9999 9999 9999 999" };
		entryEFTIBAN = new Entry();
		entryEFTIBAN.Behaviors.Add(RequiredEFTIBAN);
		entryEFTIBAN.Behaviors.Add(EFTIBANMaskValidator);

		lblEFTIBANRequired = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
		lblEFTIBANRequired.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(RequiredEFTIBAN, "boolToStyleRequired"));
		lblEFTIBANFormat = new Label
		{
			HorizontalOptions = LayoutOptions.StartAndExpand,
			Text = AppResources.EFTIBANIncorrectFormatText
		};
		lblEFTIBANFormat.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(EFTIBANMaskValidator, "boolToStyleCompare"));

		var ibanStack = new VerticalStackLayout { Spacing = 5 };
		ibanStack.Children.Add(CaptionLabel(AppResources.EFTIBANText));
		ibanStack.Children.Add(EntryFrame(entryEFTIBAN));
		ibanStack.Children.Add(lblEFTIBANRequired);
		ibanStack.Children.Add(lblEFTIBANFormat);

		RequiredEFTBankNameValidator = new PickerBehavior();
		pickerEFTBankName = new Picker { BindingContext = this };
		pickerEFTBankName.SetBinding(Picker.ItemsSourceProperty, new Binding("BankList"));
		pickerEFTBankName.ItemDisplayBinding = new Binding("Value");
		pickerEFTBankName.Behaviors.Add(RequiredEFTBankNameValidator);

		moveOutPickerIcon = new Label
		{
			FontFamily = "FontAwesome",
			HorizontalOptions = LayoutOptions.End,
			TextColor = (Color)FindAppResource("Black"),
			VerticalTextAlignment = TextAlignment.Center,
			Text = "\uF107"
		};

		var bankPickerGrid = new Grid
		{
			ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(new GridLength(10)) }
		};
		bankPickerGrid.Add(pickerEFTBankName, 0, 0);
		bankPickerGrid.Add(moveOutPickerIcon, 1, 0);

		lblEFTBankNameRequired = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
		lblEFTBankNameRequired.SetBinding(VisualElement.StyleProperty, ValidationStyleBinding(RequiredEFTBankNameValidator, "boolToStyleRequired"));

		var bankStack = new VerticalStackLayout { Spacing = 5 };
		bankStack.Children.Add(CaptionLabel(AppResources.EFTBankNameText));
		bankStack.Children.Add(EntryFrame(bankPickerGrid));
		bankStack.Children.Add(lblEFTBankNameRequired);

		var eftGrid = new Grid
		{
			Margin = new Thickness(0, 10, 0, 0),
			RowSpacing = 10,
			RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition(), new RowDefinition(), new RowDefinition() }
		};
		eftGrid.Add(lblEFTInformation, 0, 0);
		eftGrid.Add(beneficiaryStack, 0, 1);
		eftGrid.Add(beneficiaryApprovedStack, 0, 2);
		eftGrid.Add(ibanStack, 0, 3);
		eftGrid.Add(bankStack, 0, 4);

		EFTFieldsStack = new Border
		{
			Style = (Style)FindAppResource("WhiteFrameBorder"),
			Margin = new Thickness(20, 0, 20, 0),
			Content = eftGrid
		};

		// Submit
		btnRequestNOC = new Button
		{
			Text = AppResources.RequestNOCText,
			Margin = new Thickness(20, 0, 20, 5),
			CornerRadius = 20,
			BackgroundColor = (Color)FindAppResource("SecondaryThemeLight"),
			HorizontalOptions = LayoutOptions.Fill
		};

		InnerActivityIndicator = new ActivityIndicator
		{
			IsVisible = false,
			IsRunning = true,
			HorizontalOptions = LayoutOptions.Center,
			Color = Colors.White,
			Margin = (Thickness)new OnPlatform<Thickness>
			{
				Platforms =
				{
					new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0, 0, 10, 0) }
				}
			},
			Scale = (double)new OnPlatform<double>
			{
				Platforms =
				{
					new On { Platform = new List<string> { "iOS" }, Value = 1d },
					new On { Platform = new List<string> { "Android" }, Value = 0.7d }
				}
			}
		};

		moveOutRequestStack = new Grid
		{
			RowSpacing = 10,
			RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition(), new RowDefinition(new GridLength(50)) }
		};
		moveOutRequestStack.Add(requestFrame, 0, 0);
		moveOutRequestStack.Add(optOutGrid, 0, 1);
		moveOutRequestStack.Add(EFTFieldsStack, 0, 2);
		moveOutRequestStack.Add(btnRequestNOC, 0, 3);
		moveOutRequestStack.Add(InnerActivityIndicator, 0, 3);
		moveOutRequestStack.Add(switchIsDateSet, 0, 0);

		var pageGrid = new Grid
		{
			RowDefinitions = { new RowDefinition(GridLength.Star) }
		};
		pageGrid.Add(moveOutRequestStack, 0, 0);

		Content = new ScrollView { Content = pageGrid };
	}

	/// <summary>
	/// Returns null when there is no current Application or the key is missing; callers cast the
	/// result directly.
	/// </summary>
	static object FindAppResource(string key)
	{
		object value = null;
		Application.Current?.Resources.TryGetValue(key, out value);
		return value;
	}

	static Label CaptionLabel(string text)
	{
		return new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			Style = (Style)FindAppResource("SmallLabelStyle"),
			Margin = new Thickness(2, 0, 0, 0),
			Text = text
		};
	}

	static Border EntryFrame(View content)
	{
		return new Border
		{
			Style = (Style)FindAppResource("EntryBorder"),
			Content = content
		};
	}

	/// <summary>
	/// Binds a label's Style to the validator's IsValid through the named converter, so the error
	/// text shows or hides as validity changes.
	/// </summary>
	static Binding ValidationStyleBinding(object validator, string converterKey)
	{
		return new Binding("IsValid", converter: (IValueConverter)FindAppResource(converterKey), source: validator);
	}

	void sendRequestClicked(System.Object sender, System.EventArgs args)
	{
		// The button stays hidden until a callback calls HideInnerLoader or the page navigates
		// away, which blocks a second tap while the request is in flight.
		InnerActivityIndicator.IsVisible = true;
		InnerActivityIndicator.IsRunning = true;
		btnRequestNOC.IsVisible = false;

		bool isOptOutSwitch = switchEFTOptOut.IsToggled;
		// The opt-out request carries only the id, mobile id, user name and date; the email and
		// bank fields are not read.
		if(isOptOutSwitch || switchIsDateSet.IsToggled)
		{
			if(isOptOutSwitch)
			{
				switchEFTOptOut.BackgroundColor = new Color();
				switchEFTOptOut.OnColor = new Color();
				lblEFTOptOut.TextColor = new Color();
				switchEFTOptOut.BackgroundColor = new Color();
				switchEFTOptOut.ThumbColor = new Color();
				switchEFTOptOut.OnColor = new Color();
				EFTFieldsStack.IsVisible = false;

				// Only the calendar day is kept; the time part is dropped and the kind is
				// Unspecified.
				DateTime moveOutDate = new DateTime(dpMoveOutDate.Date.Year, dpMoveOutDate.Date.Month, dpMoveOutDate.Date.Day, 0, 0, 0, 0, DateTimeKind.Unspecified);

				TheLinkRequestModel requestNOC = new TheLinkRequestModel()
				{
					DataId = DataServices.EntityData.Customers[0].EspCode,
					MobileID = ApplicationProperties.MobileId,
					MoveDate = moveOutDate,
					UserName = ApplicationProperties.CurrentUserName
				};

				ValidationModels.Validation vm = requestNOC.Validate();

				// On success the customer is flagged as requested, and a local NOC entry is added
				// with a random id in [1000, 75555) and the chosen date. The user is then pushed
				// through UpdateVoiceUser.
				_viewModel.InformationModel.RequestNOC(requestNOC, vm, () => {
					string message = AppResources.AppRequestNOCSuccess;
					this.RequestSentNOCAlert(message);
					this.HideInnerLoader();
					this.NavigateBackToHome();

					if (DataServices.EntityData != null)
					{
						if (DataServices.EntityData.Customers != null)
						{
							if (DataServices.EntityData.Customers.Count > 0)
							{
								DataServices.EntityData.Customers[0].IsRequested = true;
							}
						}
					}

					Model.User user = DataServices.EntityData.Users[0];
					user.NOC.Add(new Model.WrapperNOC(new Random().Next(1000, 75555), moveOutDate));
					DataObjects.DataTransferLoads.ExternalTransfer.UpdateVoiceUser(user);
				}, (text) => { 
					this.RequestSentNOCAlert(text);
					this.HideInnerLoader();
				});
			}
		}
		else
		{
			if(switchEFTBeneficiaryApproved.IsToggled)
			{
				EventLogging.TheLogs.WriteLog("User Clicked Beneficiary Approved");
			}
			else if(switchIsDateSet.IsToggled){
				// A request already recorded for the date ends here without sending anything.
				string message = AppResources.AppsRequestAlreadySent;
				this.RequestSentNOCAlert(message);
				this.HideInnerLoader();
				this.NavigateBackToHome();
				return;
			}
			else {
				EventLogging.TheLogs.WriteLog("User Clicked RESET ALL FIELD REQURIED");
			}

			switchEFTOptOut.BackgroundColor = new Color();
			switchEFTOptOut.OnColor = new Color();
			lblEFTOptOut.TextColor = new Color();
			switchEFTOptOut.BackgroundColor = new Color();
			switchEFTOptOut.ThumbColor = new Color();
			switchEFTOptOut.OnColor = new Color();
			// Same day-only normalisation as the opt-out request.
			DateTime moveOutDate = new DateTime(dpMoveOutDate.Date.Year, dpMoveOutDate.Date.Month, dpMoveOutDate.Date.Day, 0, 0, 0, 0, DateTimeKind.Unspecified);
			TheLinkRequestModel requestNOC = new TheLinkRequestModel()
			{
				DataId = DataServices.EntityData.Customers[0].EspCode,
				Email = txtEmail.Text,
				EftBeneficiary = entryEFTBeneficiary.Text,
				EftIban = entryEFTIBAN.Text,
				Version = 2,
				OptOut = isOptOutSwitch,
				EftBankName = pickerEFTBankName.SelectedItem is KeyValuePair<string, string> kvp ? kvp.Value : pickerEFTBankName.SelectedItem?.ToString(),
				MoveDate = moveOutDate,
				IsBeneficiaryApproved = switchEFTBeneficiaryApproved.IsToggled,
				IsDateSet = switchIsDateSet.IsToggled,
				MobileID = ApplicationProperties.MobileId,
				UserName = ApplicationProperties.CurrentUserName
			};

			ValidationModels.Validation vm = requestNOC.Validate();

			_viewModel.InformationModel.RequestNOC(requestNOC, vm, () => {
				string message = AppResources.AppRequestNOCSuccess;
				this.RequestSentNOCAlert(message);
				this.HideInnerLoader();
				this.NavigateBackToHome();
				
				if(DataServices.EntityData != null)
				{
					if(DataServices.EntityData.Customers != null)
					{
						if(DataServices.EntityData.Customers.Count > 0)
						{
							// IsRequested follows switchIsDateSet, so a request sent without it
							// clears the flag rather than leaving it set.
							if(switchIsDateSet.IsToggled == false)
                            {
								DataServices.EntityData.Customers[0].IsRequested = false;
                            }
							else
                            {
								DataServices.EntityData.Customers[0].IsRequested = true;
                            }
						}
					}
				}
				
				Model.User user = DataServices.EntityData.Users[0];
				user.NOC.Add(new Model.WrapperNOC(new Random().Next(1000, 75555), moveOutDate));
				DataObjects.DataTransferLoads.ExternalTransfer.UpdateVoiceUser(user);
			}, (text) => { 
				this.RequestSentNOCAlert(text);
				this.HideInnerLoader();
			});
		}
	}

	public void BackButtonClicked_Handler(object sender, EventArgs args)
	{
		NavigateBackToHome();
	}

	public void HelpRequestNOC_Handler(System.Object sender, System.EventArgs args) {
		loaded?.Invoke();
	}

	public void OnOptOutSwitchChange(System.Object sender, ToggledEventArgs args) {
		if (args.Value == true) {
			switchEFTOptOut.BackgroundColor = new Color();
			switchEFTOptOut.OnColor = new Color();
			lblEFTOptOut.TextColor = new Color();
			Color cd = null;
			if (App.Current.Resources.TryGetValue("PrimaryThemeDark", out object _cd)) {
				cd = (Color)_cd;
			}
			switchEFTOptOut.BackgroundColor = cd;
			switchEFTOptOut.ThumbColor = new Color();
			switchEFTOptOut.OnColor = cd;
			EFTFieldsStack.IsVisible = false;

			// With the bank fields hidden, their validation requirements are removed so they
			// cannot hold up the request; toggling back re-adds them in the same behavior order.
			foreach (var behavior in switchIsDateSet.Behaviors)
			{
				if (behavior is RequiredValidationBehavior rvb)
					RemoveValidationRequirement(rvb);

				if (behavior is CompareStringBehavior csb)
					RemoveValidationRequirement(csb);

				if (behavior is MaskEntryValidatorBehavior mevb)
					RemoveValidationRequirement(mevb);

				if (behavior is EntryLengthBehavior elb)
					RemoveValidationRequirement(elb);
			}
		}
		else if(args.Value == false) {
			// Setting the colors to null hands them back to the platform defaults that the
			// opted-in branch overrode.
			switchEFTOptOut.BackgroundColor = null;
			switchEFTOptOut.OnColor = null;
			lblEFTOptOut.TextColor = null;
			switchEFTOptOut.BackgroundColor = null;
			switchEFTOptOut.ThumbColor = null;
			switchEFTOptOut.OnColor = null;
			EFTFieldsStack.IsVisible = true;

			foreach (var behavior in switchIsDateSet.Behaviors)
			{
				if (behavior is RequiredValidationBehavior rvb)
					AddValidationRequirement(rvb);

				if (behavior is CompareStringBehavior csb)
					AddValidationRequirement(csb);

				if (behavior is MaskEntryValidatorBehavior mevb)
					AddValidationRequirement(mevb);

				if (behavior is EntryLengthBehavior elb)
					AddValidationRequirement(elb);
			}
		}

	}
}
