// Stand-in for Java's java.io (File, FileOutputStream) and java.util.Locale as Android binds them:
// files are real files on this machine, and the default locale follows the current culture.
using System.Globalization;

namespace Java.IO
{
    public class File
    {
        public File(string pathname) => Path = pathname;

        public File(File parent, string child) : this(System.IO.Path.Join(parent.Path, child)) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        /// <summary>Creates only the last folder of the path; false when it exists or its parent doesn't.</summary>
        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(System.IO.Path.GetDirectoryName(AbsolutePath)))
                return false;
            Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        /// <summary>Deletes a file or an empty folder.</summary>
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(AbsolutePath))
                    System.IO.File.Delete(AbsolutePath);
                else if (Directory.Exists(AbsolutePath))
                    Directory.Delete(AbsolutePath);
                else
                    return false;
                return true;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Sets or clears the owner's read permission.</summary>
        public bool SetReadable(bool readable)
        {
            if (OperatingSystem.IsWindows())
                return readable;
            try
            {
                var mode = System.IO.File.GetUnixFileMode(AbsolutePath);
                System.IO.File.SetUnixFileMode(AbsolutePath, readable ? mode | UnixFileMode.UserRead : mode & ~UnixFileMode.UserRead);
                return true;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return false;
            }
        }

        public override string ToString() => Path;
    }

    public class FileOutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(File file) => stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write);

        public void Write(byte[] buffer) => stream.Write(buffer);

        public void Flush() => stream.Flush();

        public void Close() => stream.Dispose();
    }
}

namespace Java.Util
{
    public sealed class Locale
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture) => this.culture = culture;

        public static Locale Default => new(CultureInfo.CurrentCulture);

        /// <summary>The lower-case language code, e.g. "ar" for ar-AE; "" for the invariant culture.</summary>
        public string Language => culture.Name.Split('-')[0].ToLowerInvariant();
    }
}
