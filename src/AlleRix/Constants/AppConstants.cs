/*
 * Holds app-wide settings as public static fields that are read without an instance, and nests the
 * lookup codes that serve as keys for lookup lists.
 */
using System.Globalization;

namespace AlleRix.Constants
{
    public class AppConstants
    {
        public static string AppName = "Dalsavio";
        public static int ToastTimeSpan = 5;
        /// <summary>
        /// A fixed en-US culture that does not depend on the device culture.
        /// </summary>
        public static CultureInfo EnforcedCulture = new CultureInfo("en-US");
        public static string EmailRegex = "^(?:[_a-zA-Z0-9-]+(\\.[_a-zA-Z0-9-]+)*@[a-zA-Z0-9-]+(\\.[a-zA-Z0-9-]+)*(\\.[a-zA-Z]{2,4}))$";
        public static string AppLogSec = "AppCenter";
        public static int AnimationSpeed = 300;
        public static string QuickPayURL = "https://oss.billingportal.example/quickpay.aspx";
        public static int PageAppearingDelay = 750;

        public AppConstants()
        {
        }

        public class LookupCodes
        {
            public LookupCodes()
            {
            }

            /// <summary>
            /// These codes are readonly, unlike the outer fields, so they cannot be reassigned.
            /// </summary>
            public static readonly string State = "MOBSTATE";
            public static readonly string PrefLanguage = "PREFLANG";
            public static readonly string Enquiry = "SERVREQ";
            public static readonly string MobileLanguage = "MOBILELANG";
            public static readonly string Banks = "ARBANKLIST";
        }
    }
}
