/*
 * Binds a generic Java interface for an object that holds dependencies of type T. AddDependency
 * adds one, AreDependenciesMet returns a boolean about them, and Dependencies reads the collection
 * back. It is the first of the three bounds that IDelegateProvider's getter places on its T.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Concurrency {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Dependency']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/concurrency/Dependency", "", "IO.Fabric.Sdk.Android.Services.Concurrency.IDependencyInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IDependency : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Dependency']/method[@name='addDependency' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("addDependency", "(Ljava/lang/Object;)V", "GetAddDependency_Ljava_lang_Object_Handler:IO.Fabric.Sdk.Android.Services.Concurrency.IDependencyInvoker, Fabric")]
		void AddDependency (global::Java.Lang.Object p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Dependency']/method[@name='areDependenciesMet' and count(parameter)=0]"
		[Register ("areDependenciesMet", "()Z", "GetAreDependenciesMetHandler:IO.Fabric.Sdk.Android.Services.Concurrency.IDependencyInvoker, Fabric")]
		bool AreDependenciesMet ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.concurrency']/interface[@name='Dependency']/method[@name='getDependencies' and count(parameter)=0]"
		System.Collections.ICollection Dependencies {
			// Java erases T, so AddDependency takes Java.Lang.Object, per "(Ljava/lang/Object;)V".
			// Dependencies comes back from a java.util.Collection as a non-generic ICollection, so
			// its elements must be cast to whatever type the implementation stores.
			[Register ("getDependencies", "()Ljava/util/Collection;", "GetGetDependenciesHandler:IO.Fabric.Sdk.Android.Services.Concurrency.IDependencyInvoker, Fabric")]
			get;
		}
		
	}
}
