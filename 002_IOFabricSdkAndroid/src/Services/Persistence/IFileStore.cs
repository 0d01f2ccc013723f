/*
 * Binds a Java source of four storage directories: internal cache and files, plus external cache
 * and files. Each is a read-only Java.IO.File property backed by its own no-argument Java getter.
 */
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Persistence {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/persistence/FileStore", "", "IO.Fabric.Sdk.Android.Services.Persistence.IFileStoreInvoker")]
	public interface IFileStore : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getCacheDir' and count(parameter)=0]"
		Java.IO.File CacheDir {
			// Every getter here has the descriptor "()Ljava/io/File;", so these properties return
			// Java File handles rather than path strings.
			[Register ("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler:IO.Fabric.Sdk.Android.Services.Persistence.IFileStoreInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getExternalCacheDir' and count(parameter)=0]"
		Java.IO.File ExternalCacheDir {
			// CacheDir and ExternalCacheDir are separate getters, so code must choose between the
			// internal and external cache by choosing the property.
			[Register ("getExternalCacheDir", "()Ljava/io/File;", "GetGetExternalCacheDirHandler:IO.Fabric.Sdk.Android.Services.Persistence.IFileStoreInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getExternalFilesDir' and count(parameter)=0]"
		Java.IO.File ExternalFilesDir {
			// This Java getter takes no arguments, unlike Android's Context.getExternalFilesDir,
			// which takes a type string.
			[Register ("getExternalFilesDir", "()Ljava/io/File;", "GetGetExternalFilesDirHandler:IO.Fabric.Sdk.Android.Services.Persistence.IFileStoreInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getFilesDir' and count(parameter)=0]"
		Java.IO.File FilesDir {
			// FilesDir maps to getFilesDir and is get-only, so managed code cannot change the
			// directory through this interface.
			[Register ("getFilesDir", "()Ljava/io/File;", "GetGetFilesDirHandler:IO.Fabric.Sdk.Android.Services.Persistence.IFileStoreInvoker, Fabric")]
			get;
		}
		
	}
}
