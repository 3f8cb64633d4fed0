// Stand-in for Syncfusion.Maui.Core.Hosting: the MauiAppBuilder extension that registers the Syncfusion controls.
namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    // The stand-in controls are plain MAUI views with no handlers of their own, so there is nothing to register.
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}
