namespace Tally.Engage.Models
{
    /// <summary>
    /// Mixes decimal amounts with string amounts, for example TotalBalance and LastPayAmount; the
    /// string ones arrive already formatted and are not meant for arithmetic.
    /// </summary>
    public class Invoice
    {
        /// <summary>
        /// Customer Account Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Party Id of the Customer
        /// </summary>
        public string? PartyCode { get; set; }

        /// <summary>
        /// Total Balance
        /// </summary>
        public string? TotalBalance { get; set; }

        /// <summary>
        /// Invoice Number
        /// </summary>
        public string? InvoiceNumber { get; set; }

        /// <summary>
        /// Invoice Date
        /// </summary>
        public string? InvoiceDate { get; set; }

        /// <summary>
        /// Invoice Due Date
        /// </summary>
        public string? InvoiceDueDate { get; set; }

        /// <summary>
        /// Invoice Amount
        /// </summary>
        public decimal InvoiceAmount { get; set; }

        /// <summary>
        /// Invoice Discounted Amount
        /// </summary>
        public decimal InvoiceDiscountedAmount { get; set; }

        /// <summary>
        /// Amount Due
        /// </summary>
        public decimal AmountDue { get; set; }

        /// <summary>
        /// Overdue Amount
        /// </summary>
        public decimal OverdueAmount { get; set; }

        /// <summary>
        /// Transaction Total
        /// </summary>
        public string? TransactionTotal { get; set; }

        public string? RecentPayments { get; set; }

        public string? PaymentMethod { get; set; }
        public string? PaymentMethodDesc { get; set; }
        public string? BillCycleDesc { get; set; }
        public string? TotalCustomerOffering { get; set; }
        public string? LastPayDate { get; set; }
        public string? LastPayAmount { get; set; }

        public string? CurrencyCode { get; set; }
        public string? NextReadDate { get; set; }

        public string? TooltipText { get; set; }

        /// <summary>
        /// Nullable limits on the payment amount; null means no limit was supplied.
        /// </summary>
        public decimal? MinPaymentAmount { get; set; }
        public decimal? MaxPaymentAmount { get; set; }
        public string? PaymentMessage { get; set; }

        public string? DisplayReconFee { get; set; }

        public string? AccountName { get; set; }
        /// <summary>
        /// String amount, so it must be parsed before it is compared with the decimal limits.
        /// </summary>
        public string? AmountToBePaid { get; set; }
    }
}
