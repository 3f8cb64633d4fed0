// Stand-in for MAUI's Android-only Microsoft.Maui.MauiApplication and MauiAppCompatActivity: the
// application builds the MauiApp, and the activity creates the window for the app.
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public static MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            Current = this;
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : AppCompatActivity
    {
        public IMauiContext MauiContext { get; private set; } = null!;

        public IWindow Window { get; private set; } = null!;

        /// <summary>
        /// Unlike MAUI's activity, this one neither calls the base OnCreate nor sets a content
        /// view; it only creates the window.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            MauiContext = new MauiContext(MauiApplication.Current.Services);
            Window = MauiApplication.Current.Application.CreateWindow(new ActivationState(MauiContext));
        }
    }
}
