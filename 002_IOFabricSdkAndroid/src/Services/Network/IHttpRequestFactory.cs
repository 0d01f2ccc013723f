/*
 * Binds a Java factory that builds HttpRequest objects from an HttpMethod and a URL string. It
 * holds an IPinningInfoProvider through a read-write property. The two BuildHttpRequest overloads
 * differ only in a trailing java.util.Map of query parameters, bound as IDictionary<string,
 * string>, and their JNI descriptors tell them apart. The pinning provider reached through this
 * factory supplies a key store stream and password, pin strings and a creation time.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Network {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='HttpRequestFactory']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/network/HttpRequestFactory", "", "IO.Fabric.Sdk.Android.Services.Network.IHttpRequestFactoryInvoker")]
	public interface IHttpRequestFactory : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='HttpRequestFactory']/method[@name='buildHttpRequest' and count(parameter)=2 and parameter[1][@type='io.fabric.sdk.android.services.network.HttpMethod'] and parameter[2][@type='java.lang.String']]"
		[Register ("buildHttpRequest", "(Lio/fabric/sdk/android/services/network/HttpMethod;Ljava/lang/String;)Lio/fabric/sdk/android/services/network/HttpRequest;", "GetBuildHttpRequest_Lio_fabric_sdk_android_services_network_HttpMethod_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.Services.Network.IHttpRequestFactoryInvoker, Fabric")]
		HttpRequest BuildHttpRequest (HttpMethod method, string url);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='HttpRequestFactory']/method[@name='buildHttpRequest' and count(parameter)=3 and parameter[1][@type='io.fabric.sdk.android.services.network.HttpMethod'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("buildHttpRequest", "(Lio/fabric/sdk/android/services/network/HttpMethod;Ljava/lang/String;Ljava/util/Map;)Lio/fabric/sdk/android/services/network/HttpRequest;", "GetBuildHttpRequest_Lio_fabric_sdk_android_services_network_HttpMethod_Ljava_lang_String_Ljava_util_Map_Handler:IO.Fabric.Sdk.Android.Services.Network.IHttpRequestFactoryInvoker, Fabric")]
		HttpRequest BuildHttpRequest (HttpMethod method, string url, System.Collections.Generic.IDictionary<string, string> queryParams);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='HttpRequestFactory']/method[@name='getPinningInfoProvider' and count(parameter)=0]"
		IPinningInfoProvider PinningInfoProvider {
			// PinningInfoProvider joins the separate Java methods getPinningInfoProvider and
			// setPinningInfoProvider. The setter's descriptor takes one PinningInfoProvider and
			// returns void, so each accessor has its own registration and handler on
			// IHttpRequestFactoryInvoker.
			[Register ("getPinningInfoProvider", "()Lio/fabric/sdk/android/services/network/PinningInfoProvider;", "GetGetPinningInfoProviderHandler:IO.Fabric.Sdk.Android.Services.Network.IHttpRequestFactoryInvoker, Fabric")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='HttpRequestFactory']/method[@name='setPinningInfoProvider' and count(parameter)=1 and parameter[1][@type='io.fabric.sdk.android.services.network.PinningInfoProvider']]"
			[Register ("setPinningInfoProvider", "(Lio/fabric/sdk/android/services/network/PinningInfoProvider;)V", "GetSetPinningInfoProvider_Lio_fabric_sdk_android_services_network_PinningInfoProvider_Handler:IO.Fabric.Sdk.Android.Services.Network.IHttpRequestFactoryInvoker, Fabric")]
			set;
		}
		
	}
}
