/*
 * Fetches the display values for a lookup code with an unauthorized GET and returns an empty list
 * instead of throwing.
 */
using Tally.Engage.Models.Core;

namespace AlleRix.Managers
{
    public class LookupApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/lookup";

        public LookupApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<IEnumerable<LookupValueDisplay>> GetLookupDetails(string code)
        {
            try
            {
                // Code "X" yields "/lookup/X". A concrete List is used so it can be deserialized,
                // and it is then exposed as IEnumerable.
                return await _restClient.Get<List<LookupValueDisplay>>(_apiBasePath + "/" + code);
            }
            catch (Exception ex)
            {
                return new List<LookupValueDisplay>();
            }
            
        }
    }
}
