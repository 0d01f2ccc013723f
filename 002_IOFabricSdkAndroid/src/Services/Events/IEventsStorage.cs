/*
 * Binds a Java store that keeps event bytes in files. It pairs a working file, which is filled by
 * Add, queried for size and emptiness, checked with CanWorkingFileStore and removed with
 * DeleteWorkingFile, with a roll-over directory. That directory's files are listed, fetched in
 * batches and deleted. RollOver takes a string name and links the two sides. The types line up
 * along one path: IEventTransform.ToBytes returns the byte[] that Add takes, and
 * GetBatchOfFilesToSend returns the IList<File> that IFilesSender.Send and
 * DeleteFilesInRollOverDirectory both take. CanWorkingFileStore takes two ints, p0 and p1, and
 * returns a boolean.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Android.Runtime;
using IO.Fabric.Sdk.Android.Services.Common;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/EventsStorage", "", "IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker")]
	public interface IEventsStorage : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='add' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("add", "([B)V", "GetAdd_arrayBHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		void Add (byte[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='canWorkingFileStore' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("canWorkingFileStore", "(II)Z", "GetCanWorkingFileStore_IIHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		bool CanWorkingFileStore (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='deleteFilesInRollOverDirectory' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.io.File&gt;']]"
		[Register ("deleteFilesInRollOverDirectory", "(Ljava/util/List;)V", "GetDeleteFilesInRollOverDirectory_Ljava_util_List_Handler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		void DeleteFilesInRollOverDirectory (System.Collections.Generic.IList<Java.IO.File> p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='deleteWorkingFile' and count(parameter)=0]"
		[Register ("deleteWorkingFile", "()V", "GetDeleteWorkingFileHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		void DeleteWorkingFile ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='getAllFilesInRollOverDirectory' and count(parameter)=0]"
		System.Collections.Generic.IList<Java.IO.File> AllFilesInRollOverDirectory {
			// The Java getter returns a java.util.List, bound as IList<Java.IO.File>. Each element
			// is a Java File handle rather than a path string, so read locations through members
			// such as AbsolutePath.
			[Register ("getAllFilesInRollOverDirectory", "()Ljava/util/List;", "GetGetAllFilesInRollOverDirectoryHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='getBatchOfFilesToSend' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getBatchOfFilesToSend", "(I)Ljava/util/List;", "GetGetBatchOfFilesToSend_IHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		System.Collections.Generic.IList<Java.IO.File> GetBatchOfFilesToSend (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='getRollOverDirectory' and count(parameter)=0]"
		Java.IO.File RollOverDirectory {
			// RollOverDirectory and WorkingDirectory are getter-only, so nothing in this interface
			// lets a caller change either location. Each returns a single File, per
			// "()Ljava/io/File;".
			[Register ("getRollOverDirectory", "()Ljava/io/File;", "GetGetRollOverDirectoryHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='getWorkingDirectory' and count(parameter)=0]"
		Java.IO.File WorkingDirectory {
			// The working directory is kept apart from the roll-over directory, just as
			// DeleteWorkingFile is kept apart from DeleteFilesInRollOverDirectory.
			[Register ("getWorkingDirectory", "()Ljava/io/File;", "GetGetWorkingDirectoryHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='getWorkingFileUsedSizeInBytes' and count(parameter)=0]"
		int WorkingFileUsedSizeInBytes {
			// The size comes back as a Java int, per "()I". That caps what can be reported at
			// Int32.MaxValue bytes, about 2 GiB.
			[Register ("getWorkingFileUsedSizeInBytes", "()I", "GetGetWorkingFileUsedSizeInBytesHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='isWorkingFileEmpty' and count(parameter)=0]"
		bool IsWorkingFileEmpty {
			// Java's isWorkingFileEmpty keeps its "is" prefix here as IsWorkingFileEmpty, unlike
			// ITask's Finished. The descriptor "()Z" returns a boolean.
			[Register ("isWorkingFileEmpty", "()Z", "GetIsWorkingFileEmptyHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorage']/method[@name='rollOver' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("rollOver", "(Ljava/lang/String;)V", "GetRollOver_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageInvoker, Fabric")]
		void RollOver (string p0);
		
	}
}
