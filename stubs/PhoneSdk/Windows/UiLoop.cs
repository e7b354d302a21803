// Stand-in for the phone's UI thread and its dispatcher: one queue of work that the host (stubs/Phone)
// runs on its main thread, with DispatcherTimer ticking on it and MvvmLight's DispatcherHelper posting to it.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class UiLoop : SynchronizationContext
    {
        public static readonly UiLoop Current = new UiLoop();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private Thread thread;
        private int pending;
        private int operations;

        /// <summary>Set while the UI thread waits for the user, e.g. in MessageBox.Show.</summary>
        public static volatile bool WaitingForUser;

        public bool CheckAccess() => Thread.CurrentThread == thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), false);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (CheckAccess()) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
                done.Wait();
                if (error != null) throw error;
            }
        }

        /// <summary>Timer ticks do not keep the loop busy: the phone is idle between them.</summary>
        internal void Enqueue(Action work, bool timer)
        {
            if (!timer) Interlocked.Increment(ref pending);
            queue.Add(() => { try { work(); } finally { if (!timer) Interlocked.Decrement(ref pending); } });
        }

        /// <summary>True when no work is queued and no async operation of the app is still running,
        /// or when the app waits for the user.</summary>
        public bool IsIdle => WaitingForUser || (Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) <= 0);

        public bool WaitForIdle(TimeSpan max)
        {
            var end = DateTime.UtcNow + max;
            while (DateTime.UtcNow < end)
            {
                // Idle must hold for a moment: a finished call may still hand work on.
                if (IsIdle) { Thread.Sleep(30); if (IsIdle) return true; }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Runs the queue on the calling thread until stopped; errors are reported and the loop goes on.</summary>
        public void Run(Action<Exception> onError, CancellationToken stop)
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            try
            {
                foreach (var work in queue.GetConsumingEnumerable(stop))
                {
                    try { work(); }
                    catch (Exception e) { onError(e); }
                }
            }
            catch (OperationCanceledException) { }
        }
    }

    // Stand-in for the phone's DispatcherTimer: Tick runs on the UI loop every Interval while started.
    public class DispatcherTimer
    {
        private Timer timer;
        private int queued;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref queued, 1) == 0)
                    UiLoop.Current.Enqueue(() => { queued = 0; if (timer != null) Tick?.Invoke(this, EventArgs.Empty); }, true);
            }, null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

namespace GalaSoft.MvvmLight.Threading
{
    using System.Windows.Threading;

    // Stand-in for MvvmLight's DispatcherHelper (its platform assembly needs WPF): runs work on the UI loop.
    public static class DispatcherHelper
    {
        public static void Initialize() { }

        public static void CheckBeginInvokeOnUI(System.Action action)
        {
            if (action == null) return;
            if (UiLoop.Current.CheckAccess()) action();
            else UiLoop.Current.Post(_ => action(), null);
        }
    }
}
