// The start program's host: does the Android host's part and no more. It starts the manifest's
// launcher activity on the UI thread, lets the UI queue run, prints the visible screen as text and
// drives it by id name or text. Tests use the same class.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;

namespace Bellavel.Runner
{
    public sealed class Host
    {
        static readonly object started = new object();

        public Host(Action<string> print = null)
        {
            AndroidHost.Print = print ?? (s => Console.WriteLine(s));
        }

        // The launcher activity named in the manifest beside the app.
        public static Type LauncherActivity()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "AndroidManifest.xml"));
            var launcher = manifest.Descendants("activity").First(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == "android.intent.category.LAUNCHER"));
            string name = (string)launcher.Attribute(android + "name");
            return typeof(bellavel.MainActivity).Assembly.GetType(name, true);
        }

        public void Start()
        {
            lock (started) if (Looper.MainLooper == null) Looper.StartMain();
            Ui(() => { AndroidHost.Reset(); Android.Bluetooth.BluetoothAdapter.Reset(); AndroidHost.Launch(LauncherActivity()); });
            Settle();
        }

        public Android.App.Activity Current => Ui(() => AndroidHost.Current);

        static T Ui<T>(Func<T> f) => Looper.MainLooper.Invoke(f);
        static void Ui(Action a) => Looper.MainLooper.Invoke(() => { a(); return 0; });

        // Waits until the UI queue has been quiet for a while (background work posting back counts).
        public void Settle(int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs && !Looper.MainLooper.IsIdle(300)) Thread.Sleep(20);
        }

        public string Screen() => Ui(() =>
        {
            var sb = new System.Text.StringBuilder();
            var a = AndroidHost.Current;
            sb.Append("== ").Append(a?.GetType().Name ?? "(no activity)").Append(" ==\n");
            if (a?.Content != null) sb.Append(ViewTree.Dump(a.Content));
            var d = AndroidHost.Dialog;
            if (d != null)
            {
                sb.Append("-- dialog: ").Append(d.Title).Append('\n');
                if (!string.IsNullOrEmpty(d.Message)) sb.Append(d.Message).Append('\n');
                if (d.CustomView != null) sb.Append(ViewTree.Dump(d.CustomView));
                sb.Append("buttons: ").Append(string.Join(" | ", d.Buttons.Select(b => b.Text))).Append('\n');
            }
            var s = Snackbar.Current;
            if (s != null) sb.Append("-- snackbar: ").Append(s.Text).Append(s.ActionText != null ? " [" + s.ActionText + "]" : "").Append('\n');
            return sb.ToString();
        });

        public bool Shows(string text) => Screen().Contains(text);

        public bool WaitFor(string text, int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (Shows(text)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        // The n-th match (from 0) of "id or text#n" in the open dialog's view, else on the screen;
        // without the suffix, or where the whole string matches, the first.
        (View view, Android.Text.Style.ClickableSpan span) Find(string s)
        {
            var d = AndroidHost.Dialog;
            var root = d != null ? d.CustomView : AndroidHost.Current?.Content;
            if (root == null) return default;
            var all = ViewTree.Matches(root, s).ToList();
            int n = 0, hash = s.LastIndexOf('#');
            if (all.Count == 0 && hash > 0 && int.TryParse(s.Substring(hash + 1), out n)) all = ViewTree.Matches(root, s.Substring(0, hash)).ToList();
            return n >= 0 && n < all.Count ? all[n] : default;
        }

        // Taps a dialog button, the snackbar's action, or a view (or a link in its text) by id name or text.
        public bool Tap(string s) => Step(() =>
        {
            var d = AndroidHost.Dialog;
            int i = d == null ? -1 : d.Buttons.FindIndex(b => b.Text == s);
            if (i >= 0) { d.Press(i); return true; }
            if (Snackbar.Current is Snackbar bar && bar.ActionText == s) { bar.PerformAction(); return true; }
            var (v, span) = Find(s);
            return v != null && ViewTree.Tap(v, false, span);
        });

        public bool LongTap(string s) => Step(() => Find(s).view is View v && ViewTree.Tap(v, true));

        public bool TapRow(int n, string list = null) => Step(() =>
        {
            var root = AndroidHost.Dialog?.CustomView ?? AndroidHost.Current?.Content;
            var lists = root == null ? Enumerable.Empty<AdapterView>() : ViewTree.Visible(root).OfType<AdapterView>();
            var l = list == null ? lists.FirstOrDefault() : lists.FirstOrDefault(x => ViewTree.Name(x) == list);
            if (l == null || n < 0 || n >= l.Rows.Count) return false;
            return ViewTree.Tap(l.Rows[n]);
        });

        public bool Type(string id, string text) => Step(() =>
        {
            if (!(Find(id).view is EditText e)) return false;
            e.Text = text;
            return true;
        });

        public bool Refresh(string id = null) => Step(() =>
        {
            var root = AndroidHost.Current?.Content;
            var r = root == null ? null : ViewTree.Visible(root).OfType<Android.Support.V4.Widget.SwipeRefreshLayout>().FirstOrDefault(x => id == null || ViewTree.Name(x) == id);
            r?.Pull();
            return r != null;
        });

        public bool Back() => Step(() =>
        {
            if (AndroidHost.Dialog != null) { AndroidHost.Dialog.Dismiss(); return true; }
            var a = AndroidHost.Current;
            a?.OnBackPressed();
            return a != null;
        });

        // The home button, and coming back to the app: Android pauses the activity, then resumes it.
        public bool Home() => Step(() => AndroidHost.Current?.MoveTaskToBack(true) ?? false);

        public bool Return() => Step(() =>
        {
            var a = AndroidHost.Current;
            if (a == null || a.Resumed) return false;
            AndroidHost.Print("(the app came back to the front)");
            a.Resume();
            return true;
        });

        bool Step(Func<bool> f)
        {
            bool ok = Ui(f);
            Settle();
            return ok;
        }
    }
}
