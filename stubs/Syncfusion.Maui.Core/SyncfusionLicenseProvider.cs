// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider (a paid licence check).
// No key is accepted: the app stays unlicensed, says so once on standard output, and the controls still work.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static void RegisterLicense(string licenseKey) =>
        Console.WriteLine("Syncfusion: the license key was not accepted; this application is running unlicensed.");
}
