/*
 * Loads the authenticated mobile configuration for a client code through an unauthorized GET,
 * returning an empty object on any exception.
 */
using Tally.Engage.Models.Mobile;

namespace AlleRix.Managers
{
    public class ConfigurationApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/configuration";

        public ConfigurationApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<AuthenticatedConfiguration> GetAuthenticatedMobileConfigurationData(string clientCode)
        {
            try
            {
                // The client code becomes the last path segment: code "ABC" requests root +
                // "/configuration/ABC".
                return await _restClient.Get<AuthenticatedConfiguration>($"{_apiBasePath}/{clientCode}");
            }
            catch (Exception ex)
            {
                return new AuthenticatedConfiguration();
            }
        }
    }
}
