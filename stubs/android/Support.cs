// Stand-in for the Android host: the support libraries' compat classes (AppCompatActivity,
// AppCompatDelegate, ContextCompat, ActivityCompat). Permissions start denied; a request is
// printed and granted, like a user tapping Allow.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static class AppCompatDelegate
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
            => Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    using Android.Support.V4.Content;

    // Two files alias this type; neither calls a member of it.
    public class Fragment : Java.Lang.Object { }

    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AndroidHost.Print("permission request: " + string.Join(", ", permissions) + " (allowed)");
            Android.OS.Looper.MainLooper.Post(() =>
            {
                var results = new Permission[permissions.Length];
                foreach (var p in permissions) ContextCompat.Granted.Add(p);
                (activity as Android.Support.V7.App.AppCompatActivity)?.OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }
    }
}
