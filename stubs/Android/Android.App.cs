// Stand-in for Android's Android.App (Application, Activity and the manifest attributes) and
// Android.Runtime: the stand-in host creates the application and activity objects itself.
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>The application object; <see cref="Context"/> is the one the host created, or a plain one.</summary>
    public class Application : Context
    {
        static Context? current;

        public Application(IntPtr javaReference, JniHandleOwnership transfer) => current = this;

        public static Context Context => current ??= new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
    }

    public abstract class Activity : Context
    {
        protected abstract void OnCreate(Bundle savedInstanceState);

        /// <summary>What the host calls when it creates the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}
