/*
 * Exposes a Java time source as one read-only long property, bound to Java through
 * ICurrentTimeProviderInvoker.
 */
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Common {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/interface[@name='CurrentTimeProvider']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/common/CurrentTimeProvider", "", "IO.Fabric.Sdk.Android.Services.Common.ICurrentTimeProviderInvoker")]
	public interface ICurrentTimeProvider : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/interface[@name='CurrentTimeProvider']/method[@name='getCurrentTimeMillis' and count(parameter)=0]"
		long CurrentTimeMillis {
			// The descriptor "()J" means no arguments and a Java long result, which matches the
			// 64-bit C# long exactly.
			[Register ("getCurrentTimeMillis", "()J", "GetGetCurrentTimeMillisHandler:IO.Fabric.Sdk.Android.Services.Common.ICurrentTimeProviderInvoker, Fabric")]
			get;
		}
		
	}
}
