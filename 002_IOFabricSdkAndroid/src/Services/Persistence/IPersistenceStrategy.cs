using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Persistence {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='PersistenceStrategy']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/persistence/PersistenceStrategy", "", "IO.Fabric.Sdk.Android.Services.Persistence.IPersistenceStrategyInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IPersistenceStrategy : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='PersistenceStrategy']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler:IO.Fabric.Sdk.Android.Services.Persistence.IPersistenceStrategyInvoker, Fabric")]
		void Clear ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='PersistenceStrategy']/method[@name='restore' and count(parameter)=0]"
		[Register ("restore", "()Ljava/lang/Object;", "GetRestoreHandler:IO.Fabric.Sdk.Android.Services.Persistence.IPersistenceStrategyInvoker, Fabric")]
		global::Java.Lang.Object Restore ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='PersistenceStrategy']/method[@name='save' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("save", "(Ljava/lang/Object;)V", "GetSave_Ljava_lang_Object_Handler:IO.Fabric.Sdk.Android.Services.Persistence.IPersistenceStrategyInvoker, Fabric")]
		void Save (global::Java.Lang.Object p0);
		
	}
}
