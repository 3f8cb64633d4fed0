// Stand-in for AndroidX (AppCompat, Core): the activity base MAUI builds on and the FileProvider
// that shares the app's files as content:// addresses.
using Android.Content;
using File = Java.IO.File;

namespace AndroidX.AppCompat.App
{
    public abstract class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : Android.Widget.EditText { }
}

namespace AndroidX.Core.View
{
    /// <summary>Named only by MauiProgram's imports.</summary>
    public static class ViewCompat { }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>content://authority/files/… for a file under the app's files folder; any other file is not shared and throws.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, File file)
        {
            var relative = Path.GetRelativePath(context.FilesDir.AbsolutePath, file.AbsolutePath);
            if (relative.StartsWith("..") || Path.IsPathRooted(relative))
                throw new ArgumentException($"Failed to find configured root that contains {file.AbsolutePath}");
            return new($"content://{authority}/files/{string.Join('/', relative.Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString))}");
        }
    }
}
