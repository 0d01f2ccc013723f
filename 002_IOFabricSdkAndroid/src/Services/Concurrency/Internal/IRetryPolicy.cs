using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency.Internal {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency.internal']/interface[@name='RetryPolicy']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/internal/RetryPolicy", "", "IO.Fabric.Sdk.Android.Services.Concurrency.Internal.IRetryPolicyInvoker")]
	public interface IRetryPolicy : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency.internal']/interface[@name='RetryPolicy']/method[@name='shouldRetry' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.Throwable']]"
		[Register ("shouldRetry", "(ILjava/lang/Throwable;)Z", "GetShouldRetry_ILjava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.Services.Concurrency.Internal.IRetryPolicyInvoker, Fabric")]
		bool ShouldRetry (int attempt, Java.Lang.Throwable throwable);
		
	}
}
