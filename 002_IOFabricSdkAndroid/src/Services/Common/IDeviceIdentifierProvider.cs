/*
 * Binds a Java provider that hands back a device's identifiers as a map through a single
 * no-argument getter.
 */
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Common {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/interface[@name='DeviceIdentifierProvider']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/common/DeviceIdentifierProvider", "", "IO.Fabric.Sdk.Android.Services.Common.IDeviceIdentifierProviderInvoker")]
	public interface IDeviceIdentifierProvider : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/interface[@name='DeviceIdentifierProvider']/method[@name='getDeviceIdentifiers' and count(parameter)=0]"
		System.Collections.Generic.IDictionary<IdManager.DeviceIdentifierType, string> DeviceIdentifiers {
			// The Java getter returns a java.util.Map, per "()Ljava/util/Map;". The binding
			// presents it as IDictionary keyed by IdManager.DeviceIdentifierType, with string
			// values, so callers look up each identifier by its type.
			[Register ("getDeviceIdentifiers", "()Ljava/util/Map;", "GetGetDeviceIdentifiersHandler:IO.Fabric.Sdk.Android.Services.Common.IDeviceIdentifierProviderInvoker, Fabric")]
			get;
		}
		
	}
}
