// Stand-in for the device and screen of a MAUI platform (see README): the UI thread. One dedicated
// thread runs a queue; it is the dispatcher of every element, the SynchronizationContext that brings
// `await` continuations back, and runs timers' ticks. It knows when it is idle: nothing queued, no
// HTTP request in flight, and no `async void` (commands, event handlers) still running.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    public static new readonly UiThread Current = new();

    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    int _pending, _operations, _requests;

    UiThread()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        _thread.Start();
        DiagnosticListener.AllListeners.Subscribe(this);
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { Host.Report("error: " + e); }
            finally { Interlocked.Decrement(ref _pending); }
        }
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref _pending);
        Task.Delay(delay).ContinueWith(_ => { Dispatch(action); Interlocked.Decrement(ref _pending); });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

    public override SynchronizationContext CreateCopy() => this;

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    /// <summary>Runs f on the UI thread and returns its result; its exception is thrown here.</summary>
    public T Invoke<T>(Func<T> f)
    {
        if (!IsDispatchRequired)
            return f();
        T result = default;
        ExceptionDispatchInfo error = null;
        using var done = new ManualResetEventSlim();
        Dispatch(() =>
        {
            try { result = f(); }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            finally { done.Set(); }
        });
        done.Wait();
        error?.Throw();
        return result;
    }

    /// <summary>
    /// Waits until nothing is queued and no HTTP request runs for a moment: 30 ms, or half a second
    /// while some `async void` still runs and the user is not being asked something; at most ms.
    /// </summary>
    public void WaitIdle(int ms, Func<bool> waitingForUser)
    {
        var end = Environment.TickCount64 + ms;
        int quiet = 0;
        while (Environment.TickCount64 < end)
        {
            Thread.Sleep(10);
            if (_pending > 0 || _requests > 0)
                quiet = 0;
            else if (++quiet >= (_operations > 0 && !waitingForUser() ? 50 : 3))
                return;
        }
    }

    // HttpClient announces its requests to diagnostic listeners: count those in flight.
    void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this);
    }

    void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            Interlocked.Increment(ref _requests);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            Interlocked.Decrement(ref _requests);
    }

    void IObserver<DiagnosticListener>.OnCompleted() { }
    void IObserver<DiagnosticListener>.OnError(Exception error) { }
    void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
    void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

    /// <summary>A dispatcher timer: ticks on the UI thread. Running timers are kept alive.</summary>
    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        static readonly HashSet<Timer> Running = new();
        System.Threading.Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            if (_timer != null)
                return;
            var interval = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
            lock (Running) Running.Add(this);
            _timer = new System.Threading.Timer(_ => ui.Dispatch(Fire), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
            lock (Running) Running.Remove(this);
        }

        void Fire()
        {
            if (_timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The animation ticker: fires on the UI thread, 60 times a second while animations run.</summary>
    public sealed class Ticker : ITicker
    {
        readonly IDispatcherTimer _timer = Current.CreateTimer();

        public Ticker()
        {
            _timer.Interval = TimeSpan.FromMilliseconds(16);
            _timer.Tick += (s, e) => Fire?.Invoke();
        }

        public bool IsRunning => _timer.IsRunning;
        public bool SystemEnabled => true;
        public int MaxFps { get; set; } = 60;
        public Action Fire { get; set; }
        public void Start() => _timer.Start();
        public void Stop() => _timer.Stop();
    }
}
