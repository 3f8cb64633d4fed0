/*
 * Saves, checks, opens and deletes files in a folder named after App.AppName under the directory
 * GetFileDirectory picks, and shows them in another app through a FileProvider content URI.
 * SaveFileAsync writes the whole stream over any earlier file and then hands it to
 * StartFileIntent, while CheckFileAsync and OpenFileAsync rebuild the same path from the file
 * name. The methods run synchronously despite their names, and ReadFileStream reads whatever path
 * it is given.
 */
using Android.Content;
using AndroidX.Core.Content;
using Java.IO;
using Environment = System.Environment;
using File = Java.IO.File;

namespace AlleRix
{
    public class FileOperations
    {
        public bool CheckFileAsync(string filename)
        {
            Java.IO.File internalStorageDirectory = new Java.IO.File(GetFileDirectory() + "/" + App.AppName);
            // False when either the folder or the file is missing.
            return internalStorageDirectory.Exists() && new Java.IO.File(internalStorageDirectory, filename).Exists();
        }
        public void OpenFileAsync(string filename)
        {
            Java.IO.File internalStorageDirectory = new Java.IO.File(GetFileDirectory() + "/" + App.AppName);
            Java.IO.File file = new Java.IO.File(internalStorageDirectory, filename);
            // A missing file opens nothing and raises no error, because StartFileIntent checks
            // that it exists first.
            StartFileIntent(file);
        }
        public void SaveFileAsync(string filename, string contentType, MemoryStream s)
        {
            Java.IO.File internalStorageDirectory = new Java.IO.File(GetFileDirectory() + "/" + App.AppName);
            // Mkdir creates only this last folder level and returns false, without throwing, when
            // the folder already exists.
            internalStorageDirectory.Mkdir();

            Java.IO.File file = new Java.IO.File(internalStorageDirectory, filename);
            if (file.Exists())
            {
                file.Delete();
            }
            try
            {
                FileOutputStream fileOutputStream;
                fileOutputStream = new FileOutputStream(file);
                // ToArray copies the stream's whole content whatever its current position.
                fileOutputStream.Write(s.ToArray());
                fileOutputStream.Flush();
                fileOutputStream.Close();
            }
            catch (Exception)
            {
                // A failed write reaches the caller, which shows its notice; nothing is opened.
                throw;
            }
            // StartFileIntent opens the file only when it exists on disk.
            StartFileIntent(file);
        }

        public void DeleteFileAsync()
        {
            var folderPath = GetFileDirectory();
            // Only files directly inside the folder are removed; subfolders and the folder itself
            // stay.
            if (Directory.Exists(folderPath + "/" + App.AppName))
            {
                var filePaths = Directory.GetFiles(folderPath + "/" + App.AppName, "*");
                if (filePaths.Length != 0)
                {
                    for (var i = 0; i < filePaths.Length; i++)
                    {
                        System.IO.File.Delete(filePaths[i]);
                    }
                }
            }
        }

        public byte[] ReadFileStream(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }

        public string GetFileDirectory()
        {
            string path = null;
            // With emulated external storage the app's internal files directory is used, otherwise
            // the MyDocuments special folder.
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                path = Android.App.Application.Context.FilesDir.AbsolutePath;
            }
            else
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            return path;

        }

        public void StartFileIntent(Java.IO.File file)
        {
            if (file.Exists())
            {
                Context context = Android.App.Application.Context;
                file.SetReadable(true);
                // The MIME type comes from the extension, e.g. report.pdf gives pdf and then
                // application/pdf; an unknown extension gives a null type.
                string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(Android.Net.Uri.FromFile(file).ToString());
                string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                var intent = new Intent(Android.Content.Intent.ActionView);
                // The authority must match a FileProvider declared as the package name plus
                // .fileprovider, and the file must lie within its configured paths, or this call
                // throws.
                var uri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileprovider", file);
                intent.SetDataAndType(uri, mimeType);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                // The application context is not an activity, so the viewer starts in a new task.
                intent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }
    }
}
