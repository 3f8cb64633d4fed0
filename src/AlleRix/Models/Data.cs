namespace AlleRix.Models
{
    /// <summary>
    /// One item of the dashboard's amount-due chart: the account number and the amount drawn.
    /// </summary>
    public class Data
    {
        public string Account { get; set; }
        public decimal Amount { get; set; }
    }
}
