// Stand-in for Android's main looper: one thread that runs the app's work in order, with its own
// synchronization context, as MAUI's dispatcher expects.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

sealed class UiThread : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;

    public UiThread()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            // An exception from queued work is printed and the loop goes on to the next item,
            // whereas an unhandled exception on Android's main thread ends the app.
            try { action(); }
            catch (Exception e) { Phone.Show($"[crash] {e}"); }
        }
    }

    public IDispatcher GetForCurrentThread() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        if (_queue.IsAddingCompleted) return false;
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public void StartTimer(TimeSpan interval, Action tick)
    {
        var timer = CreateTimer();
        timer.Interval = interval;
        timer.Tick += (_, _) => tick();
        timer.Start();
    }

    public void Stop() => _queue.CompleteAdding();

    sealed class Context(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object state) => ui.Dispatch(() => callback(state));
        public override void Send(SendOrPostCallback callback, object state) => callback(state);
    }

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        System.Threading.Timer _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            _timer ??= new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
