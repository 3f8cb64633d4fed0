// Stand-in for Android's Android.Content (Context, Intent, ContentResolver), Android.Content.PM and
// Android.Content.Res: app files live under a folder in the system's temp directory, and an
// activity that would open is written to standard output.
using File = Java.IO.File;

namespace Android.Content
{
    public abstract class Context
    {
        public Context ApplicationContext => Android.App.Application.Context;

        /// <summary>The app's package, as its store address names it.</summary>
        public string PackageName => "com.dalsavio.myaccount";

        public File FilesDir
        {
            get
            {
                var path = Path.Combine(Path.GetTempPath(), PackageName, "files");
                Directory.CreateDirectory(path);
                return new File(path);
            }
        }

        public ContentResolver ContentResolver => new(this);

        /// <summary>
        /// No other app runs here: writes what would open, e.g. "[intent] VIEW content://… application/pdf".
        /// As on Android, a context that is not an activity starts one only in a new task.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (this is not Android.App.Activity && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Console.WriteLine($"[intent] {intent.Action[(intent.Action.LastIndexOf('.') + 1)..]} {intent.Data} {intent.Type}".TrimEnd());
        }
    }

    public class ContentResolver
    {
        internal ContentResolver(Context context) => Context = context;

        internal Context Context { get; }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) => Action = action;

        public string Action { get; }
        public Android.Net.Uri? Data { get; private set; }
        public string? Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri? data, string? type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 0x1, NewTask = 0x10000000 }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000
    }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    /// <summary>Named only by MauiProgram's Android-only block.</summary>
    public class ColorStateList { }
}
