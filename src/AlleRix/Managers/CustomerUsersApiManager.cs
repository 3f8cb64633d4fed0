using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Platform;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using Tally.Engage.Models;

namespace AlleRix.Managers
{
    public class CustomerUsersApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/customer-users";

        public CustomerUsersApiManager()
        {
            _restClient = new BaseApiManager();
        }

        public async Task<UserResponse> ValidateUser(LoginCredentials loginRequest)
        {
            try
            {
                return await _restClient.Post<UserResponse>(_apiBasePath + "/validate-user", loginRequest);
            }
            catch (Exception ex)
            {
                return new UserResponse();
            }
        }

        public async Task<UserResponse> ValidateWithBiometrics(Tokens token)
        {
            try
            {
                return await _restClient.Post<UserResponse>(_apiBasePath + "/validate-biometrics", token);
            }
            catch (Exception ex)
            {
                return new UserResponse();
            }
        }

        public async Task<Tokens> GenerateToken(string partyid, LoginCredentials loginRequest)
        {
            try
            {
                return await _restClient.Post<Tokens>(_apiBasePath + "/generate-token/" + partyid, loginRequest);
            }
            catch (Exception ex)
            {
                return new Tokens();
            }
        }

        public async Task<ValidationResponse> Logout(BaseModel baseModel)
        {
            try
            {
                return await _restClient.Post<ValidationResponse>(_apiBasePath + "/logout-user", baseModel);
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> SendPasswordReminder(LoginCredentials request)
        {
            try
            {
                return await _restClient.Post<ValidationResponse>(_apiBasePath + "/send-password-reminder", request);
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> LogError(string method, string message)
        {
            try
            {
                return await _restClient.Get<ValidationResponse>($"{_apiBasePath}/log-error/{method}/{message}");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public class HttpsClientHandlerService
        {
            public HttpMessageHandler GetPlatformMessageHandler()
            {
                var handler = new Xamarin.Android.Net.AndroidMessageHandler
                {
                    ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                    {
#if DEBUG
                        if (cert != null && cert.Issuer.Equals("CN=localhost"))
                        {
                            return true;
                        }
#endif
                        return errors == System.Net.Security.SslPolicyErrors.None;
                    }
                };

                return handler;
            }
        }
    }
}
