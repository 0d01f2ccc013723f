// Stand-in for the Android host: Android.Content (Context, intents and broadcasts, file-backed
// shared preferences under BELLAVEL_HOME), Android.Content.PM and Android.Preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string InputMethodService = "input_method";

        // The app's private storage: $BELLAVEL_HOME, or ~/.bellavel.
        internal static string Home
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("BELLAVEL_HOME");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bellavel-run");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.App;
        public Context ApplicationContext => Application.Context;

        public Java.IO.File CacheDir
        {
            get
            {
                string dir = Path.Combine(Home, "cache");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => Resources.ObtainAttributes(set, attrs);

        /// <summary>
        /// Only these two names give a service; any other name gives null here, including services
        /// Android would return.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            ActivityService => new ActivityManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null
        };

        /// <summary>
        /// Always null here, whereas Android returns the current sticky broadcast matching the
        /// filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Application.Receivers) Application.Receivers.Add((receiver, filter, this));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Application.Receivers)
            {
                if (Application.Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        // Delivered on the UI thread to each receiver whose filter names the intent's action.
        public void SendBroadcast(Intent intent)
        {
            Android.OS.Looper.MainLooper.Post(() =>
            {
                List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Owner)> targets;
                lock (Application.Receivers) targets = Application.Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList();
                foreach (var t in targets) t.Receiver.OnReceive(t.Owner, intent);
            });
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, Java.Lang.Object> extras = new Dictionary<string, Java.Lang.Object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; }

        public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;

        public override string ToString() => Action + (Data != null ? " " + Data : "");
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();
        public IntentFilter(string action) { Actions.Add(action); }
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    // One JSON file of typed values: {"key": {"t": "string|int|bool", "v": ...}}.
    internal sealed class FileSharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly object gate = new object();
        readonly string file;
        internal FileSharedPreferences(string file) { this.file = file; }

        /// <summary>
        /// The file is read again on every get, with no in-memory cache as Android keeps, so a
        /// change made to the file by hand shows at the next read.
        /// </summary>
        Dictionary<string, string[]> Read()
        {
            lock (gate)
                return File.Exists(file)
                    ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
                    : new Dictionary<string, string[]>();
        }

        /// <summary>
        /// A value stored under another type gives defValue here, unlike Android, which throws
        /// ClassCastException when the stored preference has a different type.
        /// </summary>
        T Get<T>(string key, string type, T defValue, Func<string, T> parse)
            => Read().TryGetValue(key, out var v) && v[0] == type ? parse(v[1]) : defValue;

        public string GetString(string key, string defValue) => Get(key, "string", defValue, s => s);
        public int GetInt(string key, int defValue) => Get(key, "int", defValue, int.Parse);
        public bool GetBoolean(string key, bool defValue) => Get(key, "bool", defValue, bool.Parse);
        public bool Contains(string key) => Read().ContainsKey(key);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly FileSharedPreferences prefs;
            readonly Dictionary<string, string[]> changes = new Dictionary<string, string[]>();
            internal Editor(FileSharedPreferences p) { prefs = p; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value == null ? null : new[] { "string", value }; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = new[] { "int", value.ToString() }; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = new[] { "bool", value.ToString() }; return this; }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }

            public bool Commit()
            {
                lock (gate)
                {
                    var all = prefs.Read();
                    foreach (var c in changes)
                        if (c.Value == null) all.Remove(c.Key); else all[c.Key] = c.Value;
                    File.WriteAllText(prefs.file, System.Text.Json.JsonSerializer.Serialize(all));
                }
                return true;
            }

            /// <summary>
            /// Writes to the file at once, on the calling thread, unlike Android, whose Apply
            /// updates memory and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, ScreenSize = 1024 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, SensorPortrait = 7 }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => new FileSharedPreferences(System.IO.Path.Combine(Context.Home, "preferences.json"));
    }
}
