using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Cache {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.cache']/interface[@name='ValueLoader']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/cache/ValueLoader", "", "IO.Fabric.Sdk.Android.Services.Cache.IValueLoaderInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IValueLoader : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.cache']/interface[@name='ValueLoader']/method[@name='load' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("load", "(Landroid/content/Context;)Ljava/lang/Object;", "GetLoad_Landroid_content_Context_Handler:IO.Fabric.Sdk.Android.Services.Cache.IValueLoaderInvoker, Fabric")]
		global::Java.Lang.Object Load (global::Android.Content.Context p0);
		
	}
}
