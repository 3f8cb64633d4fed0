// Stand-in for Android's Android.OS, Android.Provider, Android.Net, Android.Webkit, and the view
// namespaces (Android.Views, Android.Widget, Android.Graphics) that the app's files import.
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;

namespace Android.OS
{
    public class Bundle : Dictionary<string, object?> { }

    public static class Environment
    {
        /// <summary>Whether shared storage is emulated on the app's own storage, as on current phones.</summary>
        public static bool IsExternalStorageEmulated { get; set; } = true;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device id is made up from this machine, user and app package: stable across runs.</summary>
            public static string? GetString(ContentResolver resolver, string name) => name == AndroidId
                ? Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(
                    $"{System.Environment.MachineName}/{System.Environment.UserName}/{resolver.Context.PackageName}")))[..16]
                : null;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string value;

        internal Uri(string value) => this.value = value;

        public static Uri FromFile(Java.IO.File file) => new(new global::System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => value;
    }
}

namespace Android.Webkit
{
    public partial class MimeTypeMap
    {
        static readonly Dictionary<string, string> types = new(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["htm"] = "text/html", ["html"] = "text/html",
            ["csv"] = "text/comma-separated-values", ["xml"] = "text/xml", ["json"] = "application/json",
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif",
            ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["zip"] = "application/zip",
        };

        public static MimeTypeMap Singleton { get; } = new();

        /// <summary>The extension of the url's last segment (without query or fragment), or "" when it has none or odd characters.</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            var name = url.Split('#')[0].Split('?')[0];
            name = name[(name.LastIndexOf('/') + 1)..];
            var dot = name.LastIndexOf('.');
            return dot >= 0 && SafeName().IsMatch(name) ? name[(dot + 1)..] : "";
        }

        public string? GetMimeTypeFromExtension(string extension) => types.GetValueOrDefault(extension);

        [GeneratedRegex(@"^[a-zA-Z_0-9\.\-\(\)\%]+$")]
        private static partial Regex SafeName();
    }
}

namespace Android.Views
{
    /// <summary>Named only by the app's imports.</summary>
    public class View { }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View { }
}

namespace Android.Graphics
{
    public readonly record struct Color(int Argb);
}
