/*
 * Binds a Java interface that reports a Priority and extends Java.Lang.IComparable, so any
 * implementer can also be compared against others.
 */
using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='PriorityProvider']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/PriorityProvider", "", "IO.Fabric.Sdk.Android.Services.Concurrency.IPriorityProviderInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IPriorityProvider : Java.Lang.IComparable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='PriorityProvider']/method[@name='getPriority' and count(parameter)=0]"
		Priority Priority {
			// The getter returns the bound Priority type, per its "()Lio/fabric/.../Priority;"
			// descriptor. How CompareTo weighs that priority is set by each implementer.
			[Register ("getPriority", "()Lio/fabric/sdk/android/services/concurrency/Priority;", "GetGetPriorityHandler:IO.Fabric.Sdk.Android.Services.Concurrency.IPriorityProviderInvoker, Fabric")]
			get;
		}
		
	}
}
