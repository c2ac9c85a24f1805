// Stand-in for Xamarin.Forms' Device (the platform is UWP on a desktop; one UI thread that BeginInvokeOnMainThread
// and StartTimer post to, run by the text host) and DependencyService (Register, RegisterSingleton, Get, Resolve).
// Written from the project's callers.
using System.Collections.Concurrent;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Phone, Tablet, Desktop }

    public static class Device
    {
        public const string Android = "Android", UWP = "UWP", macOS = "macOS";

        public static string RuntimePlatform => UWP;
        public static TargetIdiom Idiom => TargetIdiom.Desktop;

        internal static UiDispatcher Dispatcher;
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public static bool IsInvokeRequired => Dispatcher != null && Thread.CurrentThread != Dispatcher.Thread;

        /// <summary>Queues the action on the UI thread of the running host; without a host it runs at once.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var d = Dispatcher;
            if (d == null) action(); else d.Post(action);
        }

        /// <summary>Calls back on the UI thread every interval for as long as the callback returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                bool again;
                try { again = callback(); }
                catch { lock (Timers) Timers.Remove(timer); timer.Dispose(); throw; }
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (Timers) Timers.Remove(timer); timer.Dispose(); }
            }));
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>The single UI thread: a queue of work items and the SynchronizationContext that awaits return to.</summary>
    internal sealed class UiDispatcher : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        public Thread Thread { get; } = Thread.CurrentThread;
        public DateTime LastWork = DateTime.UtcNow;
        public volatile bool Busy;
        public bool IsIdle => !Busy && _queue.Count == 0 && (DateTime.UtcNow - LastWork).TotalMilliseconds > 400;

        public void Post(Action action) { LastWork = DateTime.UtcNow; _queue.Add(action); }
        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }

        public bool TryTake(out Action action, int milliseconds) => _queue.TryTake(out action, milliseconds);
    }

    public static class DependencyService
    {
        static readonly object Gate = new object();
        static readonly List<Type> Implementations = new List<Type>();
        static readonly Dictionary<Type, Type> Mapped = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class { lock (Gate) Implementations.Add(typeof(T)); }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (Gate) Mapped[typeof(T)] = typeof(TImpl); }

        public static void RegisterSingleton<T>(T instance) where T : class { lock (Gate) Instances[typeof(T)] = instance; }

        public static T Get<T>() where T : class
        {
            lock (Gate)
            {
                if (Instances.TryGetValue(typeof(T), out var single)) return (T)single;
                if (!Mapped.TryGetValue(typeof(T), out var impl))
                    impl = Implementations.LastOrDefault(typeof(T).IsAssignableFrom);
                if (impl == null) return null;
                if (!Instances.TryGetValue(impl, out var instance))
                    Instances[impl] = instance = Activator.CreateInstance(impl, true);
                return (T)instance;
            }
        }

        public static T Resolve<T>() where T : class => Get<T>();
    }
}
