/*
 * Declares the .NET side of a Java callback with two outcomes: Success receives the startup result
 * object and Failure receives the Java exception.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace IO.Fabric.Sdk.Android
{
	/// <summary>
	/// The Java type parameter T is erased here, so Success receives a plain Java.Lang.Object that
	/// callers must cast to the expected type.
	/// </summary>
	[JavaTypeParameters (new string [] { "T" })]
	[Register ("io/fabric/sdk/android/InitializationCallback", "", "IO.Fabric.Sdk.Android.IInitializationCallbackInvoker")]
	public interface IInitializationCallback : global::Android.Runtime.IJavaObject
    {
		/// <java-name>
		/// success
		/// </java-name>
		[Register ("success", "(Ljava/lang/Object;)V", "GetSuccess_Ljava_lang_Object_Handler:IO.Fabric.Sdk.Android.IInitializationCallbackInvoker, Fabric")]
		void Success (Java.Lang.Object t);

		/// <java-name>
		/// failure
		/// </java-name>
		[Register ("failure", "(Ljava/lang/Exception;)V", "GetFailure_Ljava_lang_Exception_Handler:IO.Fabric.Sdk.Android.IInitializationCallbackInvoker, Fabric")]
		void Failure (global::Java.Lang.Exception exception);
	}
}
