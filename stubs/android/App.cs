// Stand-in for the Android host: Android.App (activities with their lifecycle, fragments with the
// fragment manager's back stack, alert dialogs) and AndroidHost, the host's own state that the
// runner reads: the activity stack, the open dialog, intents no activity handles, crashes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public enum FragmentTransit { None = 0, FragmentOpen = 4097, FragmentClose = 8194, FragmentFade = 4099 }

    [Flags]
    public enum PopBackStackFlags { None = 0, Inclusive = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public static class AndroidHost
    {
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<string> Started = new List<string>();
        internal static readonly List<Exception> Crashes = new List<Exception>();
        internal static AlertDialog Dialog;
        internal static Action<string> Print = s => Console.WriteLine(s);

        internal static Activity Current => Activities.LastOrDefault(a => !a.IsFinishing);

        internal static void Crash(Exception e, bool handled)
        {
            Crashes.Add(e);
            Print((handled ? "handled exception: " : "crash: ") + e);
        }

        // Creates the activity and runs it to the resumed state, pausing the one below.
        internal static Activity Launch(Type type)
        {
            var below = Current;
            var a = (Activity)System.Activator.CreateInstance(type);
            Print("activity: " + type.Name);
            below?.Pause();
            Activities.Add(a);
            a.Start();
            return a;
        }

        internal static void Finished(Activity a)
        {
            bool top = a == Current || Activities.LastOrDefault() == a;
            if (a.Resumed) a.Pause();
            Activities.Remove(a);
            if (top && Current != null && !Current.Resumed) Current.Resume();
        }

        internal static void Reset()
        {
            Activities.Clear(); Started.Clear(); Crashes.Clear(); Dialog = null;
            Application.Receivers.Clear();
        }
    }

    public class Application : Context
    {
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Owner)> Receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        public static Context Context { get; } = new Application();
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem { get; set; }
            public long AvailMem { get; set; }
        }

        /// <summary>
        /// Fills both figures from the .NET garbage collector's memory info, not from the device's
        /// memory as Android does. AvailMem is the total less the current memory load.
        /// </summary>
        public void GetMemoryInfo(MemoryInfo info)
        {
            var gc = GC.GetGCMemoryInfo();
            info.TotalMem = gc.TotalAvailableMemoryBytes;
            info.AvailMem = gc.TotalAvailableMemoryBytes - gc.MemoryLoadBytes;
        }
    }

    public class Activity : Context
    {
        FrameLayout content;
        FragmentManager fragments;
        readonly Window window = new Window();

        internal bool Resumed { get; private set; }
        public bool IsFinishing { get; private set; }
        internal View Content => content;

        public Window Window => window;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public FragmentManager FragmentManager => fragments ??= new FragmentManager(this);
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public Intent Intent { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void Start() { OnCreate(null); OnStart(); if (!IsFinishing) Resume(); }
        internal void Resume() { Resumed = true; OnResume(); fragments?.ResumeAll(true); }
        /// <summary>
        /// Pausing never calls OnStop here, while Android also stops an activity that is no longer
        /// visible.
        /// </summary>
        internal void Pause() { Resumed = false; OnPause(); fragments?.ResumeAll(false); }

        public virtual bool DispatchTouchEvent(MotionEvent ev) => content != null && content.DispatchTouchEvent(ev);

        public virtual void OnBackPressed()
        {
            if (FragmentManager.BackStackEntryCount > 0) FragmentManager.PopBackStackImmediate(null, PopBackStackFlags.None);
            else Finish();
        }

        /// <summary>
        /// Only pauses the activity; Android also stops it once the task is in the background.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            AndroidHost.Print("(the app moved to the background)");
            Pause();
            return true;
        }

        public void SetContentView(int layoutResID)
        {
            content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            LayoutInflater.From(this).Inflate(layoutResID, content, true);
        }

        public View FindViewById(int id) => content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => content?.FindViewById(id) as T;

        /// <summary>
        /// Runs at once and goes straight to OnDestroy without OnStop. On Android, finish only asks
        /// for the activity to close, and its lifecycle callbacks come later.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Finished(this);
            OnDestroy();
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrent) action();
            else Looper.MainLooper.Post(action);
        }

        public void StartActivity(Type type) => Looper.MainLooper.Post(() => AndroidHost.Launch(type));

        /// <summary>
        /// Only records and prints the intent; no activity is started. Android starts the matching
        /// activity, or throws when none handles the intent.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            AndroidHost.Started.Add(intent.ToString());
            AndroidHost.Print("started: " + intent);
        }

        // The only result the app asks for is turning Bluetooth on; the adapter answers it.
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Looper.MainLooper.Post(() =>
            {
                bool ok = intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestEnable && Android.Bluetooth.BluetoothAdapter.DefaultAdapter.RequestEnable();
                OnActivityResult(requestCode, ok ? Result.Ok : Result.Canceled, null);
            });
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public bool IsAdded => Activity != null;
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.App;
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        sealed class Record { public string Name; public int Container; public Fragment Old, New; }

        readonly Activity activity;
        readonly List<Record> stack = new List<Record>();
        readonly List<Action> pending = new List<Action>();
        readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();
        readonly HashSet<Fragment> created = new HashSet<Fragment>();

        internal FragmentManager(Activity a) { activity = a; }

        public int BackStackEntryCount => stack.Count;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => shown.TryGetValue(id, out var f) ? f : null;

        internal void Enqueue(Action op)
        {
            pending.Add(op);
            Looper.MainLooper.Post(() => ExecutePendingTransactions());
        }

        public bool ExecutePendingTransactions()
        {
            bool any = pending.Count > 0;
            while (pending.Count > 0)
            {
                var op = pending[0];
                pending.RemoveAt(0);
                op();
            }
            return any;
        }

        public void PopBackStack() => Enqueue(() => Pop(null, 0));
        public void PopBackStack(string name, PopBackStackFlags flags) => Enqueue(() => Pop(name, flags));

        public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
        {
            ExecutePendingTransactions();
            return Pop(name, flags);
        }

        public bool PopBackStackImmediate(string name, int flags) => PopBackStackImmediate(name, (PopBackStackFlags)flags);

        // Pops the top entry, or with a name every entry above the newest one so named (and that
        // one too with Inclusive). A name not on the stack pops nothing.
        bool Pop(string name, PopBackStackFlags flags)
        {
            int keep;
            if (name == null) keep = stack.Count - 1;
            else
            {
                int i = stack.FindLastIndex(r => r.Name == name);
                if (i < 0) return false;
                keep = (flags & PopBackStackFlags.Inclusive) != 0 ? i : i + 1;
            }
            if (keep < 0 || keep >= stack.Count) return false;
            while (stack.Count > keep)
            {
                var r = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                Show(r.Container, r.Old);
            }
            return true;
        }

        internal void Replace(int container, Fragment fragment, string backStackName, bool addToBackStack)
        {
            var old = FindFragmentById(container);
            if (addToBackStack) stack.Add(new Record { Name = backStackName, Container = container, Old = old, New = fragment });
            Show(container, fragment);
        }

        void Show(int container, Fragment fragment)
        {
            var group = activity.FindViewById(container) as ViewGroup;
            if (shown.TryGetValue(container, out var old) && old != null)
            {
                if (activity.Resumed) old.OnPause();
                old.OnDestroyView();
                old.View = null;
            }
            group?.RemoveAllViews();
            shown[container] = fragment;
            if (fragment == null) return;
            fragment.Activity = activity;
            if (created.Add(fragment)) fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(activity.LayoutInflater, group, null);
            if (fragment.View != null && fragment.View.Parent == null) group?.AddView(fragment.View);
            fragment.OnStart();
            if (activity.Resumed) fragment.OnResume();
        }

        internal void ResumeAll(bool resume)
        {
            foreach (var f in shown.Values.Where(f => f != null))
                if (resume) f.OnResume(); else f.OnPause();
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(int Container, Fragment Fragment)> replaces = new List<(int, Fragment)>();
        string name;
        bool back;

        internal FragmentTransaction(FragmentManager m) { manager = m; }

        /// <summary>
        /// The transition is ignored and nothing is animated, unlike Android.
        /// </summary>
        public FragmentTransaction SetTransition(FragmentTransit transit) => this;
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { replaces.Add((containerViewId, fragment)); return this; }
        /// <summary>
        /// Add replaces whatever the container shows. On Android, an added fragment sits alongside
        /// the ones already in the container.
        /// </summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment);
        public FragmentTransaction AddToBackStack(string name) { this.name = name; back = true; return this; }

        /// <summary>
        /// Always returns 0. Android returns the back stack entry's id, or a negative number when
        /// the transaction is not added to the back stack.
        /// </summary>
        public int Commit()
        {
            manager.Enqueue(() => { foreach (var (c, f) in replaces) manager.Replace(c, f, name, back); });
            return 0;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        internal string Title, Message;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>, int)>();
        internal View CustomView;
        public bool IsShowing => AndroidHost.Dialog == this;

        public void Dismiss() { if (AndroidHost.Dialog == this) AndroidHost.Dialog = null; }
        public void Cancel() => Dismiss();

        // The host presses a button: the dialog closes and the button's handler runs.
        internal void Press(int index)
        {
            var b = Buttons[index];
            Dismiss();
            b.Handler?.Invoke(this, new DialogClickEventArgs(b.Which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.CustomView = view; return this; }
            /// <summary>
            /// The flag is ignored. Android uses it to decide whether the back key or a touch
            /// outside closes the dialog.
            /// </summary>
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler, -1)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler, -2)); return this; }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { AndroidHost.Dialog = dialog; return dialog; }
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
        }
    }
}
