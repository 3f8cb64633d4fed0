/*
 * Fetches system parameters and VOC details with GET requests through its own BaseApiManager. The
 * payment and transaction managers use POST instead. As in those managers, any exception produces
 * a new empty model instead of being thrown to the caller.
 */
namespace AlleRix.Managers
{
    public class SystemApiManager
    {
        // Rest services for all calls
        protected BaseApiManager _restClient;

        // path to system controller
        private readonly string _apiBasePath = "/system";

        // Constructor
        public SystemApiManager()
        {
            _restClient = new BaseApiManager();
        }

        // Get system parameter
        public async Task<Tally.Engage.Models.SystemParameter> GetSystemParameter(string code)
        {
            try
            {
                // The code is appended without encoding. For example, code "X" requests /system/X.
                return await _restClient.Get<Tally.Engage.Models.SystemParameter>(_apiBasePath + "/" + code);
            }
            catch (Exception ex)
            {
                return new Tally.Engage.Models.SystemParameter();
            }
        }

        // Get VOC Details
        public async Task<Tally.Engage.Models.VOCDetailsResponse?> GetVOCDetails(string partyID, string code)
        {
            try
            {
                // The result type is nullable, so a successful reply may be null. The catch path,
                // however, returns a non-null empty object.
                return await _restClient.Get<Tally.Engage.Models.VOCDetailsResponse?>($"{_apiBasePath}/voc-details/{partyID}/{code}");
            }
            catch (Exception ex)
            {
                return new Tally.Engage.Models.VOCDetailsResponse();
            }
        }
    }
}
