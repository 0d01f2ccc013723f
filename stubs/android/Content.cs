// Stand-in for the Android host: Android.Content. (Minimal placeholder written by H-BINDING for the binding
// library, which only passes these types around; H-APP owns this file and replaces it with the full one.)
namespace Android.Content
{
    public class Context : Java.Lang.Object { }

    public interface ISharedPreferences : Android.Runtime.IJavaObject { }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject { }
}
