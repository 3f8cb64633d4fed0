// Stand-in for the Android host that runs the app: it starts the application and the launcher
// activity as Android would, plays the UI thread, gives the window and its pages headless
// handlers, writes the screen to standard output and offers a finger to act on it.
using System.Collections.Concurrent;
using System.Reflection;
using AlleRix;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;

namespace PhoneHost;

public sealed class Phone : IDisposable
{
    static Phone _current;
    static TextWriter _out;
    readonly UiThread _ui = new();
    readonly List<string> _screen = new();
    readonly ConcurrentQueue<string> _answers = new();
    readonly SemaphoreSlim _answered = new(0);
    IMauiContext _context;
    Window _window;
    Page _shown;

    /// <summary>Every line shown on the screen so far.</summary>
    public IReadOnlyList<string> Screen { get { lock (_screen) return _screen.ToList(); } }

    /// <summary>
    /// Starts the app as Android does: the application, then the launcher activity. The phone's
    /// storage lives in dataFolder, so a second start on the same folder finds what the first kept.
    /// </summary>
    public static Phone Start(string dataFolder)
    {
        _out ??= Console.Out;
        var phone = _current = new Phone();
        Console.SetOut(new ScreenWriter());
        Directory.CreateDirectory(dataFolder);
        SetService(typeof(SecureStorage), "SetDefault", new PhoneSecureStorage(new FileStore(Path.Combine(dataFolder, "secure.json"))));
        SetService(typeof(Preferences), "SetDefault", new PhonePreferences(new FileStore(Path.Combine(dataFolder, "preferences.json"))));
        SetService(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        SetService(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
        SetService(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
        SetService(typeof(Browser), "SetDefault", new PhoneBrowser());
        SetService(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", new PhoneLauncher());
        SetService(typeof(Microsoft.Maui.ApplicationModel.Communication.PhoneDialer), "SetDefault", new PhoneDialer());
        DispatcherProvider.SetCurrent(phone._ui);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, [new Func<bool>(() => !phone._ui.IsDispatchRequired), new Action<Action>(a => phone._ui.Dispatch(a))]);

        phone.Run(() =>
        {
            NewProcess(typeof(MainApplication).Assembly);
            new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer).OnCreate();
            var activity = new MainActivity();
            activity.PerformCreate(new Android.OS.Bundle());
            phone._context = new MauiContext(new DialogServices(MauiApplication.Current.Services, phone));
            phone._window = (Window)activity.Window;
            phone._window.Handler = Headless(new ElementHandler(), phone._context);
            ((IWindow)phone._window).Created();
            ((IWindow)phone._window).Activated();
            phone.Refresh();
            return 0;
        });
        phone._ui.StartTimer(TimeSpan.FromMilliseconds(50), phone.Refresh);
        return phone;
    }

    static Dictionary<FieldInfo, object> _initialState;

    /// <summary>
    /// A start is a new process for the app: its static state is as it was first, with objects
    /// its initializers made made anew. Read-only statics never change and are left alone.
    /// </summary>
    static void NewProcess(Assembly app)
    {
        _initialState ??= app.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));
        foreach (var (field, value) in _initialState)
            field.SetValue(null, value?.GetType().GetConstructor(System.Type.EmptyTypes) is ConstructorInfo make && value is not string ? make.Invoke(null) : value);
    }

    static void SetService(Type type, string setter, object service) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [service]);

    static T Headless<T>(T handler, IMauiContext context) where T : IElementHandler
    {
        handler.SetMauiContext(context);
        return handler;
    }

    /// <summary>Writes a line to the screen (standard output) and keeps it.</summary>
    public static void Show(string line)
    {
        if (_current != null) lock (_current._screen) _current._screen.Add(line);
        (_out ?? Console.Out).WriteLine(line);
    }

    /// <summary>
    /// Does what Android's views would do for the current page: creates the shell's shown
    /// content, gives new pages a handler, and shows the page when it changes.
    /// </summary>
    void Refresh()
    {
        var root = _window.Page;
        if (root == null) return;
        if (root.Handler == null) root.Handler = Headless(new ViewHandler(), _context);
        if (root is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
        var page = (root as Shell)?.CurrentPage ?? root;
        if (page == null) return;
        if (page.Handler == null) page.Handler = Headless(new ViewHandler(), _context);
        if (page != _shown)
        {
            _shown = page;
            Show($"[page] {page.GetType().Name}");
        }
    }

    /// <summary>Runs the function on the UI thread and returns what it gives.</summary>
    public T Run<T>(Func<T> function)
    {
        if (!_ui.IsDispatchRequired) return function();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _ui.Dispatch(() =>
        {
            try { done.SetResult(function()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
    }

    public void Run(Action action) => Run(() => { action(); return 0; });

    /// <summary>The page on the screen.</summary>
    public Page Page => Run(() => { Refresh(); return _shown; });

    /// <summary>Finds a view of the page by its name, or else the first view that shows the text.</summary>
    public T Find<T>(string nameOrText) where T : class => Run(() => Locate(nameOrText) as T);

    object Locate(string nameOrText)
    {
        Refresh();
        var page = _shown;
        return page.FindByName(nameOrText)
            ?? page.GetType().GetField(nameOrText, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(page)
            ?? Views(page).FirstOrDefault(v => v is IText t && t.Text == nameOrText && ((VisualElement)v).IsVisible)
            ?? throw new InvalidOperationException($"Nothing named or showing '{nameOrText}' on {page.GetType().Name}");
    }

    static IEnumerable<Element> Views(Element element) =>
        ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(c => Views(c).Prepend(c));

    /// <summary>Taps a view as a finger would: a button clicks, a view with a tap gesture is tapped.</summary>
    public void Tap(string nameOrText) => Run(() =>
    {
        switch (Locate(nameOrText))
        {
            case IButtonController button: button.SendClicked(); break;
            case CheckBox box: box.IsChecked = !box.IsChecked; break;
            case RadioButton radio: radio.IsChecked = true; break;
            case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
            case View view when view.GetType().GetMethod("SendClicked") is MethodInfo click: click.Invoke(view, null); break;
            case View view:
                var spans = (view as Label)?.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers) ?? [];
                var tap = view.GestureRecognizers.Concat(spans).OfType<TapGestureRecognizer>().FirstOrDefault()
                    ?? Parents(view).SelectMany(p => p.GestureRecognizers).OfType<TapGestureRecognizer>().FirstOrDefault()
                    ?? throw new InvalidOperationException($"'{nameOrText}' can't be tapped");
                var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                send.Invoke(tap, send.GetParameters().Select((_, i) => i == 0 ? view : null).ToArray());
                break;
        }
    });

    static IEnumerable<View> Parents(Element element)
    {
        for (var parent = element.Parent; parent is View view; parent = parent.Parent) yield return view;
    }

    /// <summary>Types text into an entry or editor.</summary>
    public void Type(string name, string text) => Run(() => ((InputView)Locate(name)).Text = text);

    /// <summary>Reads the text a view shows.</summary>
    public string Text(string name) => Run(() => (Locate(name) as IText)?.Text);

    /// <summary>
    /// Answers the dialog shown now or next: "accept", "cancel", or the button of an action sheet.
    /// </summary>
    public void Answer(string answer)
    {
        _answers.Enqueue(answer);
        _answered.Release();
    }

    async Task<string> NextAnswer()
    {
        await _answered.WaitAsync(TimeSpan.FromSeconds(30));
        return _answers.TryDequeue(out var answer) ? answer : "cancel";
    }

    /// <summary>Waits until a line containing the text has been shown, and gives that line.</summary>
    public string WaitFor(string text, int seconds = 20)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < until)
        {
            var line = Screen.FirstOrDefault(l => l.Contains(text));
            if (line != null) return line;
            Thread.Sleep(50);
        }
        throw new TimeoutException($"'{text}' was not shown. Screen:\n{string.Join("\n", Screen)}");
    }

    /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
    public void WaitUntil(Func<bool> condition, int seconds = 20)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!Run(condition))
        {
            if (DateTime.UtcNow > until) throw new TimeoutException($"Condition not met. Screen:\n{string.Join("\n", Screen)}");
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        _ui.Stop();
        Console.SetOut(_out);
        _current = null;
    }

    /// <summary>Dialogs are answered through the services MAUI asks for them.</summary>
    sealed class DialogServices(IServiceProvider services, Phone phone) : IServiceProvider, IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => services.GetService(serviceType);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceKey}");

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(async (_, alert) =>
            {
                Show($"[dialog] {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
                return await phone.NextAnswer() == "accept";
            }),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(async (_, sheet) =>
            {
                Show($"[sheet] {sheet.Title}: {string.Join(" | ", sheet.Buttons)} [{sheet.Cancel}]");
                var answer = await phone.NextAnswer();
                return answer == "cancel" ? sheet.Cancel : sheet.Buttons.FirstOrDefault(b => b.Contains(answer));
            }),
            _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
        };
    }

    /// <summary>The sizes the phone gives named font sizes (FontSize="Small" in XAML).</summary>
    sealed class FontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Large => 22, NamedSize.Title => 24, _ => 14
        };
    }

    sealed class ElementHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement>())
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class ViewHandler() : ViewHandler<IView, object>(new PropertyMapper<IView>())
    {
        protected override object CreatePlatformView() => new();
    }

    /// <summary>Standard output as the phone's screen: each line written is kept.</summary>
    sealed class ScreenWriter : StringWriter
    {
        public override void WriteLine(string value) => Show(value);
        public override void Write(string value) => _out.Write(value);
    }
}
