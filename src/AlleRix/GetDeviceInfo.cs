/*
 * Reads the Android ID string from secure settings through the application context's content
 * resolver.
 */
using Android.Provider;

namespace AlleRix
{
    public class GetDeviceInfo
    {
        public string GetDeviceID()
        {
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }
    }
}
