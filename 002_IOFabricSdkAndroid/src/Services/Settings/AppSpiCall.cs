/*
 * Declares managed views of five Java contracts for settings: sending app data, reading and
 * writing a cached settings JSON object, loading settings data, turning settings data into JSON
 * and back, and fetching settings JSON for a request. Each member is bound to its Java method by
 * name and JNI signature. The third Register string names the invoker handler that routes Java
 * calls to a managed implementation. The controller's two overloads share the Java name
 * loadSettingsData and differ only by signature, one taking a cache behavior.
 */
using System;
using Android.Runtime;

namespace IO.Fabric.Sdk.Android.Services.Settings {
	/// <java-name>
	/// io/fabric/sdk/android/services/settings/AppSpiCall
	/// </java-name>
	[Register("io/fabric/sdk/android/services/settings/AppSpiCall", "", "IO.Fabric.Sdk.Android.Services.Settings.IAppSpiCallInvoker")]
	public interface IAppSpiCall : IJavaObject, IDisposable
	{

		/// <summary>
		/// The signature ends in Z, so the Java method returns a primitive boolean, surfaced here
		/// as bool.
		/// </summary>
		[Register("invoke", "(Lio/fabric/sdk/android/services/settings/AppRequestData;)Z", "GetInvoke_Lio_fabric_sdk_android_services_settings_AppRequestData_Handler:IO.Fabric.Sdk.Android.Services.Settings.IAppSpiCallInvoker, Fabric")]
		bool Invoke(global::IO.Fabric.Sdk.Android.Services.Settings.AppRequestData requestData);
	}

	/// <java-name>
	/// io/fabric/sdk/android/services/settings/CachedSettingsIo
	/// </java-name>
	[Register("io/fabric/sdk/android/services/settings/CachedSettingsIo", "", "IO.Fabric.Sdk.Android.Services.Settings.ICachedSettingsIoInvoker")]
	public interface ICachedSettingsIo : IJavaObject, IDisposable
	{

		/// <summary>
		/// The empty () in the signature means no arguments. It returns the same JSONObject type
		/// that WriteCachedSettings receives.
		/// </summary>
		[Register("readCachedSettings", "()Lorg/json/JSONObject;", "GetReadCachedSettingsHandler:IO.Fabric.Sdk.Android.Services.Settings.ICachedSettingsIoInvoker, Fabric")]
		global::Org.Json.JSONObject ReadCachedSettings();

		/// <summary>
		/// In the signature (JLorg/json/JSONObject;)V, J is the long expiry and V means no return
		/// value, so the managed parameter order must match the Java order with the long first.
		/// </summary>
		[Register("writeCachedSettings", "(JLorg/json/JSONObject;)V", "GetWriteCachedSettings_JLorg_json_JSONObject_Handler:IO.Fabric.Sdk.Android.Services.Settings.ICachedSettingsIoInvoker, Fabric")]
		void WriteCachedSettings(long settingsExpiresAt, global::Org.Json.JSONObject settingsJson);
	}

	/// <java-name>
	/// io/fabric/sdk/android/services/settings/SettingsController
	/// </java-name>
	[Register("io/fabric/sdk/android/services/settings/SettingsController", "", "IO.Fabric.Sdk.Android.Services.Settings.ISettingsControllerInvoker")]
	public interface ISettingsController : IJavaObject, IDisposable
	{

		/// <java-name>
		/// loadSettingsData
		/// </java-name>
		[Register("loadSettingsData", "()Lio/fabric/sdk/android/services/settings/SettingsData;", "GetLoadSettingsDataHandler:IO.Fabric.Sdk.Android.Services.Settings.ISettingsControllerInvoker, Fabric")]
		global::IO.Fabric.Sdk.Android.Services.Settings.SettingsData LoadSettingsData();

		/// <java-name>
		/// loadSettingsData
		/// </java-name>
		[Register("loadSettingsData", "(Lio/fabric/sdk/android/services/settings/SettingsCacheBehavior;)Lio/fabric/sdk/android/ser" +
		"vices/settings/SettingsData;", "GetLoadSettingsData_Lio_fabric_sdk_android_services_settings_SettingsCacheBehavior_Handler:IO.Fabric.Sdk.Android.Services.Settings.ISettingsControllerInvoker, Fabric")]
		global::IO.Fabric.Sdk.Android.Services.Settings.SettingsData LoadSettingsData(global::IO.Fabric.Sdk.Android.Services.Settings.SettingsCacheBehavior cacheBehavior);
	}

	/// <java-name>
	/// io/fabric/sdk/android/services/settings/SettingsJsonTransform
	/// </java-name>
	[Register("io/fabric/sdk/android/services/settings/SettingsJsonTransform", "", "IO.Fabric.Sdk.Android.Services.Settings.ISettingsJsonTransformInvoker")]
	public interface ISettingsJsonTransform : IJavaObject, IDisposable
	{

		/// <summary>
		/// The signature string is split across two literals joined with +, and the time provider
		/// comes before the JSONObject to match the Java parameter order.
		/// </summary>
		[Register("buildFromJson", "(Lio/fabric/sdk/android/services/common/CurrentTimeProvider;Lorg/json/JSONObject;)Lio/f" +
		"abric/sdk/android/services/settings/SettingsData;", "GetBuildFromJson_Lio_fabric_sdk_android_services_common_CurrentTimeProvider_Lorg_json_JSONObject_Handler:IO.Fabric.Sdk.Android.Services.Settings.ISettingsJsonTransformInvoker, Fabric")]
		global::IO.Fabric.Sdk.Android.Services.Settings.SettingsData BuildFromJson(global::IO.Fabric.Sdk.Android.Services.Common.ICurrentTimeProvider currentTimeProvider, global::Org.Json.JSONObject json);

		/// <summary>
		/// Works in the reverse direction of BuildFromJson, taking SettingsData and returning a
		/// JSONObject, and unlike BuildFromJson it takes no time provider.
		/// </summary>
		[Register("toJson", "(Lio/fabric/sdk/android/services/settings/SettingsData;)Lorg/json/JSONObject;", "GetToJson_Lio_fabric_sdk_android_services_settings_SettingsData_Handler:IO.Fabric.Sdk.Android.Services.Settings.ISettingsJsonTransformInvoker, Fabric")]
		global::Org.Json.JSONObject ToJson(global::IO.Fabric.Sdk.Android.Services.Settings.SettingsData settingsData);
	}

	/// <java-name>
	/// io/fabric/sdk/android/services/settings/SettingsSpiCall
	/// </java-name>
	[Register("io/fabric/sdk/android/services/settings/SettingsSpiCall", "", "IO.Fabric.Sdk.Android.Services.Settings.ISettingsSpiCallInvoker")]
	public interface ISettingsSpiCall : IJavaObject, IDisposable
	{

		/// <summary>
		/// Takes a SettingsRequest and returns settings as a JSONObject, the same type that
		/// BuildFromJson accepts and ReadCachedSettings returns.
		/// </summary>
		[Register("invoke", "(Lio/fabric/sdk/android/services/settings/SettingsRequest;)Lorg/json/JSONObject;", "GetInvoke_Lio_fabric_sdk_android_services_settings_SettingsRequest_Handler:IO.Fabric.Sdk.Android.Services.Settings.ISettingsSpiCallInvoker, Fabric")]
		global::Org.Json.JSONObject Invoke(global::IO.Fabric.Sdk.Android.Services.Settings.SettingsRequest settingsRequest);
	}
}
