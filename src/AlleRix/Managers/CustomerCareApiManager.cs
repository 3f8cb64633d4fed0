/*
 * Sends customer-care calls (the contact-us lookup and new service requests) as authorized posts
 * under /customer-care, each with an empty user name. Either method returns a new empty result
 * object when the call throws, so no exception reaches the caller.
 */
using Tally.Engage.Models;
using Tally.Engage.Models.CustomerCare;

namespace AlleRix.Managers
{
    public class CustomerCareApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/customer-care";

        public CustomerCareApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<ContactUsDetails> GetContactUsDetails(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<ContactUsDetails>(_apiBasePath + "/get-contact-us-details", baseModel, "");
            }
            catch (Exception ex)
            {
                return new ContactUsDetails();
            }
        }

        public async Task<ValidationResponse> AddServiceRequest(ServiceRequest serviceRequest)
        {
            try
            {
                // The ServiceRequest object is the post body, and the path is root +
                // "/customer-care/service-request".
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/service-request", serviceRequest, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }
    }
}
