using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency.Internal {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency.internal']/interface[@name='Backoff']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/internal/Backoff", "", "IO.Fabric.Sdk.Android.Services.Concurrency.Internal.IBackoffInvoker")]
	public interface IBackoff : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency.internal']/interface[@name='Backoff']/method[@name='getDelayMillis' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getDelayMillis", "(I)J", "GetGetDelayMillis_IHandler:IO.Fabric.Sdk.Android.Services.Concurrency.Internal.IBackoffInvoker, Fabric")]
		long GetDelayMillis (int retries);
		
	}
}
