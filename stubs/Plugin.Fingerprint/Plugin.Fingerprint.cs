// Stand-in for Plugin.Fingerprint (the phone's fingerprint sensor). Whether a sensor exists and
// whether the finger on it matches are read from the environment at each call:
// ALLERIX_FINGERPRINT_AVAILABLE and ALLERIX_FINGERPRINT_MATCH, both true unless set to "false".
using Android.App;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static Func<Activity>? activityResolver;

        public static IFingerprint Current { get; } = new SensorFingerprint();

        /// <summary>The activity the prompt is shown over.</summary>
        public static void SetCurrentActivityResolver(Func<Activity> resolver) => activityResolver = resolver;

        class SensorFingerprint : IFingerprint
        {
            /// <summary>
            /// The allowAlternativeAuthentication argument is ignored, unlike the library, where it
            /// lets a device PIN or pattern count as available when no fingerprint is enrolled.
            /// </summary>
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) =>
                Task.FromResult(Setting("ALLERIX_FINGERPRINT_AVAILABLE"));

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig,
                CancellationToken cancellationToken = default)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (!Setting("ALLERIX_FINGERPRINT_AVAILABLE"))
                    return Task.FromResult(new FingerprintAuthenticationResult
                        { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "No fingerprint sensor." });
                if (activityResolver?.Invoke() is null)
                    throw new InvalidOperationException("Call CrossFingerprint.SetCurrentActivityResolver before authenticating.");
                Console.WriteLine($"[fingerprint] {authRequestConfig.Title}");
                // No prompt is shown and the call returns at once. The cancellation token is
                // checked only before the call starts, so this path never gives Canceled. In the
                // library, the system biometric dialog waits for the finger.
                return Task.FromResult(Setting("ALLERIX_FINGERPRINT_MATCH")
                    ? new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded }
                    : new FingerprintAuthenticationResult
                        { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Fingerprint not recognized." });
            }

            static bool Setting(string name) =>
                !string.Equals(Environment.GetEnvironmentVariable(name), "false", StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig,
            CancellationToken cancellationToken = default);
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown, Succeeded, FallbackRequested, Failed, Canceled, TooManyAttempts, UnknownError, NotAvailable, Denied
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string? ErrorMessage { get; set; }
    }
}
