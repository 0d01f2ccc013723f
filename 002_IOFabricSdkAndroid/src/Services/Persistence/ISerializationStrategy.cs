/*
 * Declares the managed view of a generic Java contract that turns an object into a string and
 * back. Each member is tied to its Java method by name and JNI signature.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace IO.Fabric.Sdk.Android.Services.Persistence {
	/// <java-name>
	/// io/fabric/sdk/android/services/persistence/SerializationStrategy
	/// </java-name>
	[JavaTypeParameters(new string[] { "T" })]
	[Register("io/fabric/sdk/android/services/persistence/SerializationStrategy", "", "IO.Fabric.Sdk.Android.Services.Persistence.ISerializationStrategyInvoker")]
	public interface ISerializationStrategy : IJavaObject, IDisposable
	{

		// The JNI signature takes a java.lang.String and returns java.lang.Object, because the
		// Java type parameter T appears only as Object, so callers must cast the result to the
		// type they expect.
		[Register("deserialize", "(Ljava/lang/String;)Ljava/lang/Object;", "GetDeserialize_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.Services.Persistence.ISerializationStrategyInvoker, Fabric")]
		Java.Lang.Object Deserialize(string serializedForm);

		[Register("serialize", "(Ljava/lang/Object;)Ljava/lang/String;", "GetSerialize_Ljava_lang_Object_Handler:IO.Fabric.Sdk.Android.Services.Persistence.ISerializationStrategyInvoker, Fabric")]
		string Serialize(Java.Lang.Object toSerialize);
	}
}
