/*
 * Builds in code the bordered card that shows one invoice on the payment page, with labels bound
 * to invoice fields, a numeric entry for the amount to pay and a message line. LoadDataTemplate
 * puts the elements on a two-column grid, and FindResource supplies its styles and colors. When
 * the entry commits a value, amount_ValueChanged writes the formatted amount back to the invoice
 * and copies it to the page's view model.
 */
namespace AlleRix.Views.Payment;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Inputs;
using Tally.Engage.Models;
using AlleRix.Resources.Languages;
using AlleRix.ViewModels;
public partial class PaymentPage : ContentPage
{
	/// <summary>
	/// Each call builds a new visual tree. Bindings name only a property, so they resolve against
	/// the BindingContext the returned border inherits, expected to be an Invoice.
	/// </summary>
	object LoadDataTemplate()
	{
		// Eight auto-height rows and two equal columns: row 0 holds the account, rows 1, 3 and 5
		// hold dividers, rows 2 and 4 hold label pairs, row 6 holds the pay amount and row 7 holds
		// the message.
		var grid = new Grid
		{
			RowSpacing = 5,
			RowDefinitions ={
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
				new RowDefinition
				{
					Height = GridLength.Auto,
				},
			},
			ColumnDefinitions ={
				new ColumnDefinition(),
				new ColumnDefinition(),
			},
		};

		var accountNameLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			FontAttributes = FontAttributes.Bold,
		};
		accountNameLabel.SetBinding(Label.TextProperty, nameof(Invoice.AccountName));
		var partyCodeLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
		};
		partyCodeLabel.SetBinding(Label.TextProperty, nameof(Invoice.PartyCode));
		var accountStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Children ={
				accountNameLabel,
				partyCodeLabel,
			}
		};
		// Grid.Add takes the column before the row, so this places the stack at column 0, row 0,
		// and the span stretches it across both columns.
		grid.Add(accountStack, 0, 0);
		Grid.SetColumnSpan(accountStack, 2);

		// A one-unit-high box spanning both columns acts as a horizontal divider.
		var firstSeparator = new BoxView
		{
			Color = (Color)FindResource("Gray100"),
			HeightRequest = 1,
		};
		grid.Add(firstSeparator, 0, 1);
		Grid.SetColumnSpan(firstSeparator, 2);

		var totalBalanceLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			FontAttributes = FontAttributes.Bold,
		};
		totalBalanceLabel.SetBinding(Label.TextProperty, nameof(Invoice.TotalBalance));
		var overDueStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Children =
			{
				new Label
				{
					Style = (Style)FindResource("SmallLabelStyle"),
					VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
					Text = AppResources.OverDueAmountText,
				},
				totalBalanceLabel,
			}
		};
		grid.Add(overDueStack, 0, 2);

		var invoiceDueDateLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			FontAttributes = FontAttributes.Bold,
		};
		invoiceDueDateLabel.SetBinding(Label.TextProperty, nameof(Invoice.InvoiceDueDate));
		var dueDateStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Children =
			{
				new Label
				{
					Style = (Style)FindResource("SmallLabelStyle"),
					Text = AppResources.InvoiceDueDateText,
				},
				invoiceDueDateLabel,
			}
		};
		grid.Add(dueDateStack, 1, 2);

		var secondSeparator = new BoxView
		{
			Color = (Color)FindResource("Gray100"),
			HeightRequest = 1,
		};
		grid.Add(secondSeparator, 0, 3);
		Grid.SetColumnSpan(secondSeparator, 2);

		var invoiceAmountLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			FontAttributes = FontAttributes.Bold,
		};
		invoiceAmountLabel.SetBinding(Label.TextProperty, nameof(Invoice.InvoiceAmount));
		var invoiceAmountStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Children =
			{
				new Label
				{
					Style = (Style)FindResource("SmallLabelStyle"),
					Text = AppResources.InvoiceAmountText,
				},
				invoiceAmountLabel,
			}
		};
		grid.Add(invoiceAmountStack, 0, 4);

		var recentPaymentsLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			FontAttributes = FontAttributes.Bold,
		};
		recentPaymentsLabel.SetBinding(Label.TextProperty, nameof(Invoice.RecentPayments));
		var recentPaymentsStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Children =
			{
				new Label
				{
					Style = (Style)FindResource("SmallLabelStyle"),
					Text = AppResources.RecentPaymentsText,
				},
				recentPaymentsLabel,
			}
		};
		grid.Add(recentPaymentsStack, 1, 4);

		var thirdSeparator = new BoxView
		{
			Color = (Color)FindResource("Gray100"),
			HeightRequest = 1,
		};
		grid.Add(thirdSeparator, 0, 5);
		Grid.SetColumnSpan(thirdSeparator, 2);

		grid.Add(new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			Text = AppResources.PayAmountText,
		}, 0, 6);

		// OnLostFocus raises ValueChanged only when the entry loses focus, not on each keystroke,
		// so the invoice and view model update once per edit.
		var amountEntry = new SfNumericEntry
		{
			ShowClearButton = true,
			TextColor = Colors.Black,
			ValueChangeMode = ValueChangeMode.OnLostFocus,
		};
		amountEntry.ValueChanged += amount_ValueChanged;
		// The value reads from AmountToBePaid, and the handler then writes formatted text back to
		// that same property.
		amountEntry.SetBinding(SfNumericEntry.ValueProperty, nameof(Invoice.AmountToBePaid));
		grid.Add(amountEntry, 1, 6);

		// The message is bound to the invoice and shown in the danger color.
		var paymentMessageLabel = new Label
		{
			Style = (Style)FindResource("SmallLabelStyle"),
			TextColor = (Color)FindResource("DangerText"),
		};
		paymentMessageLabel.SetBinding(Label.TextProperty, nameof(Invoice.PaymentMessage));
		grid.Add(paymentMessageLabel, 0, 7);
		Grid.SetColumnSpan(paymentMessageLabel, 2);

		var border = new Border
		{
			Style = (Style)FindResource("FrameBorder"),
			Stroke = (Color)FindResource("PrimaryThemeMedium"),
			BackgroundColor = (Color)FindResource("PrimaryThemeMedium"),
			Content = grid,
		};
		return border;
	}

	/// <summary>
	/// The page's own dictionary is checked first, so a page resource overrides an application
	/// resource with the same key. A key found in neither makes the application indexer throw, and
	/// callers cast the result, so a resource of the wrong type also throws.
	/// </summary>
	object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		return Application.Current.Resources[key];
	}

	void amount_ValueChanged(object sender, EventArgs e)
	{
		var entry = (SfNumericEntry)sender;
		// Nothing is written unless the entry holds an Invoice and the page holds a
		// PaymentViewModel. The "n" format gives group separators and two decimals in the current
		// culture, so 1234.5 becomes "1,234.50" under en-US, and a cleared entry gives an empty
		// string. The chained assignment sets the invoice first, then passes the same string to
		// DueAmount.
		if (entry.BindingContext is Invoice invoice && BindingContext is PaymentViewModel vm)
			vm.DueAmount = invoice.AmountToBePaid = entry.Value?.ToString("n") ?? "";
	}
}
