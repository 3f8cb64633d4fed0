/*
 * Builds the move-out request page in code. It has a card with a date picker and email entry, a
 * bank-transfer opt-out switch, and a card of transfer fields: beneficiary, approval switch, IBAN
 * and bank picker. A submit button shares its row with a spinner. Each field's validation
 * behaviors feed IsValid into converter-backed Style bindings on its message labels, and the
 * hidden switchIsDateSet drives the date message in the same way. Resources are looked up by key
 * and cast directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.RequestNOC;

public partial class RequestNOC : ContentPage
{
	/// <summary>
	/// Called by HelpRequestNOC_Handler; while it is unassigned, that handler does nothing.
	/// </summary>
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

	/// <summary>
	/// The opt-out Toggled handler is attached before IsToggled is set to false. The bank picker
	/// uses this page as its binding context to read BankList. The two email error labels share one
	/// grid cell, and so do the submit button and the spinner.
	/// </summary>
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
			Text = FontAwesome.FACalendar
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
			FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 }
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
			FontSize = new OnIdiom<double> { Phone = 13, Tablet = 14 }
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
			FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 }
		};
		switchEFTBeneficiaryApproved = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = false };
		switchEFTBeneficiaryApproved.Toggled += OnBeneficiaryApprovedChange;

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
			Text = FontAwesome.FAAngleDown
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
			Margin = new OnPlatform<Thickness>
			{
				Platforms =
				{
					new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0, 0, 10, 0) }
				}
			},
			Scale = new OnPlatform<double>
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

	/// <summary>
	/// Wraps any view in a Border styled by EntryBorder, so entries, the date row and the bank
	/// picker share one frame look.
	/// </summary>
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

	public void HelpRequestNOC_Handler(System.Object sender, System.EventArgs args) {
		loaded?.Invoke();
	}
}
