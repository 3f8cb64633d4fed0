/*
 * Defines statement rows and the header-labelled groups that hold them, plus an observable model
 * for selecting linked accounts to pay.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Tally.Engage.Models.Customer;

namespace AlleRix.Models
{
    /// <summary>
    /// A group is itself a List&lt;StatementModel&gt;, with a header name and colour attached. The
    /// List constructor copies the given rows into the group.
    /// </summary>
    public class GroupedStatementModel : List<StatementModel>
    {
        /// <summary>
        /// The header values can be set only through the constructor.
        /// </summary>
        public string HeaderName { get; private set; }
        public Color HeaderBG { get; private set; }

        public GroupedStatementModel(string headername, Color headerbg, List<StatementModel> statementModel) : base(statementModel)
        {
            HeaderName = headername;
            HeaderBG = headerbg;
        }
    }

    internal partial class PayLinkedAccountModel : AccountModel
    {
        /// <summary>
        /// [ObservableProperty] makes the MVVM Toolkit generator create IsSelected and AmountToPay
        /// properties with change notification from these fields. This is why the class must be
        /// partial.
        /// </summary>
        [ObservableProperty]
        public bool isSelected;

        [ObservableProperty]
        public string amountToPay;
    }

    /// <summary>
    /// Inherits the column and alignment settings of _ListViewModel and also carries its own header
    /// name and colour on each row.
    /// </summary>
    public class StatementModel : _ListViewModel
    {
        public long Id { get; set; }
        public string TranType { get; set; }
        public string TranDate { get; set; }
        public string TranAmount { get; set; }
        public string Descr { get; set; }
        public string Icon { get; set; }
        public bool IsDownloadable { get; set; }
        public string HeaderName { get; set; }
        public Color HeaderBG { get; set; }       
    }
}
