/*
 * Declares the .NET side of a Java interface whose one read-only property returns its kits.
 */
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace IO.Fabric.Sdk.Android
{
	[Register ("io/fabric/sdk/android/KitGroup", "", "IO.Fabric.Sdk.Android.IKitGroupInvoker")]
	public interface IKitGroup : global::Android.Runtime.IJavaObject
    {
		/// <java-name>
		/// getKits
		/// </java-name>
		ICollection<Kit> Kits {
			// Binds this getter to the Java getKits method, whose signature returns a
			// java.util.Collection.
			[Register ("getKits", "()Ljava/util/Collection;", "GetGetKitsHandler:IO.Fabric.Sdk.Android.IKitGroupInvoker, Fabric")]
			get;
		}
	}
}
