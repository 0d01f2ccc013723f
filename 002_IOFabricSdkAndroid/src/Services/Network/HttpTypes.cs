// Managed views of the Java types IHttpRequestFactory takes and returns.
namespace IO.Fabric.Sdk.Android.Services.Network
{
    public sealed class HttpMethod : Java.Lang.Object { }
    public class HttpRequest : Java.Lang.Object { }
}
