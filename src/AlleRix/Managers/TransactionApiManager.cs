/*
 * Fetches a customer's transactions by posting a BaseModel to /transactions/{id} with an
 * authorized request. It returns an empty Transactions object when any exception occurs.
 */
namespace AlleRix.Managers
{
    using Tally.Engage.Models;

    public class TransactionApiManager
    {
        // Rest services for all calls
        protected BaseApiManager _restClient;

        // path to transaction controller
        private readonly string _apiBasePath = "/transactions";

        // Constructor
        public TransactionApiManager()
        {
            _restClient = new BaseApiManager();
        }

        // Gets customer transaction data
        public async Task<Transactions> GetTransactions(long id, BaseModel baseModel)
        {
            try
            {
                // The id appears in the path as a number, so 42 gives /transactions/42, and
                // baseModel is sent as the body.
                return await _restClient.AuthorizedPost<Transactions>($"{_apiBasePath}/{id}", baseModel, "");
            }
            catch (Exception ex)
            {
                return new Transactions();
            }
        }
    }
}
