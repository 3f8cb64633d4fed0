/*
 * Wraps RestSharp calls to the app's API. Each helper joins a base URL with a route pattern, fills
 * {name} segments, attaches headers or a body, runs the request and parses the JSON reply into T.
 * GetAsync and AuthorizedPostAsync read a bearer token from SecureStorage under "access_token". On
 * a 401 reply they call RefreshToken once, which exchanges the stored token pair through the
 * refresh endpoint, and then resend the request. SecureStorage is the only state shared between
 * calls.
 */
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using Tally.Engage.Models;

namespace AlleRix;

/// <summary>
/// Derives from RestClient so the helpers can call Execute and RestSharp's typed verb methods on
/// this same client.
/// </summary>
public class BaseRestClient : RestClient
{
    /// <summary>
    /// Passed as the name of the raw JSON body parameter in PutAsync.
    /// </summary>
    private readonly string _json_Header = "application/json; charset=utf-8";

    /// <summary>
    /// Null or empty dictionaries are skipped. The Authorization header is added only when a token
    /// is stored.
    /// </summary>
    protected async Task<T> GetAsync<T>(string baseURL, string apiPattern, Dictionary<string, string> urlSegments = null, Dictionary<string, string> apiParameters = null, Dictionary<string, string> headers = null, Dictionary<string, string> queryParameters = null) where T : class, new()
    {
        // The URL is built by plain concatenation. For example, baseURL "B" plus "/orders/{id}"
        // gives "B/orders/{id}", and the segment id=7 then makes it "B/orders/7".
        apiPattern = baseURL + apiPattern;
        var request = new RestRequest(apiPattern, Method.Get);

        var token = await SecureStorage.Default.GetAsync("access_token");
        if (token != null)
        {
            request.AddHeader("Authorization", "Bearer " + token);
        }
        if (urlSegments != null && urlSegments.Count > 0)
        {
            foreach (var segment in urlSegments)
            {
                request.AddUrlSegment(segment.Key, segment.Value);
            }
        }
        if (apiParameters != null && apiParameters.Count > 0)
        {
            foreach (var parameter in apiParameters)
            {
                request.AddParameter(parameter.Key, parameter.Value);
            }
        }
        if (headers != null && headers.Count > 0)
        {
            foreach (var header in headers)
            {
                request.AddHeader(header.Key, header.Value);
            }
        }
        if (queryParameters != null && queryParameters.Count > 0)
        {
            foreach (var queryParameter in queryParameters)
            {
                request.AddQueryParameter(queryParameter.Key, queryParameter.Value);
            }
        }

        var response = this.Execute(request);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            // Retries only once, and only if RefreshToken stored new tokens. AddOrUpdateHeader
            // replaces the old Authorization value rather than adding a second one, and adds the
            // header if none was set before.
            if (await RefreshToken(baseURL))
            {
                token = await SecureStorage.Default.GetAsync("access_token");
                request.AddOrUpdateHeader("Authorization", "Bearer " + token);
                response = this.Execute(request);
            }
        }

        // The body is deserialized whatever the status code, so an error body is still parsed as
        // T.
        return JsonConvert.DeserializeObject<T>(response.Content);
    }

    /// <summary>
    /// Sends json as the raw body and userName in a Username header. RestSharp's typed PUT overload
    /// handles the reply with the client's own serializer, not Newtonsoft.
    /// </summary>
    protected async Task<T> PutAsync<T>(string baseURL, string apiPattern, string userName, Dictionary<string, string> urlSegments = null, string json = null)
    {
        apiPattern = baseURL + apiPattern;
        var request = new RestRequest(apiPattern, Method.Put);

        request.AddHeader("Username", userName);

        if (urlSegments != null)
        {
            foreach (var segment in urlSegments)
            {
                request.AddUrlSegment(segment.Key, segment.Value);
            }
        }

        request.AddParameter(this._json_Header, json, ParameterType.RequestBody);

        var response = await this.PutAsync<T>(request);
        return response;
    }

    /// <summary>
    /// Sends no Authorization header and has no refresh retry. A null postObject yields a request
    /// with no body.
    /// </summary>
    protected async Task<T> PostAsync<T>(string baseURL, string apiPattern, object postObject, Dictionary<string, string> urlSegments = null)
    {
        apiPattern = baseURL + apiPattern;
        var request = new RestRequest(apiPattern, Method.Post);
        if (postObject != null)
        {
            request.AddJsonBody(postObject);
        }

        if (urlSegments != null)
        {
            foreach (var segment in urlSegments)
            {
                request.AddUrlSegment(segment.Key, segment.Value);
            }
        }

        var response = this.Execute(request);
        return JsonConvert.DeserializeObject<T>(response.Content);
    }

    /// <summary>
    /// Uses the same token handling and single 401 refresh retry as GetAsync, with postObject as
    /// the JSON body.
    /// </summary>
    protected async Task<T> AuthorizedPostAsync<T>(string baseURL, string apiPattern, object postObject, string userName, Dictionary<string, string> urlSegments = null)
    {
        apiPattern = baseURL + apiPattern;
        var request = new RestRequest(apiPattern, Method.Post);
        request.AddJsonBody(postObject);

        var token = await SecureStorage.Default.GetAsync("access_token");
        if (token != null)
        {
            request.AddHeader("Authorization", "Bearer " + token);
        }

        if (urlSegments != null)
        {
            foreach (var segment in urlSegments)
            {
                request.AddUrlSegment(segment.Key, segment.Value);
            }
        }

        var response = this.Execute(request);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            if (await RefreshToken(baseURL))
            {
                token = await SecureStorage.Default.GetAsync("access_token");
                request.AddOrUpdateHeader("Authorization", "Bearer " + token);
                response = this.Execute(request);
            }
        }

        return JsonConvert.DeserializeObject<T>(response.Content);
    }

    /// <summary>
    /// apiPattern is used as given, with no base URL joined, and a 401 reply is not retried.
    /// </summary>
    protected async Task<T> AuthorizedPutAsync<T>(string apiPattern, object postObject, string userName, Dictionary<string, string> urlSegments = null)
    {
        var request = new RestRequest(apiPattern, Method.Put);
        request.AddJsonBody(postObject);

        var token = await SecureStorage.Default.GetAsync("access_token");
        if (token != null)
        {
            request.AddHeader("Authorization", "Bearer " + token);
        }

        if (urlSegments != null)
        {
            foreach (var segment in urlSegments)
            {
                request.AddUrlSegment(segment.Key, segment.Value);
            }
        }

        var response = this.Execute(request);
        return JsonConvert.DeserializeObject<T>(response.Content);
    }

    /// <summary>
    /// urlSegments is iterated without a null check, so callers must pass a dictionary. The path is
    /// used without a base URL.
    /// </summary>
    protected async Task<T> DeleteAsync<T>(string apiPattern, string userName, Dictionary<string, string> urlSegments)
    {
        var request = new RestRequest(apiPattern, Method.Delete);
        request.AddHeader("Username", userName);
        foreach (var segment in urlSegments)
        {
            request.AddUrlSegment(segment.Key, segment.Value);
        }

        var response = await this.DeleteAsync<T>(request);
        return response;
    }

    /// <summary>
    /// Returns true only when both tokens are stored, the refresh endpoint answers 200, and its
    /// body parses to a Tokens object. Every other outcome, including a thrown exception, returns
    /// false.
    /// </summary>
    protected async Task<bool> RefreshToken(string baseURL)
    {
        try
        {
            var access_token = await SecureStorage.Default.GetAsync("access_token");
            var refresh_token = await SecureStorage.Default.GetAsync("refresh_token");

            if (access_token != null && refresh_token != null)
            {
                var tokens = new Tokens();
                tokens.AccessToken = access_token;
                tokens.RefreshToken = refresh_token;
                var apiPattern = "/customer-users/refresh-token";
                apiPattern = baseURL + apiPattern;
                var request = new RestRequest(apiPattern, Method.Post);
                request.AddJsonBody(tokens);

                var response = this.Execute(request);

                // A 401 here means the token pair was rejected. The user sees a toast and the
                // stored tokens stay unchanged.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Utils.ShowToast("Invalid attempt!");
                }
                else if (response.StatusCode == HttpStatusCode.OK)
                {
                    var refreshed_tokens = JsonConvert.DeserializeObject<Tokens>(response.Content);
                    if (refreshed_tokens is not null)
                    {
                        // Both tokens are overwritten, so the next authorized call reads the new
                        // access token.
                        await SecureStorage.Default.SetAsync("access_token", refreshed_tokens.AccessToken);
                        await SecureStorage.Default.SetAsync("refresh_token", refreshed_tokens.RefreshToken);
                        return true;
                    }
                }

            }
        }
        catch (Exception e)
        {
            Utils.LogError(e, this.GetType().Name, null);
        }

        return false;
    }
}
