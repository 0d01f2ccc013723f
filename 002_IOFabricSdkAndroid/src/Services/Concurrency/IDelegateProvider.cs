/*
 * Binds a Java interface with one getter that returns a delegate object, declared in Java as a
 * Dependency.
 */
using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='DelegateProvider']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/DelegateProvider", "", "IO.Fabric.Sdk.Android.Services.Concurrency.IDelegateProviderInvoker")]
	public interface IDelegateProvider : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='DelegateProvider']/method[@name='getDelegate' and count(parameter)=0]"
		global::Java.Lang.Object Delegate {
			// The JNI result is a Dependency, but the C# property is plain Java.Lang.Object
			// because the Java method is generic. JavaTypeParameters records that its T must be a
			// Dependency of Task, a PriorityProvider and a Task all at once. Callers convert the
			// result themselves, for example with JavaCast to IDependency, IPriorityProvider or
			// ITask.
			[Register ("getDelegate", "()Lio/fabric/sdk/android/services/concurrency/Dependency;", "GetGetDelegateHandler:IO.Fabric.Sdk.Android.Services.Concurrency.IDelegateProviderInvoker, Fabric")]
			[global::Java.Interop.JavaTypeParameters (new string [] {"T extends io.fabric.sdk.android.services.concurrency.Dependency<io.fabric.sdk.android.services.concurrency.Task> & io.fabric.sdk.android.servi" +
"ces.concurrency.PriorityProvider & io.fabric.sdk.android.services.concurrency.Task"})]
			get;
		}
		
	}
}
