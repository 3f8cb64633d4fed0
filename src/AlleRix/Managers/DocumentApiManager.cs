/*
 * Retrieves and uploads customer documents under /documents. The fetch is an unauthorized GET
 * keyed by customer id and document id. The upload is an authorized post with the UserDocument as
 * the body. Both methods return an empty response object on any exception.
 */
using Tally.Engage.Models;

namespace AlleRix.Managers
{
    public class DocumentApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/documents";

        public DocumentApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<DocumentResponse> GetCustomerDocumentFile(string customerId, string documentId, DocumentCategory documentCategory)
        {
            try
            {
                // nameof yields the key "documentCategory", and the enum's ToString gives its
                // member name as the value. The dictionary goes into Get's fifth position,
                // queryParameters, while urlSegments, apiParameters and headers are passed as
                // null.
                var headers = new Dictionary<string, string>
                {
                    { nameof(documentCategory), documentCategory.ToString() }
                };

                // Both ids become path segments: customer "C1" and document "D9" give
                // "/documents/C1/D9".
                return await _restClient.Get<DocumentResponse>($"{_apiBasePath}/{customerId}/{documentId}", null, null, null, headers);
            }
            catch (Exception ex)
            {
                return new DocumentResponse();
            }
        }

        public async Task<ValidationResponse> UploadDocumentFile(UserDocument userDocument)
        {
            try
            {
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath ?? "", userDocument, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }
    }
}
