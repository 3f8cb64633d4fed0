/*
 * Shows a customer's statement transactions grouped by month. The rows are fetched once from the
 * transaction API and then shown 25 at a time through the list view's load-more command.
 * GetStatements builds the full set in _statements and the first page in Statements, which is the
 * list's ItemsSource. LoadStatements adds later pages, and CanLoadMoreItems stops paging once the
 * two counts match. Tapping a downloadable invoice or receipt row fetches and saves that document.
 */
using System.Collections.ObjectModel;
using Syncfusion.Maui.ListView;
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Models;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Statements;

public partial class StatementsListPage : ContentPage
{
    public Command<object> LoadMoreItemsCommand { get; set; }
    private readonly TransactionApiManager _apiManager = new();
    /// <summary>
    /// _statements holds every row built from the API response, while Statements holds only the
    /// rows shown so far.
    /// </summary>
    ObservableCollection<StatementModel> _statements = [];
    ObservableCollection<StatementModel> Statements = [];

    public StatementsListPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        // The list checks CanLoadMoreItems before it calls LoadStatements, so it asks for more
        // rows only while fewer rows are shown than were built.
        LoadMoreItemsCommand = new Command<object>(LoadStatements, CanLoadMoreItems);
        lvStatements.LoadMoreCommand = LoadMoreItemsCommand;
    }

    private async void OnLoaded(object sender, EventArgs e)
    {
        // Loading starts after the page has loaded and a fixed delay has passed.
        await Task.Delay(AppConstants.PageAppearingDelay);
        await GetStatements();
    }

    private async Task GetStatements()
    {
        var showAlert = false;
        try
        {

            await AppShell.ExecuteIfConnected(async () =>
            {
                // The selected id is parsed as a double and then truncated to a long before the
                // request.
                var statementItems = await _apiManager.GetTransactions((long)Convert.ToDouble(Settings.SelectedId), AppShell.CurrentBaseModel());
                if (statementItems is not null)
                {
                    var first = true;
                    foreach (var statement in statementItems.MonthItemValues)
                    {
                        // Only the first month sets the balance label. If its RunningBalance text
                        // does not parse in the enforced culture, the raw text is shown instead.
                        if (first)
                            lblBalanceValue.Text = decimal.TryParse(statement.RunningBalance, System.Globalization.NumberStyles.Number, AppConstants.EnforcedCulture, out decimal amount) ? amount.ToString(AppShell.GetCurrencyFormat()) : statement.RunningBalance;
                        // An empty StatementsList shows a warning, navigates to settings and
                        // leaves the month loop. The first-page step below then finds nothing to
                        // add.
                        if (statementItems.StatementsList.Count() > 0)
                        {
                            foreach (var item in statementItems.StatementsList)
                            {
                                // Rows are grouped by MonthName, so they appear in the month order
                                // of MonthItemValues. A row whose month is not listed there is
                                // never added.
                                if (item.MonthName == statement.MonthName)
                                {
                                    _statements.Add(new StatementModel
                                    {
                                        Id = item.Id,
                                        TranType = item.TranType,
                                        TranDate = item.TranDate,
                                        Descr = item.Descr,
                                        TranAmount = decimal.TryParse(item.TranAmount, System.Globalization.NumberStyles.Number, AppConstants.EnforcedCulture, out decimal balance) ? balance.ToString(AppShell.GetCurrencyFormat()) : item.TranAmount,
                                        Icon = item.Icon,
                                        ColumnOne = 1,
                                        ColumnTwo = 0,
                                        IsDownloadable = item.IsInvoice,
                                        XTextAlignment = TextAlignment.End,
                                        HeaderBG = Color.FromArgb("#CCCCCC"),
                                        HeaderName = statement.MonthName
                                    });

                                }
                            }
                        }
                        else
                        {
                            Utils.ShowNotification(AppResources.NoStatementDesc, Tally.Engage.Models.ToastNotificationType.Warning);
                            await Shell.Current.GoToAsync("//settings");
                            break;
                        }
                        first = false;
                    }

                    // On the first load Statements is empty, so skip is 0 and rows 0 to 24 become
                    // the first page.
                    foreach (var item in Get(Statements.Count(), 25))
                    {
                        Statements.Add(item);
                    }
                    lvStatements.ItemsSource = Statements;
                }
                else
                {
                    Utils.ShowNotification(AppResources.NoStatementDesc, Tally.Engage.Models.ToastNotificationType.Warning);
                    await Shell.Current.GoToAsync("//settings");
                }
            });
        }
        catch (Exception ex)
        {
            // The error is only flagged here, so the snackbar is shown after the catch block.
            showAlert = true;
            Utils.LogError(ex, GetType().Name);
        }
        if (showAlert)
            Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Error);
    }

    private async void LoadStatements(object obj)
    {
        try
        {
            if (obj is SfListView lstView)
            {
                // IsLazyLoading is set to true while rows are appended and set back to false
                // afterwards.
                lstView.IsLazyLoading = true;
                // With 60 rows, the first load shows 25. The next call skips 25 and reaches 50,
                // and the call after that adds the last 10. CanLoadMoreItems then returns false.
                foreach (var item in Get(Statements.Count(), 25))
                {
                    Statements.Add(item);
                }
                lstView.IsLazyLoading = false;
            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, GetType().Name);
        }
    }

    private IEnumerable<StatementModel> Get(int skip, int take) => _statements.Skip(skip).Take(take);

    private bool CanLoadMoreItems(object obj)
    {
        if (Statements.Count >= _statements.Count)
        {
            return false;
        }

        return true;
    }

    async void OnTap(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            var showAlert = false;
            try
            {
                if (e.DataItem is StatementModel statement)
                {
                    // Only invoice and receipt rows, matched against localized resource text, can
                    // be downloaded. Taps on other rows do nothing.
                    if (statement.TranType == AppResources.InvoiceText || statement.TranType == AppResources.ReceiptText)
                    {
                        // IsDownloadable was copied from the API item's IsInvoice flag.
                        if (statement.IsDownloadable)
                        {
                            // The document category is chosen from the row's transaction type.
                            if (statement.TranType == AppResources.InvoiceText)
                                await Utils.GetSaveInvoice(statement.Id, Tally.Engage.Models.DocumentCategory.Invoice);
                            else
                                await Utils.GetSaveInvoice(statement.Id, Tally.Engage.Models.DocumentCategory.Receipt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                showAlert = true;
                Utils.LogError(ex, GetType().Name);
            }
            if (showAlert)
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Error);
        });
    }
}
