using AlleRix;
using AlleRix.Resources.Languages;

namespace AlleRix
{
    public partial class App : Application
    {
        public static string AppName => Constants.AppConstants.AppName;

        /// <summary>
        /// Handlers are attached before MainPage is created, so failures while building AppShell
        /// are reported.
        /// </summary>
        public App()
        {
            // Registered before InitializeComponent so the licence is in place before App.xaml's
            // merged dictionaries load, which may reference Syncfusion types.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // Loads Colors.xaml before Styles.xaml and Labels.xaml, so later dictionaries can
            // resolve colour keys defined earlier.
            InitializeComponent();
            // Set up global unhandled exception handler
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // Set up unobserved task exception handler
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            // Set the language
            AppResources.Culture = new System.Globalization.CultureInfo(string.IsNullOrEmpty(Settings.CustomLanguageCode) ? new Localize().GetCurrent() : Settings.CustomLanguageCode);
            
            // Set the main page
            MainPage = new AppShell();
        }

        /// <summary>
        /// Not subscribed anywhere in this class, so it never runs from here.
        /// </summary>
        private async void OnLoaded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Global unhandled exception handler.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; this cast throws if a non-Exception object was
            // thrown.
            var exception = (Exception)e.ExceptionObject;

            // Log the exception
            Console.WriteLine($"Unhandled Exception: {exception.Message}");
            Console.WriteLine($"Stack Trace: {exception.StackTrace}");

            // Log the exception to the server
            Utils.LogErrorToServer($"{DateTime.Now}: {exception.Message}{System.Environment.NewLine}{exception.StackTrace}{System.Environment.NewLine}", "AlleRix", null);

        }

        /// <summary>
        /// Handles unobserved task exceptions (async/await).
        /// </summary>
        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // AggregateException; its Message and StackTrace may not show the inner task failures.
            var exception = e.Exception;

            // Log the unobserved task exception
            Console.WriteLine($"Unobserved Task Exception: {exception.Message}");
            Console.WriteLine($"Stack Trace: {exception.StackTrace}");

            // Log the exception to the server
            Utils.LogErrorToServer($"{DateTime.Now}: {exception.Message}{System.Environment.NewLine}{exception.StackTrace}{System.Environment.NewLine}", "AlleRix", null);
            // Mark the task as observed to prevent the app from crashing (for async/await tasks)
            e.SetObserved();
        }
    }
}
