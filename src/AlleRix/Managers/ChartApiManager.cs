/*
 * Fetches invoice usage data through its own BaseApiManager by posting the UsageRequest to
 * /chart/get-invoice-usage-data with an empty user name.
 */
using Tally.Engage.Models;

namespace AlleRix.Managers
{
    public class ChartApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/chart";

        public ChartApiManager()
        {
            _restClient = new BaseApiManager();
        }       

        //Usage
        public async Task<UsageResponse> GetInvoiceUsageData(UsageRequest usageRequest)
        {
            // Any exception is swallowed and an empty UsageResponse is returned, so a caller
            // cannot tell a failed call from a response with no data.
            try
            {
                return await _restClient.AuthorizedPost<UsageResponse>(_apiBasePath + "/get-invoice-usage-data", usageRequest, "");
            }
            catch (Exception ex)
            {
                return new UsageResponse();
            }
        }
    }
}
