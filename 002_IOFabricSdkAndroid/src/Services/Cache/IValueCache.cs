using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Cache {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.cache']/interface[@name='ValueCache']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/cache/ValueCache", "", "IO.Fabric.Sdk.Android.Services.Cache.IValueCacheInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IValueCache : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.cache']/interface[@name='ValueCache']/method[@name='get' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='io.fabric.sdk.android.services.cache.ValueLoader&lt;T&gt;']]"
		[Register ("get", "(Landroid/content/Context;Lio/fabric/sdk/android/services/cache/ValueLoader;)Ljava/lang/Object;", "GetGet_Landroid_content_Context_Lio_fabric_sdk_android_services_cache_ValueLoader_Handler:IO.Fabric.Sdk.Android.Services.Cache.IValueCacheInvoker, Fabric")]
		global::Java.Lang.Object Get (global::Android.Content.Context p0, IValueLoader p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.cache']/interface[@name='ValueCache']/method[@name='invalidate' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("invalidate", "(Landroid/content/Context;)V", "GetInvalidate_Landroid_content_Context_Handler:IO.Fabric.Sdk.Android.Services.Cache.IValueCacheInvoker, Fabric")]
		void Invalidate (global::Android.Content.Context p0);
		
	}
}
