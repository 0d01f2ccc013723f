// Managed view of the Java class the interfaces name; the crash-reporting kit derives from it.
namespace IO.Fabric.Sdk.Android
{
    public abstract class Kit : Java.Lang.Object { }
}
