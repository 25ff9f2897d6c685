// Stand-in for Mono.Android (Android.OS.Looper, Handler): one message queue per looper thread; the main looper runs
// on the thread that calls Loop() (the launcher's), with a SynchronizationContext that posts back to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>Runs posted actions one at a time, in due-time order, on its thread.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper s_main = new Looper();
        [ThreadStatic] static Looper t_current;

        readonly object _lock = new object();
        readonly List<(long Due, long Seq, Action Action)> _queue = new List<(long, long, Action)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        long _seq;
        bool _quit;
        bool _running;
        int _operations;

        /// <summary>The application's main (UI) looper.</summary>
        public static Looper MainLooper => s_main;

        /// <summary>The looper bound to the calling thread, or null.</summary>
        public static Looper MyLooper() => t_current;

        /// <summary>The thread the looper runs on (null until prepared).</summary>
        public Thread Thread { get; private set; }

        /// <summary>True on the looper's own thread.</summary>
        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>Stand-in: raised with an exception that escaped a posted action (on a device the app would stop).</summary>
        public static event Action<System.Exception> UncaughtException;

        /// <summary>Stand-in: true while an action runs or one is due now.</summary>
        public bool IsBusy
        {
            get
            {
                lock (_lock)
                {
                    return _running || (_queue.Count > 0 && _queue[0].Due <= _clock.ElapsedMilliseconds);
                }
            }
        }

        /// <summary>Stand-in: async void methods started on this looper and not yet finished.</summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        /// <summary>Binds the calling thread to the main looper.</summary>
        public static void PrepareMainLooper()
        {
            s_main.Thread = System.Threading.Thread.CurrentThread;
            t_current = s_main;
        }

        /// <summary>Runs the calling thread's looper until Quit.</summary>
        public static void Loop()
        {
            Looper looper = t_current ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
            looper.Run();
        }

        /// <summary>Ends Loop after the action that is running.</summary>
        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        internal bool Enqueue(Action action, long delayMs)
        {
            lock (_lock)
            {
                if (_quit)
                {
                    return false;
                }
                var entry = (_clock.ElapsedMilliseconds + Math.Max(0, delayMs), _seq++, action);
                int i = _queue.Count;
                while (i > 0 && _queue[i - 1].Due > entry.Item1)
                {
                    i--;
                }
                _queue.Insert(i, entry);
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        internal void OperationStarted() => Interlocked.Increment(ref _operations);

        internal void OperationCompleted() => Interlocked.Decrement(ref _operations);

        void Run()
        {
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_quit)
                        {
                            return;
                        }
                        long now = _clock.ElapsedMilliseconds;
                        if (_queue.Count > 0 && _queue[0].Due <= now)
                        {
                            next = _queue[0].Action;
                            _queue.RemoveAt(0);
                            _running = true;
                            break;
                        }
                        int wait = _queue.Count > 0 ? (int)Math.Min(int.MaxValue, _queue[0].Due - now) : Timeout.Infinite;
                        Monitor.Wait(_lock, wait);
                    }
                }
                try
                {
                    next();
                }
                catch (System.Exception ex)
                {
                    if (UncaughtException != null)
                    {
                        UncaughtException(ex);
                    }
                    else
                    {
                        System.Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
                    }
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                    }
                }
            }
        }
    }

    /// <summary>Posts actions to a looper.</summary>
    public class Handler : Java.Lang.Object
    {
        /// <summary>Creates a handler for a looper.</summary>
        public Handler(Looper looper)
        {
            Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        /// <summary>The looper the handler posts to.</summary>
        public Looper Looper { get; }

        /// <summary>Runs the action on the looper's thread, after what is already queued.</summary>
        public bool Post(Action action) => Looper.Enqueue(action, 0);

        /// <summary>Runs the action on the looper's thread after a delay.</summary>
        public bool PostDelayed(Action action, long delayMillis) => Looper.Enqueue(action, delayMillis);
    }

    /// <summary>The SynchronizationContext of a looper thread: await continuations come back to the looper.</summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
        }

        public override void OperationStarted() => _looper.OperationStarted();

        public override void OperationCompleted() => _looper.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }
}
