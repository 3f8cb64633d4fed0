using Microsoft.Extensions.Logging;
using Syncfusion.Maui.Core.Hosting;
using AndroidX.AppCompat.App;
using Microsoft.Maui.LifecycleEvents;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Maui.Handlers;
using Android.Widget;
using AlleRix.ViewModels;
using AlleRix.Views.Payment;
using CommunityToolkit.Maui;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace AlleRix;

public static class MauiProgram
{



    public static MauiApp CreateMauiApp()
    {

        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .RegisterViewModels()
            .UseMauiCommunityToolkit(options =>
            {
                options.SetShouldSuppressExceptionsInConverters(false);
                options.SetShouldSuppressExceptionsInBehaviors(false);
                options.SetShouldSuppressExceptionsInAnimations(false);
            })
            .ConfigureSyncfusionCore()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("fontawesome.ttf", "FontAwesome");
                fonts.AddFont("PopupFontIcons.ttf", "PopupFontIcons");
            })
            .ConfigureMauiHandlers(handlers =>
            {
            });
#if ANDROID
        Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Entry", (handler, view) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
        });
        Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping("Editor", (handler, view) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
        });

        PickerHandler.Mapper.AppendToMapping("Picker", (handler, view) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
        });

        DatePickerHandler.Mapper.AppendToMapping("DatePicker", (handler, view) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
        });
#endif
        return builder.Build();
    }
    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder mauiAppBuilder)
    {
        mauiAppBuilder.Services.AddTransient<PaymentViewModel>();
        mauiAppBuilder.Services.AddTransient<PaymentPage>();
        return mauiAppBuilder;
    }

}
