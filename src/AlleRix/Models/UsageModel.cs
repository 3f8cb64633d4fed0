/*
 * Holds one usage data point: a date and a decimal value, each paired with preformatted display
 * text, plus an average daily usage and its text.
 */
namespace AlleRix.Models
{
    public class UsageModel
    {
        public DateTime XValue { get; set; }
        public string XValueDisplay { get; set; }
        public decimal YValue { get; set; }
        public string YValueDisplay { get; set; }
        public decimal AvgDailyUsage { get; set; }
        public string AvgDailyUsageDisplay { get; set; }

        /// <summary>
        /// The constructor sets all six values, and nothing here derives the display strings from
        /// the numbers. Callers must keep each text in step with its value.
        /// </summary>
        public UsageModel(DateTime xValue, string xValueDisplay, decimal yValue, string yValueDisplay, decimal avgDailyUsage, string avgDailyUsageDisplay)
        {
            XValue = xValue;
            YValue = yValue;
            AvgDailyUsage = avgDailyUsage;
            XValueDisplay = xValueDisplay;
            YValueDisplay = yValueDisplay;
            AvgDailyUsageDisplay = avgDailyUsageDisplay;
        }
    }
}
