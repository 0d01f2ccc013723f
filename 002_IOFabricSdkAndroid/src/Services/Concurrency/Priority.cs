// Managed view of the Java type IPriorityProvider returns.
namespace IO.Fabric.Sdk.Android.Services.Concurrency
{
    public sealed class Priority : Java.Lang.Object { }
}
