/*
 * Builds the payment screen in code: an amount-due header bound to DueAmount, a payment-type
 * choice shown when IsRecon is set, a list of invoice cards from PaymentItems, and a pay button
 * that swaps with a spinner. A PaymentViewModel is the binding context for all of it. OnAppearing
 * reloads its payment info, the radio buttons pass their Value to UpdatePaymentMessage, and the
 * pay button runs ProceedExecute and shows any Error it sets.
 */
using Microsoft.Maui.Controls.Internals;
using Syncfusion.Maui.Popup;
using AlleRix.ViewModels;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Payment;

public partial class PaymentPage : ContentPage
{
    /// <summary>
    /// These controls are created in InitializeComponent, registered in the name scope under their
    /// field names, and read later by the event handlers.
    /// </summary>
    private Label lblMainAmountDueValue;
    private Label lblMainAmountDueHeading;
    private RowDefinition FirstRowDefinition;
    private RadioButton rbAfter;
    private RadioButton rbNext;
    private Button btnPay;
    private ActivityIndicator InnerActivityIndicator;

    #region Payment Life Cycle

    protected override bool OnBackButtonPressed()
    {
        // Defers to the base behavior, so back navigation is not intercepted on this page.
        return base.OnBackButtonPressed();
    }
    public PaymentPage()
	{
		InitializeComponent();
		// The bindings set up in InitializeComponent resolve against this view model once it is
		// assigned.
		BindingContext = new PaymentViewModel();
	}

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The reload starts from the page's first state: the next-day option, no premium.
        rbNext.IsChecked = true;
        await ((PaymentViewModel)BindingContext).GetPaymentInfo();
    }
    #endregion

    #region Layout

    /// <summary>
    /// Controls are registered in a name scope so the trigger's TargetName "FirstRowDefinition" can
    /// resolve.
    /// </summary>
    private void InitializeComponent()
    {
        lblMainAmountDueValue = new Label();
        lblMainAmountDueHeading = new Label();
        FirstRowDefinition = new RowDefinition();
        rbAfter = new RadioButton();
        rbNext = new RadioButton();
        btnPay = new Button();
        InnerActivityIndicator = new ActivityIndicator();

        INameScope nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName(nameof(lblMainAmountDueValue), lblMainAmountDueValue);
        nameScope.RegisterName(nameof(lblMainAmountDueHeading), lblMainAmountDueHeading);
        nameScope.RegisterName(nameof(FirstRowDefinition), FirstRowDefinition);
        nameScope.RegisterName(nameof(rbAfter), rbAfter);
        nameScope.RegisterName(nameof(rbNext), rbNext);
        nameScope.RegisterName(nameof(btnPay), btnPay);
        nameScope.RegisterName(nameof(InnerActivityIndicator), InnerActivityIndicator);

        BackgroundColor = Colors.White;
        Shell.SetNavBarIsVisible(this, false);
        IconImageSource = ImageSource.FromFile("wallet.png");

        var mainGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
        mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(150d)));
        mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        // Amount due header
        var amountDueStack = new StackLayout
        {
            Margin = new Thickness(0d, 20d, 0d, 0d),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Orientation = StackOrientation.Vertical
        };
        Grid.SetRow(amountDueStack, 0);

        lblMainAmountDueValue.HorizontalOptions = LayoutOptions.Center;
        lblMainAmountDueValue.HorizontalTextAlignment = TextAlignment.Center;
        lblMainAmountDueValue.SetBinding(Label.TextProperty, "DueAmount");
        lblMainAmountDueValue.Style = GetStaticResource<Style>("LargeLabelStyle");
        lblMainAmountDueValue.TextColor = Colors.Black;
        lblMainAmountDueValue.FontSize = new OnIdiom<double> { Phone = 55d, Tablet = 75d };
        amountDueStack.Children.Add(lblMainAmountDueValue);

        lblMainAmountDueHeading.Style = GetStaticResource<Style>("LabelFieldHeadingStyle");
        lblMainAmountDueHeading.HorizontalOptions = LayoutOptions.Center;
        lblMainAmountDueHeading.HorizontalTextAlignment = TextAlignment.Center;
        lblMainAmountDueHeading.Text = AppResources.AmountDueText;
        amountDueStack.Children.Add(lblMainAmountDueHeading);

        mainGrid.Children.Add(amountDueStack);

        // Payment type selection
        var paymentTypeBorder = new Border();
        Grid.SetRow(paymentTypeBorder, 1);
        paymentTypeBorder.SetBinding(VisualElement.IsVisibleProperty, "IsRecon");
        paymentTypeBorder.Style = GetStaticResource<Style>("FrameBorder");
        paymentTypeBorder.Margin = new Thickness(10d, 0d, 10d, 10d);
        paymentTypeBorder.Stroke = GetStaticResource<Color>("PrimaryThemeMedium");
        Grid.SetColumnSpan(paymentTypeBorder, 2);

        var paymentTypeGrid = new Grid();
        paymentTypeGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        FirstRowDefinition.Height = GridLength.Auto;
        paymentTypeGrid.RowDefinitions.Add(FirstRowDefinition);

        var paymentTypeStack = new VerticalStackLayout { Spacing = 5d };
        Grid.SetRow(paymentTypeStack, 0);
        RadioButtonGroup.SetGroupName(paymentTypeStack, "paymenttype");

        rbAfter.SetBinding(RadioButton.ContentProperty, "AfterHoursMessage");
        rbAfter.Margin = new Thickness(0d);
        rbAfter.Value = "After";
        rbAfter.CheckedChanged += OnPaymentTypeCheckedChanged;
        paymentTypeStack.Children.Add(rbAfter);

        rbNext.Content = AppResources.NextDayText;
        rbNext.Margin = new Thickness(0d);
        rbNext.Value = "Next";
        rbNext.IsChecked = true;
        rbNext.CheckedChanged += OnPaymentTypeCheckedChanged;
        paymentTypeStack.Children.Add(rbNext);

        paymentTypeGrid.Children.Add(paymentTypeStack);

        var premiumMessageLabel = new Label();
        Grid.SetRow(premiumMessageLabel, 1);
        premiumMessageLabel.Margin = new Thickness(5d, 0d, 0d, 0d);
        premiumMessageLabel.Style = GetStaticResource<Style>("SmallLabelStyle");
        premiumMessageLabel.TextColor = GetStaticResource<Color>("DangerText");
        premiumMessageLabel.SetBinding(Label.TextProperty, "PremiumMessage");

        var emptyPremiumTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("PremiumMessage"),
            Value = ""
        };
        emptyPremiumTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        emptyPremiumTrigger.Setters.Add(new Setter { TargetName = "FirstRowDefinition", Property = RowDefinition.HeightProperty, Value = new GridLength(0d) });
        premiumMessageLabel.Triggers.Add(emptyPremiumTrigger);
        paymentTypeGrid.Children.Add(premiumMessageLabel);

        paymentTypeBorder.Content = paymentTypeGrid;
        mainGrid.Children.Add(paymentTypeBorder);

        // Invoices being paid
        var paymentItemsView = new CollectionView();
        paymentItemsView.SetBinding(ItemsView.ItemsSourceProperty, "PaymentItems");
        Grid.SetRow(paymentItemsView, 2);
        paymentItemsView.Margin = new Thickness(20d, 0d, 20d, 0d);
        paymentItemsView.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
        paymentItemsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10d };
        paymentItemsView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        mainGrid.Children.Add(paymentItemsView);

        // Pay button and busy indicator
        Grid.SetRow(btnPay, 3);
        btnPay.Clicked += OnProceedTapped;
        btnPay.Text = AppResources.CompletePaymentText;
        btnPay.Margin = new Thickness(20d, 0d, 20d, 5d);
        btnPay.CornerRadius = 20;
        btnPay.BackgroundColor = GetStaticResource<Color>("SecondaryThemeLight");
        btnPay.HorizontalOptions = LayoutOptions.Fill;
        mainGrid.Children.Add(btnPay);

        InnerActivityIndicator.IsVisible = false;
        Grid.SetRow(InnerActivityIndicator, 3);
        InnerActivityIndicator.IsRunning = true;
        InnerActivityIndicator.HorizontalOptions = LayoutOptions.Center;
        InnerActivityIndicator.Color = Colors.White;
        InnerActivityIndicator.Margin = new OnPlatform<Thickness>
        {
            Platforms =
            {
                new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0d, 0d, 10d, 0d) }
            }
        };
        InnerActivityIndicator.Scale = new OnPlatform<double>
        {
            Platforms =
            {
                new On { Platform = new List<string> { "iOS" }, Value = 1d },
                new On { Platform = new List<string> { "Android" }, Value = 0.7d }
            }
        };
        mainGrid.Children.Add(InnerActivityIndicator);

        Content = mainGrid;
    }

    /// <summary>
    /// Page resources take precedence over application resources. A missing key yields default, so
    /// styles and brushes become null rather than throwing.
    /// </summary>
    private T GetStaticResource<T>(string key)
    {
        // The cast throws InvalidCastException when the stored value has another type, for example
        // a Style requested as a Color.
        if (Resources.TryGetValue(key, out var value))
            return (T)value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return (T)value;

        return default;
    }
    #endregion

    #region Event Methods

    private async void OnProceedTapped(object sender, EventArgs e)
    {
        btnPay.IsVisible = false;
        InnerActivityIndicator.IsVisible = true;

        // The short delay lets the hidden button and visible spinner render before the payment
        // work starts.
        await Task.Delay(500);

        var paymentPageVM = BindingContext as PaymentViewModel;
        if(paymentPageVM != null)
        {

            // Clear any earlier error so only a failure from this attempt raises the alert.
            paymentPageVM.Error = null;
            await paymentPageVM.ProceedExecute();

            // Check for errors after ProceedExecute
            if (paymentPageVM.Error != null)
            {
                await Shell.Current.DisplayAlert("Error", paymentPageVM.Error.ErrorMessage, AppResources.OkText);
            }
        }

        // The button comes back even when there is no PaymentViewModel binding context.
        btnPay.IsVisible = true;
        InnerActivityIndicator.IsVisible = false;
    }

    private async void OnPaymentTypeCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton selectedButton = (RadioButton)sender;
        // CheckedChanged fires on both the button being checked and the one being unchecked; only
        // the checked one updates the message.
        if (e.Value && BindingContext is PaymentViewModel viewModel)
            await viewModel.UpdatePaymentMessage(selectedButton.Value.ToString());

        // PayDate is reset to now whenever the Next button changes, whether it becomes checked or
        // unchecked.
        if(selectedButton.Value.ToString() == "Next")
        {
            var paymentPageVM = BindingContext as PaymentViewModel;
            if(paymentPageVM != null)
            {
                paymentPageVM.PayDate = DateTime.Now;
            }
        }
    }
    #endregion
}
