// Managed views of the Java classes the settings interfaces pass around; nothing here reads their fields.
namespace IO.Fabric.Sdk.Android.Services.Settings
{
    public class AppRequestData : Java.Lang.Object { }
    public class SettingsData : Java.Lang.Object { }
    public class SettingsRequest : Java.Lang.Object { }
    public sealed class SettingsCacheBehavior : Java.Lang.Object { }
}
