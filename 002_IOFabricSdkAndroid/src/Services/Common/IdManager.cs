// Managed view of the Java class whose nested type keys the device identifiers.
namespace IO.Fabric.Sdk.Android.Services.Common
{
    public class IdManager : Java.Lang.Object
    {
        public sealed class DeviceIdentifierType : Java.Lang.Object { }
    }
}
