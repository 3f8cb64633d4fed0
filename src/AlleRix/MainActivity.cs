/*
 * Android launcher activity for the MAUI app. It uses the splash theme, stays locked to portrait,
 * handles the listed configuration changes itself, and exposes itself to the fingerprint plugin.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui;
using Plugin.Fingerprint;

namespace AlleRix;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
public class MainActivity : MauiAppCompatActivity
{

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // The resolver hands the plugin this activity, which it needs for presenting fingerprint
        // prompts.
        CrossFingerprint.SetCurrentActivityResolver(() => this);
    }
}
