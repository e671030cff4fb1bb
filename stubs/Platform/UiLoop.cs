// Stand-in for MAUI's platform (Android/iOS), which this machine lacks: the main thread. One
// thread runs the app's work queue, as the platform's UI thread does; dispatcher, MainThread and
// awaits of the app come back to it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Heilpraktiker.Stubs;

public sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> queue = new();
    private Thread? thread;

    public static new UiLoop Current { get; } = new();

    public bool IsMainThread => Thread.CurrentThread == thread;

    public override void Post(SendOrPostCallback d, object? state) => queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (IsMainThread) d(state);
        else
        {
            using var done = new ManualResetEventSlim();
            queue.Add(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
    }

    /// <summary>Makes the calling thread the main thread.</summary>
    public void Enter()
    {
        thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
    }

    /// <summary>Runs the queued work until none has come for the quiet time.</summary>
    public void RunUntilIdle(int quietMilliseconds = 400)
    {
        while (queue.TryTake(out var work, quietMilliseconds))
            work();
    }

    /// <summary>Runs the queued work until the task has ended.</summary>
    public void Run(Task task)
    {
        while (!task.IsCompleted)
            if (queue.TryTake(out var work, 20)) work();
        task.GetAwaiter().GetResult();
    }

    bool IDispatcher.IsDispatchRequired => !IsMainThread;

    bool IDispatcher.Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    bool IDispatcher.DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => queue.Add(action));
        return true;
    }

    IDispatcherTimer IDispatcher.CreateTimer() => new LoopTimer(this);

    IDispatcher? IDispatcherProvider.GetForCurrentThread() => this;

    private sealed class LoopTimer(UiLoop loop) : IDispatcherTimer
    {
        private Timer? timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => loop.queue.Add(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
