/*
 * Thin wrapper over BaseRestClient that puts one API root URL in front of every call. Each public
 * method gets the root from GetWebApiPathUrl on every call and passes it to the matching
 * BaseRestClient async method, returning that method's T. T must be a class with a parameterless
 * constructor. The feature managers each create their own instance and send all their requests
 * through it.
 */
using Tally.Engage.Models;
using Tally.Engage.Models.Mimo;
using RestSharp;

namespace AlleRix.Managers
{
    public class BaseApiManager : BaseRestClient
    {
        /// <summary>
        /// Reads ALLERIX_API_URL on each call, so a change to the variable takes effect on the next
        /// request. When the variable is unset, the built-in default root is used. The default root
        /// has no trailing slash, and the managers' patterns start with one, giving for example
        /// root + "/lookup/X".
        /// </summary>
        protected string GetWebApiPathUrl()
        {
            return Environment.GetEnvironmentVariable("ALLERIX_API_URL") ?? "https://mobileapi.utility-portal.example/api";
        }
        public async Task<T> Get<T>(string apiPattern, Dictionary<string, string>? urlSegments = null, Dictionary<string, string>? apiParameters = null, Dictionary<string, string>? headers = null,
           Dictionary<string, string>? queryParameters = null) where T : class, new()
        {
            return await GetAsync<T>(GetWebApiPathUrl(), apiPattern, urlSegments, apiParameters, headers, queryParameters);
        }

        public async Task<T> Put<T>(string apiPattern, string userName, Dictionary<string, string>? urlSegments = null, string json = null) where T : class, new()
        {
            return await PutAsync<T>(GetWebApiPathUrl(), apiPattern, userName, urlSegments, json);
        }

        public async Task<T> Post<T>(string apiPattern, object postObject = null, Dictionary<string, string>? urlSegments = null)
            where T : class, new()
        {
            return await PostAsync<T>(GetWebApiPathUrl(), apiPattern, postObject, urlSegments);
        }

        public async Task<T> AuthorizedPost<T>(string apiPattern, object postObject, string userName, Dictionary<string, string>? urlSegments = null)
            where T : class, new()
        {
            return await AuthorizedPostAsync<T>(GetWebApiPathUrl(), apiPattern, postObject, userName, urlSegments);
        }
        public async Task<T> AuthorizedPut<T>(string apiPattern,  object postObject, string userName, Dictionary<string, string>? urlSegments = null)
            where T : class, new()
        {
            // Get, Put, Post and AuthorizedPost pass the root and the pattern as separate
            // arguments. AuthorizedPut and Delete instead join them into one string first, so
            // their base method receives the full URL as a single value.
            return await AuthorizedPutAsync<T>(GetWebApiPathUrl() + apiPattern, postObject, userName, urlSegments);
        }

        public async Task<T> Delete<T>(string apiPattern, string userName, Dictionary<string, string>? urlSegments)
            where T : class, new()
        {
            return await DeleteAsync<T>(GetWebApiPathUrl() + apiPattern, userName, urlSegments);
        }
    }
}
