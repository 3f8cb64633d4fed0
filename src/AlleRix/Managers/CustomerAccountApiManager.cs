/*
 * Wraps the customer-account endpoints, one method per endpoint. Each is sent as an AuthorizedPost
 * with the request model as the body and an empty string as the user name. Every method joins the
 * fixed /customer-accounts prefix with its own suffix and sends it through a private
 * BaseApiManager. Every method also catches any exception and returns a new, empty instance of its
 * result type. On failure, callers therefore get an empty list or a default-valued object and must
 * check the contents rather than wait for an exception.
 */
using Tally.Engage.Models;
using Tally.Engage.Models.Customer;

namespace AlleRix.Managers
{
    public class CustomerAccountApiManager
    {
        protected BaseApiManager _restClient;
        /// <summary>
        /// Prefix shared by every endpoint here; for example "/customer-accounts" +
        /// "/get-linked-accounts".
        /// </summary>
        private readonly string _apiBasePath = "/customer-accounts";

        public CustomerAccountApiManager()
        {
            _restClient = new BaseApiManager();
        }

        /// <summary>
        /// The response is deserialized as List&lt;CustomerAccount&gt; because AuthorizedPost needs
        /// a class with a parameterless constructor, which an interface type cannot satisfy. The
        /// list is then returned as IEnumerable.
        /// </summary>
        public async Task<IEnumerable<CustomerAccount>> GetCustomerAccounts(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<List<CustomerAccount>>(_apiBasePath + "/get-customer-accounts", baseModel, "");
            }
            catch (Exception ex)
            {
                // On failure this returns an empty list, not null. Callers can enumerate it
                // without a null check, but they cannot tell an error from a customer with no
                // accounts.
                return new List<CustomerAccount>();
            }
        }

        public async Task<LinkedAccountResponse> GetLinkedAccounts(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<LinkedAccountResponse>(_apiBasePath + "/get-linked-accounts", baseModel, "");
            }
            catch (Exception ex)
            {
                return new LinkedAccountResponse();
            }
        }

        /// <summary>
        /// Linking and delinking post to separate endpoints but share AccountResponse as their
        /// result type. Both return a blank AccountResponse when the call throws.
        /// </summary>
        public async Task<AccountResponse> LinkAccount(LinkAccountRequest linkAccountRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<AccountResponse>(_apiBasePath + "/link-customer-accounts", linkAccountRequest, "");
            }
            catch (Exception ex)
            {
                return new AccountResponse();
            }
        }

        public async Task<AccountResponse> DeLinkAccount(DelinkAccountRequest delinkAccountRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<AccountResponse>(_apiBasePath + "/delink-customer-accounts", delinkAccountRequest, "");
            }
            catch (Exception ex)
            {
                return new AccountResponse();
            }
        }

        /// <summary>
        /// Sites and contacts follow the same list pattern as GetCustomerAccounts: a concrete List
        /// for deserialization and an empty list on failure.
        /// </summary>
        public async Task<IEnumerable<Site>> GetCustomerSiteLists(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<List<Site>>(_apiBasePath + "/get-customer-sites", baseModel, "");
            }
            catch (Exception ex)
            {
                return new List<Site>();
            }
        }

        public async Task<IEnumerable<Contact>> GetCustContacts(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<List<Contact>>(_apiBasePath + "/get-customer-contacts", baseModel, "");
            }
            catch (Exception ex)
            {
                return new List<Contact>();
            }
        }

        public async Task<DashBoardDetails> GetDashboardDetails(DashBoardRequest dashBoardRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<DashBoardDetails>(_apiBasePath + "/get-dashboard-details", dashBoardRequest, "");
            }
            catch (Exception ex)
            {
                return new DashBoardDetails();
            }
        }       

        public async Task<PremiumFeeDetailsResponse> GetPremiumFee(PremiumFeeRequest premiumFeeRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<PremiumFeeDetailsResponse>(_apiBasePath + "/get-premium-fee", premiumFeeRequest, "");
            }
            catch (Exception ex)
            {
                return new PremiumFeeDetailsResponse();
            }
        }

        /// <summary>
        /// Despite the finance name, this posts to /get-customer-invoice and yields a single
        /// Invoice. A failure gives an Invoice with default values.
        /// </summary>
        public async Task<Invoice> GetCustomerFinanceDetails(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<Invoice>(_apiBasePath + "/get-customer-invoice", baseModel, "");
            }
            catch (Exception ex)
            {

                return new Invoice();
            }
        }

        //User Settings
        public async Task<UserResponse> GetUserDetails(BaseModel baseModel)
        {
            try
            {
                // User details are fetched under the customer-accounts prefix with the same
                // authorized post as the account calls.
                return await _restClient.AuthorizedPost<UserResponse>(_apiBasePath + "/get-user-details", baseModel, "");
            }
            catch (Exception ex)
            {
                return new UserResponse();
            }
           
        }

        public async Task<CustomerDetails> GetCustomerDetails(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<CustomerDetails>(_apiBasePath + "/get-customer-details", baseModel, "");
            }
            catch (Exception ex)
            {
                return new CustomerDetails();
            }

        }

        public async Task<ValidationResponse> UpdateCustomerDetails(CustomerDetails customerDetails)
        {
            try
            {
                // The edited CustomerDetails object itself is the post body, and the result is a
                // ValidationResponse.
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/customer-details", customerDetails, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> UpdateUserPassword(ChangePasswordRequest changePasswordRequest)
        {
            try
            {
                // Password change, device deregistration and the app-version check all share the
                // ValidationResponse result and the empty-object fallback. A default
                // ValidationResponse from these methods can therefore be the server's answer or
                // the result of a caught exception.
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/update-password", changePasswordRequest, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> DeregisterDevice(DeregisterRequest deregisterRequest)
        {
            try
            {
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/deregister-device", deregisterRequest, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }       

        public async Task<ValidationResponse> CheckMobileAppVersion(DeviceDetails deviceInfo)
        {
            try
            {
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/check-app-version", deviceInfo, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }
    }
}
