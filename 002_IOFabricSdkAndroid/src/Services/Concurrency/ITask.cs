/*
 * Binds the state of a Java task as two read-write properties, a recorded Throwable error and a
 * finished flag, each mapped to a Java getter and setter pair.
 */
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Task']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/Task", "", "IO.Fabric.Sdk.Android.Services.Concurrency.ITaskInvoker")]
	public interface ITask : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Task']/method[@name='getError' and count(parameter)=0]"
		Java.Lang.Throwable Error {
			// getError takes no arguments and returns a java.lang.Throwable, surfaced as
			// Java.Lang.Throwable.
			[Register ("getError", "()Ljava/lang/Throwable;", "GetGetErrorHandler:IO.Fabric.Sdk.Android.Services.Concurrency.ITaskInvoker, Fabric")]
			get;
			// setError is a separate Java method with descriptor "(Ljava/lang/Throwable;)V", so it
			// needs its own registration and handler.
			[Register ("setError", "(Ljava/lang/Throwable;)V", "GetSetError_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.Services.Concurrency.ITaskInvoker, Fabric")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Task']/method[@name='isFinished' and count(parameter)=0]"
		bool Finished {
			// Java's isFinished maps to the property Finished, and "()Z" means no arguments and a
			// boolean result.
			[Register ("isFinished", "()Z", "GetIsFinishedHandler:IO.Fabric.Sdk.Android.Services.Concurrency.ITaskInvoker, Fabric")]
			get;
			// setFinished takes one boolean and returns nothing, per "(Z)V".
			[Register ("setFinished", "(Z)V", "GetSetFinished_ZHandler:IO.Fabric.Sdk.Android.Services.Concurrency.ITaskInvoker, Fabric")]
			set;
		}
		
	}
}
