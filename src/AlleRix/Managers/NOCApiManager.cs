/*
 * Calls the /request-noc endpoints: two unauthorized GETs that check a customer id and its expiry
 * date, and one authorized post that submits an NOCRequest. Each method swallows any exception and
 * returns a new empty result.
 */
using Tally.Engage.Models;
using Tally.Engage.Models.NOC;

namespace AlleRix.Managers
{
    public class NOCApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/request-noc";

        public NOCApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<ValidationResponse> ValidateNOCCustomer(string customerId)
        {
            try
            {
                // The customer id is appended by plain string concatenation: id "123" requests
                // "/request-noc/validate-customer/123".
                return await _restClient.Get<ValidationResponse>(_apiBasePath + "/validate-customer/" + customerId);
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> ProcessNOCRequest(NOCRequest nocRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/process-request", nocRequest, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<NOCExpiryDetailsResponse> ValidateNOCExpiryDate(string customerId)
        {
            try
            {
                // Follows the same pattern on the validate-expirydate suffix, but the result type
                // is NOCExpiryDetailsResponse rather than ValidationResponse.
                return await _restClient.Get<NOCExpiryDetailsResponse>(_apiBasePath + "/validate-expirydate/" + customerId);
            }
            catch (Exception ex)
            {
                return new NOCExpiryDetailsResponse();
            }
        }
    }
}
