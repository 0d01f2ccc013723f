using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='DependsOn']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/DependsOn", "", "IO.Fabric.Sdk.Android.Services.Concurrency.IDependsOnInvoker")]
	public interface IDependsOn : Java.Lang.Annotation.IAnnotation {
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='DependsOn']/method[@name='value' and count(parameter)=0]"
		[Register ("value", "()[Ljava/lang/Class;", "GetValueHandler:IO.Fabric.Sdk.Android.Services.Concurrency.IDependsOnInvoker, Fabric")]
		Java.Lang.Class[] Value ();
	}
}
