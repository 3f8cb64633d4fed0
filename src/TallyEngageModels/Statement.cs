/*
 * Account statement models. Transactions pairs a sequence of MonthGroup entries, each a month name
 * with a running balance, with a sequence of Statement lines. A Statement and a MonthGroup share a
 * MonthName field, the only value here that links them. Amounts and dates are text, and IsInvoice
 * and Actioned default to false.
 */
using System.Collections.Generic;

namespace Tally.Engage.Models
{
    public class MonthGroup
    {
        public string? MonthName { get; set; }
        public string? RunningBalance { get; set; }

    }

    public class Statement
    {
        public long Id { get; set; }
        public string? TranDescription { get; set; }
        public string? TranType { get; set; }
        public string? TranDate { get; set; }
        public string? TranAmount { get; set; }
        public string? Descr { get; set; }
        public string? Colour { get; set; }
        public string? Icon { get; set; }
        public string? MonthName { get; set; }
        public bool IsInvoice { get; set; }
        public bool Actioned { get; set; }    
    }

    public class Transactions
    {
        public IEnumerable<MonthGroup>? MonthItemValues { get; set; }

        public IEnumerable<Statement>? StatementsList { get; set; }
    }


    
}
