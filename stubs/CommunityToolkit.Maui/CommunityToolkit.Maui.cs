// Stand-in for CommunityToolkit.Maui: the builder extension and its options, ToObservableCollection,
// the Views namespace, and the alerts (Toast, Snackbar), which are written to standard output, a
// snackbar with its background colour.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// The toolkit registers its services and handlers here, but this stub only runs the
        /// options callback on a new Options and returns the builder unchanged.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options>? options = null)
        {
            options?.Invoke(new Options());
            return builder;
        }
    }

    /// <summary>Whether the toolkit's converters, behaviours and animations swallow their exceptions.</summary>
    public class Options
    {
        public static bool ShouldSuppressExceptionsInConverters { get; private set; }
        public static bool ShouldSuppressExceptionsInBehaviors { get; private set; }
        public static bool ShouldSuppressExceptionsInAnimations { get; private set; }

        public void SetShouldSuppressExceptionsInConverters(bool value) => ShouldSuppressExceptionsInConverters = value;
        public void SetShouldSuppressExceptionsInBehaviors(bool value) => ShouldSuppressExceptionsInBehaviors = value;
        public void SetShouldSuppressExceptionsInAnimations(bool value) => ShouldSuppressExceptionsInAnimations = value;
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>A view shown over the page; ContactUsPage imports this namespace without using it.</summary>
    public class Popup : ContentView { }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
    }

    public interface ISnackbar
    {
        string Text { get; }
        string ActionButtonText { get; }
        Action? Action { get; }
        TimeSpan Duration { get; }
        SnackbarOptions VisualOptions { get; }
        IView? Anchor { get; }
        Task Show(CancellationToken token = default);
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; } = Colors.LightGray;
        public Color TextColor { get; set; } = Colors.Black;
        public Color ActionButtonTextColor { get; set; } = Colors.Black;
        public CornerRadius CornerRadius { get; set; } = new(4);
        public Microsoft.Maui.Font Font { get; set; } = Microsoft.Maui.Font.SystemFontOfSize(14);
        public Microsoft.Maui.Font ActionButtonFont { get; set; } = Microsoft.Maui.Font.SystemFontOfSize(14);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; init; } = "";
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; }

        public static IToast Make(string text, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = text, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }

    public class Snackbar : ISnackbar
    {
        public string Text { get; init; } = "";
        public string ActionButtonText { get; init; } = "OK";
        public Action? Action { get; init; }
        public TimeSpan Duration { get; init; }
        public SnackbarOptions VisualOptions { get; init; } = new();
        public IView? Anchor { get; init; }

        public static ISnackbar Make(string message, Action? action = null, string actionButtonText = "OK", TimeSpan? duration = null,
            SnackbarOptions? visualOptions = null, IView? anchor = null) =>
            new Snackbar
            {
                Text = message, Action = action, ActionButtonText = actionButtonText, Duration = duration ?? TimeSpan.FromSeconds(3),
                VisualOptions = visualOptions ?? new SnackbarOptions(), Anchor = anchor
            };

        /// <summary>
        /// The toolkit's snackbar runs Action when its button is tapped and closes after Duration,
        /// but this one never runs Action and uses neither Duration nor Anchor.
        /// </summary>
        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Console.WriteLine($"[snackbar] {Text} ({VisualOptions.BackgroundColor.ToHex()})");
            return Task.CompletedTask;
        }
    }
}
