// Stand-in for the crash-reporting service: Fabric.With keeps the kits it starts and Crashlytics keeps
// the exceptions logged to it, in memory for the runner or a test to read; nothing is sent anywhere.
using System.Collections.Generic;
using Android.Content;

namespace IO.Fabric.Sdk.Android
{
    public static class Fabric
    {
        public static readonly List<Kit> Kits = new List<Kit>();

        public static void With(Context context, params Kit[] kits)
        {
            lock (Kits) Kits.AddRange(kits);
        }
    }
}

namespace Com.Crashlytics.Android
{
    public class Crashlytics : IO.Fabric.Sdk.Android.Kit
    {
        public static readonly List<Java.Lang.Throwable> Logged = new List<Java.Lang.Throwable>();

        public static void LogException(Java.Lang.Throwable throwable)
        {
            lock (Logged) Logged.Add(throwable);
        }
    }
}
