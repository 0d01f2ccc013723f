using System.Collections.Concurrent;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FileRollOverManager']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/FileRollOverManager", "", "IO.Fabric.Sdk.Android.Services.Events.IFileRollOverManagerInvoker")]
	public interface IFileRollOverManager : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FileRollOverManager']/method[@name='cancelTimeBasedFileRollOver' and count(parameter)=0]"
		[Register ("cancelTimeBasedFileRollOver", "()V", "GetCancelTimeBasedFileRollOverHandler:IO.Fabric.Sdk.Android.Services.Events.IFileRollOverManagerInvoker, Fabric")]
		void CancelTimeBasedFileRollOver ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FileRollOverManager']/method[@name='rollFileOver' and count(parameter)=0]"
		[Register ("rollFileOver", "()Z", "GetRollFileOverHandler:IO.Fabric.Sdk.Android.Services.Events.IFileRollOverManagerInvoker, Fabric")]
		bool RollFileOver ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FileRollOverManager']/method[@name='scheduleTimeBasedRollOverIfNeeded' and count(parameter)=0]"
		[Register ("scheduleTimeBasedRollOverIfNeeded", "()V", "GetScheduleTimeBasedRollOverIfNeededHandler:IO.Fabric.Sdk.Android.Services.Events.IFileRollOverManagerInvoker, Fabric")]
		void ScheduleTimeBasedRollOverIfNeeded ();
		
	}
}
