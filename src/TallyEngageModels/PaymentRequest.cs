using System.Collections.Generic;

namespace Tally.Engage.Models
{
    /// <summary>
    /// Payment request; Action and ActionType share the PaymentAction enum, and the enum fields
    /// default to their first members, Request and OSS.
    /// </summary>
    public class PaymentRequest : BaseModel
    {
        /// <summary>
        ///     The payment action
        /// </summary>
        public PaymentAction Action { get; set; }

        /// <summary>
        ///     The transaction amount
        /// </summary>
        public string? Amount { get; set; }

        /// <summary>
        ///     The language of the source request
        /// </summary>
        public string? EntryCulture { get; set; }

        /// <summary>
        ///     Identifies the source request
        /// </summary>
        public Source Source { get; set; }


        /// <summary>
        ///     Reference Id
        /// </summary>
        public string? OrderId { get; set; }

        /// <summary>
        ///     The transaction type
        /// </summary>
        public PaymentAction ActionType { get; set; }

        /// <summary>
        ///     The invoice and the recon fee total amount
        /// </summary>
        public string? TotalAmount { get; set; }

        /// <summary>
        ///     The Payer Account
        /// </summary>
        public string? MultiPay { get; set; }

        /// <summary>
        /// Optional per-account split of the payment across linked parties.
        /// </summary>
        public SubmissionFields? SubmissionFields { get; set; }

        /// <summary>
        ///     Premium indicator
        /// </summary>
        public string Premium { get; set; } = "N";
        /// <summary>
        /// Fee string that defaults to "0.00", with Premium defaulting to "N".
        /// </summary>
        public string PremiumFee { get; set; } = "0.00";
    }

    public class SubmissionFields
    {
        public Parameters Parameters { get; set; }
    }

    public class Parameters
    {
        public Accounts Accounts { get; set; }
    }

    public class Accounts
    {
        public List<PaymentRequestAccount> Account { get; set; }
    }

    public class PaymentRequestAccount
    {
        public string? LinkedPartyId { get; set; }

        public string? Amount { get; set; }
    }

    /// <summary>
    /// RECURRING_GETSCHEDULE keeps its upper-case name, so a value serialized by name matches it
    /// exactly.
    /// </summary>
    public enum PaymentAction { Request, Response, Get, RECURRING_GETSCHEDULE }

    /// <summary>
    /// Identifies the calling channel; UsageRequest also uses it as its Mode.
    /// </summary>
    public enum Source
    {
        OSS,
        OSS_SIGNUP,
        Mobile,
        WebForms
    }
}
