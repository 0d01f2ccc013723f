// Stand-in for the Android host: Android.OS (the single UI queue behind Looper/Handler, Bundle,
// Build), Android.Util and Android.Net.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    // The main looper: one UI thread running a queue of timed work items. A SynchronizationContext
    // posting to it is installed on that thread, so awaits in UI code resume on the UI thread.
    public sealed class Looper : Java.Lang.Object
    {
        sealed class Item { public long Due, Seq; public Action Action; public object Owner; }

        public static Looper MainLooper { get; private set; }

        readonly object gate = new object();
        readonly List<Item> items = new List<Item>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        long seq, lastWork;
        volatile bool busy, quit;

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        }

        internal static Looper StartMain()
        {
            var l = new Looper();
            MainLooper = l;
            l.thread.Start();
            return l;
        }

        internal bool IsCurrent => Thread.CurrentThread == thread;
        long Now => clock.ElapsedMilliseconds;

        internal void Post(Action action, long delayMs = 0, object owner = null)
        {
            lock (gate)
            {
                var it = new Item { Due = Now + Math.Max(0, delayMs), Seq = ++seq, Action = action, Owner = owner };
                int i = items.Count;
                while (i > 0 && items[i - 1].Due > it.Due) i--;
                items.Insert(i, it);
                Monitor.PulseAll(gate);
            }
        }

        internal void Remove(object owner, Action action)
        {
            lock (gate) items.RemoveAll(i => i.Owner == owner && (action == null || i.Action == action));
        }

        // Runs f on the UI thread and waits for it; exceptions from f come back to the caller.
        internal T Invoke<T>(Func<T> f)
        {
            if (IsCurrent) return f();
            T result = default; Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        // Idle: nothing running, nothing due within quietMs, and no work done for quietMs.
        internal bool IsIdle(int quietMs)
        {
            lock (gate)
            {
                long now = Now;
                if (busy || now - lastWork < quietMs) return false;
                return items.Count == 0 || items[0].Due > now + quietMs;
            }
        }

        internal void Quit() { lock (gate) { quit = true; items.Clear(); Monitor.PulseAll(gate); } }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            while (true)
            {
                Item next;
                lock (gate)
                {
                    while (true)
                    {
                        if (quit) return;
                        if (items.Count > 0 && items[0].Due <= Now) break;
                        Monitor.Wait(gate, items.Count > 0 ? (int)Math.Max(1, items[0].Due - Now) : 1000);
                    }
                    next = items[0];
                    items.RemoveAt(0);
                    busy = true;
                }
                Run(next.Action);
                lock (gate) { busy = false; lastWork = Now; }
            }
        }

        // Exceptions escaping UI work go to AndroidEnvironment.UnhandledExceptionRaiser like on
        // Xamarin; the host records them either way and keeps running.
        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                bool handled = false;
                try { handled = Android.Runtime.AndroidEnvironment.Raise(e); } catch { }
                Android.App.AndroidHost.Crash(e, handled);
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly Looper looper;
            public UiContext(Looper l) { looper = l; }
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => { d(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        /// <summary>
        /// The looper argument is ignored, so every Handler posts to the main looper, where Android
        /// would use the given looper or the current thread's one.
        /// </summary>
        public Handler(Looper looper) { }
        /// <summary>
        /// Post and PostDelayed always return true here, while Android returns false once the
        /// looper is quitting.
        /// </summary>
        public bool Post(Action action) { Looper.MainLooper.Post(action, 0, this); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Looper.MainLooper.Post(action, delayMillis, this); return true; }
        public void RemoveCallbacks(Action action) => Looper.MainLooper.Remove(this, action);
    }

    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        T Get<T>(string key, T fallback) => map.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public void PutInt(string key, int value) => map[key] = value;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public void PutString(string key, string value) => map[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public void PutIntArray(string key, int[] value) => map[key] = value;
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23 }

    public static class Build
    {
        /// <summary>
        /// Fixed at M here, rather than the running device's API level.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.M; }
    }

    public interface IBinder { }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public static class Log
    {
        // Log lines go to Trace (off stdout), like the app's own Trace output.
        public static int Debug(string tag, string msg) { Trace.WriteLine("D/" + tag + ": " + msg); return 0; }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values here, where Android fills them from the display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string s) { text = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme { get { int i = text.IndexOf(':'); return i > 0 ? text.Substring(0, i) : null; } }
        public override string ToString() => text;
    }
}
