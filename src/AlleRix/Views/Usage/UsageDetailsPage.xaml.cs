/*
 * Loads usage data once the page has loaded and a connection is available. It maps the current
 * base model into a usage request for the first selected account site and the current time, then
 * fetches invoice usage through the chart API manager. A successful response goes to
 * ConfigureChartData, which sets the vertical axis and splits dated items into column and line
 * series by display style. Tapping a bar reads that column item's month total and average daily
 * usage into labels, so selection depends on ColumnData having been filled. A failed response
 * shows its message in an error snack bar, and a thrown exception is logged and followed by a
 * generic one.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using System;
using System.Collections.Generic;
using System.Globalization;
using AutoMapper;
using Syncfusion.Maui.Charts;
using AlleRix.Constants;
using System.Collections.ObjectModel;
using AlleRix.Models;
using Tally.Engage.Models;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Usage
{
    public partial class UsageDetailsPage : ContentPage
    {
        /// <summary>
        /// Exact month/year format for item categories. A parsed value always falls on the first
        /// day of that month, because the pattern has no day part.
        /// </summary>
        string pattern = "MM/yyyy";
        /// <summary>
        /// Shared out target for TryParseExact, overwritten by each item in the loop.
        /// </summary>
        DateTime parsedDate;
        private ObservableCollection<UsageModel> columnData;
        private ObservableCollection<UsageModel> lineData;

        #region Properties
        /// <summary>
        /// The selection handler indexes this collection, so column points and chart selection
        /// indexes share the same order.
        /// </summary>
        private ObservableCollection<UsageModel> ColumnData
        {
            get { return columnData; }
            set { columnData = value; OnPropertyChanged(nameof(ColumnData)); }
        }

        private ObservableCollection<UsageModel> LineData
        {
            get { return lineData; }
            set { lineData = value; OnPropertyChanged(nameof(LineData)); }
        }
        #endregion
        public UsageDetailsPage()
        {
            Initialize();
            // The data load waits for Loaded rather than running in the constructor, so the named
            // chart and label elements created by InitializeComponent are ready.
            this.Loaded += OnLoaded;
        }
        protected void Initialize()
        {
            InitializeComponent();
            // Tablets get 20 units of horizontal padding and other idioms get 10, with 5 vertical
            // in both cases.
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                usageDetailsStack.Padding = new Thickness(20, 5);
            }
            else
            {
                usageDetailsStack.Padding = new Thickness(10, 5);
            }
        }

        #region Events
        protected override bool OnBackButtonPressed()
        {
            // Goes to the home route without awaiting. Returning true stops the default back
            // navigation from also running.
            Shell.Current.GoToAsync("//home");
            return true;
        }

        private async void OnLoaded(object sender, EventArgs e)
        {
            await AppShell.ExecuteIfConnected(async () =>
            {
                // Defers the generic error snack bar until after finally has stopped the busy
                // indicator.
                bool showAlert = false;
                try
                {
                    busyIndicator.IsRunning = true;
                    Managers.ChartApiManager chartApiManager = new Managers.ChartApiManager();
                    // Matching properties are copied from the base model, and the site, date and
                    // mode set afterwards override anything the map filled.
                    var config = new MapperConfiguration(cfg =>
                    {
                        cfg.CreateMap<BaseModel, UsageRequest>();
                    });
                    var mapper = config.CreateMapper();
                    var baseModel = AppShell.CurrentBaseModel();
                    var usageRequest = mapper.Map<UsageRequest>(baseModel);
                    // Only the first selected site is requested. An empty site list throws here
                    // and ends in the generic error snack bar.
                    usageRequest.SiteID = AppShell.SelectedAccountSites[0].Id.ToString();
                    // The "s" format is sortable local time, year through seconds, with no offset.
                    usageRequest.SelectedDate = DateTime.Now.ToString("s");
                    usageRequest.Mode = Source.Mobile;
                    UsageResponse response = await chartApiManager.GetInvoiceUsageData(usageRequest);
                    if (response.ResponseMessage.MessageType == ResponseMessageType.Success) { ConfigureChartData(response); }
                    else
                    {
                        // Messages containing SQL exception text are replaced with the generic
                        // application error text, and all others are shown unchanged.
                        var message = response.ResponseMessage.Message.Contains("Sql Exception:") ? AppResources.ApplicationError : response.ResponseMessage.Message;
                        Utils.ShowSnackBar(message, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
                    }
                }
                catch (Exception ex)
                {
                    showAlert = true;
                    Utils.LogError(ex, this.GetType().Name);
                }
                finally
                {
                    busyIndicator.IsRunning = false;
                }

                if (showAlert)
                {
                    Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
                }
            });
        }
        #endregion

        #region Methods
        private void ConfigureChartData(UsageResponse usageItems)
        {
            try
            {
                List<UsageModel> columnItems = new List<UsageModel>();
                List<UsageModel> lineItems = new List<UsageModel>();

                ChartAxisTitle chartAxisTitle = new ChartAxisTitle();
                // A missing title becomes an empty string, so the axis always gets a title object.
                chartAxisTitle.Text = usageItems.Result.YAxisTitle == null ? string.Empty : usageItems.Result.YAxisTitle;
                // The axis is fixed from zero to the server-supplied maximum instead of scaling to
                // the data.
                numericalAxis.Minimum = 0;
                numericalAxis.Maximum = usageItems.Result.MaxYAxisValue;
                numericalAxis.Title = chartAxisTitle;


                foreach (InvoiceUsage item in usageItems.Result.InvoiceUsage)
                {
                    // Items whose Category does not match the month/year pattern are skipped
                    // entirely.
                    if (DateTime.TryParseExact(item.Category, pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                    {
                        UsageModel usageItem = new UsageModel(parsedDate, item.CategoryAlt, item.ReadValue, item.ReadValueAlt, item.AvgDailyUsage, item.AvgDailyUsageAlt);
                        // Display style is matched case-insensitively through ToUpper, and styles
                        // other than line or column are dropped. Each matching item sets the
                        // series label, so the last item's SeriesName is the one kept.
                        if (item.DisplayStyle.ToUpper() == "LINE")
                        {
                            lineItems.Add(usageItem);
                            lineSeries.Label = item.SeriesName;
                        }
                        else if (item.DisplayStyle.ToUpper() == "COLUMN")
                        {
                            columnItems.Add(usageItem);
                            columnSeries.Label = item.SeriesName;
                        }
                    }
                }
                chart.IsVisible = true;
                columnSeries.EnableAnimation = true;
                // An empty series is only hidden from the legend. Its ItemsSource is left as it
                // was.
                if (columnItems.Count > 0)
                {
                    ColumnData = new ObservableCollection<UsageModel>(columnItems);
                    this.columnSeries.ItemsSource = ColumnData;
                }
                else
                {
                    columnSeries.IsVisibleOnLegend = false;
                }

                if (lineItems.Count > 0)
                {
                    LineData = new ObservableCollection<UsageModel>(lineItems);
                    this.lineSeries.ItemsSource = LineData;
                    // Binding paths are set in code only for the line series. The column series
                    // keeps whatever paths it already has.
                    this.lineSeries.XBindingPath = nameof(UsageModel.XValue);
                    this.lineSeries.YBindingPath = nameof(UsageModel.YValue);
                }
                else
                {
                    lineSeries.IsVisibleOnLegend = false;
                }
            }
            catch (Exception e)
            {
            }
        }


        private void chart_SelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            try
            {
                // Only the first new index is used, and a negative value means the bar was
                // deselected, so the prompt label returns in place of the value labels.
                int newIndex = e.NewIndexes[0];
                if (newIndex < 0)
                {
                    lblBarSelectionText.IsVisible = true;
                    lblMonthValue.IsVisible = false;
                    lblMonthText.IsVisible = false;
                    lblDayValue.IsVisible = false;
                    lblDayText.IsVisible = false;
                    return;
                }
                else
                {
                    lblBarSelectionText.IsVisible = false;
                    lblMonthValue.IsVisible = true;
                    lblMonthText.IsVisible = true;
                    lblDayValue.IsVisible = true;
                    lblDayText.IsVisible = true;
                    // The chart index is used directly as a position in ColumnData, which holds
                    // the column items in parse order.
                    string xAxis = ColumnData[newIndex].XValueDisplay;
                    string monthValue = ColumnData[newIndex].YValueDisplay;
                    string dayValue = ColumnData[newIndex].AvgDailyUsageDisplay;
                    // The display strings are parsed back with the enforced culture and then
                    // reformatted with the configured currency format. A value that fails to parse
                    // is shown as the raw display string.
                    bool monthParsed = decimal.TryParse(monthValue, NumberStyles.Number, AppConstants.EnforcedCulture, out decimal monthDecimal);
                    bool dayParsed = decimal.TryParse(dayValue, NumberStyles.Number, AppConstants.EnforcedCulture, out decimal dayDecimal);
                    lblMonthValue.Text = monthParsed ? monthDecimal.ToString(AppShell.MobileConfiguration.Authenticated.CurrencyFormat) : monthValue;
                    lblMonthText.Text = AppResources.TotalMonthUsageText + " " + xAxis;
                    lblDayValue.Text = dayParsed ? dayDecimal.ToString(AppShell.MobileConfiguration.Authenticated.CurrencyFormat) : dayValue;
                    lblDayText.Text = AppResources.AvgUsagePerDayText;
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }

}
