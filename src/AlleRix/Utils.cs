using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using AlleRix.Constants;
using AlleRix.Helpers;
using AlleRix.Resources.Languages;

namespace AlleRix
{
    /// <summary>
    /// Logging, notices and document downloads shared by the pages and view models.
    /// </summary>
    public static class Utils
    {
        private static readonly LogManager _logManager = new(new AppCenterLog());

        public static void LogError(this Exception exception, string source, string? method = null)
        {
            Console.WriteLine($"[error] {source}: {exception.Message}");
            _logManager.LogError(exception, source, method);
        }

        public static void LogInfo(string logName, string methodName, string? extraMessage = null)
        {
            _logManager.LogInfo(logName, methodName, extraMessage);
        }

        /// <summary>
        /// Sends the message to the server's error log; the message travels in the route, so it is
        /// escaped.
        /// </summary>
        public static async Task LogErrorToServer(string message, string method, string? extraMessage = null)
        {
            await new CustomerUsersApiManager().LogError(method, Uri.EscapeDataString(extraMessage == null ? message : $"{message} {extraMessage}"));
        }

        public static void ShowToast(string message)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Toast.Make(message).Show());
        }

        public static void ShowSnackBar(string message, int seconds, ToastNotificationType type)
        {
            var options = new SnackbarOptions
            {
                BackgroundColor = type switch
                {
                    ToastNotificationType.Error => Colors.DarkRed,
                    ToastNotificationType.Warning => Colors.DarkOrange,
                    ToastNotificationType.Success => Colors.DarkGreen,
                    _ => Colors.DimGray
                },
                TextColor = Colors.White
            };
            MainThread.BeginInvokeOnMainThread(async () =>
                await Snackbar.Make(message, null, AppResources.OkText, TimeSpan.FromSeconds(seconds), options).Show());
        }

        public static void ShowNotification(string message, ToastNotificationType type = ToastNotificationType.Info)
        {
            ShowSnackBar(message, AppConstants.ToastTimeSpan, type);
        }

        /// <summary>
        /// Reads an amount written in the app's enforced culture; text that is not a number counts
        /// as zero.
        /// </summary>
        public static decimal SafeParseAmount(string amount)
        {
            return decimal.TryParse(amount, NumberStyles.Number, AppConstants.EnforcedCulture, out var value) ? value : 0;
        }

        /// <summary>
        /// Downloads the selected account's document, saves it and opens it. A missing document
        /// throws, so the caller shows its notice.
        /// </summary>
        public static async Task GetSaveInvoice(long id, DocumentCategory category)
        {
            var response = await new DocumentApiManager().GetCustomerDocumentFile(Settings.SelectedId, id.ToString(), category);
            var document = response?.Result ?? throw new FileNotFoundException(response?.ResponseMessage?.Message);
            new FileOperations().SaveFileAsync(document.FileName, document.DocType, new MemoryStream(document.DocData));
        }

        /// <summary>
        /// Asks for the phone permission when it is not granted yet. A platform with no phone
        /// permission to ask for (MAUI throws NotImplementedException there) counts as granted, as
        /// the dialer needs none; one that cannot answer otherwise gives Unknown.
        /// </summary>
        public static async Task<PermissionStatus> CheckPhonePermissions()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Phone>();
                return status == PermissionStatus.Granted ? status : await Permissions.RequestAsync<Permissions.Phone>();
            }
            catch (NotImplementedException)
            {
                return PermissionStatus.Granted;
            }
            catch (Exception exception)
            {
                exception.LogError(nameof(Utils), nameof(CheckPhonePermissions));
                return PermissionStatus.Unknown;
            }
        }
    }
}
