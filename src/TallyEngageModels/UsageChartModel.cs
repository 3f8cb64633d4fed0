/*
 * Usage chart models. A UsageRequest names a site, a month string and a Source value. A
 * UsageResponse returns a UsageResult holding chart points, axis titles, a y-axis maximum, a date
 * range and invoice usage rows. Each UsageData point carries a read time, a decimal reading, a
 * double cost and display hints. InvoiceUsage rows pair decimal readings with Alt-suffixed text
 * forms.
 */
using System;
using System.Collections.Generic;
using Tally.Engage.Models.Payment;

namespace Tally.Engage.Models
{
    public class InvoiceUsage
    {
        public string? ReadValueAlt { get; set; }
        public string? SeriesName { get; set; }
        public string? SeriesOrder { get; set; }
        public string? CategoryAlt { get; set; }
        public string? DisplayStyle { get; set; }
        public decimal AvgDailyUsage { get; set; }
        public string? AvgDailyUsageAlt { get; set; }
        public string? Category { get; set; }
        public decimal ReadValue { get; set; }
    }

    public class UsageData
    {
        public int UtlAccountId { get; set; }
        public string? Category { get; set; }
        public string? Tooltip { get; set; }
        public DateTime ReadDateTime { get; set; }
        public string? Color { get; set; }  
        public decimal ReadValue { get; set; }
        /// <summary>
        /// Cost is a double while ReadValue is a decimal, so combining the two needs an explicit
        /// conversion.
        /// </summary>
        public double Cost { get; set; }
        public string? ChartType { get; set; }
    }

    public class UsageRequest : BaseModel
    {
        public string? SiteID { get; set; }
        public string? SelectedDate { get; set; }//Selected Month; Format YYYY-MM
        /// <summary>
        /// Mode is typed as the Source enum from PaymentRequest, not as a string like the Mode
        /// fields elsewhere, so an unset value reads as OSS, the first member.
        /// </summary>
        public Source Mode { get; set; }
    }

    public class UsageResult : BaseModel
    {
        /// <summary>
        /// Starts as an empty list, so a result with no points has zero items and is null only if
        /// null is assigned.
        /// </summary>
        public IList<UsageData> UsageChartData { get; set; } = new List<UsageData>();

        /// <summary>
        /// Usage X-Axis Title
        /// </summary>
        public string? XAxisTitle { get; set; }

        /// <summary>
        /// Usage Y-Axis Title
        /// </summary>
        public string? YAxisTitle { get; set; }

        /// <summary>
        /// Usage Y-Axis Measurement
        /// </summary>
        public string? YAxisMeasure { get; set; }

        /// <summary>
        /// Usage Maximum Y-Axis Value 
        /// </summary>
        public double MaxYAxisValue { get; set; }

        /// <summary>      
        /// Chart data start date
        /// </summary>
        public string? RangeStartDate { get; set; }

        /// <summary>
        /// Chart data end date
        /// </summary>
        public string? RangeEndDate { get; set; }
        /// <summary>
        /// Nullable, unlike UsageChartData, so callers must check it before enumerating.
        /// </summary>
        public IEnumerable<InvoiceUsage>? InvoiceUsage { get; set; }
        
        
    }

    public class UsageResponse : Response
    {
        public UsageResult Result { get; set; }
    }
}
