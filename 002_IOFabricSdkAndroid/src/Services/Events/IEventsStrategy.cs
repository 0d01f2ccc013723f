/*
 * Binds a generic Java interface that joins IEventsManager's record, send and delete-all calls
 * with IFileRollOverManager's roll-over calls, and adds one getter that returns an IFilesSender.
 */
using System.Collections.Concurrent;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStrategy']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/EventsStrategy", "", "IO.Fabric.Sdk.Android.Services.Events.IEventsStrategyInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IEventsStrategy : IEventsManager, IFileRollOverManager {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStrategy']/method[@name='getFilesSender' and count(parameter)=0]"
		IFilesSender FilesSender {
			// The returned sender's Send takes the same IList<Java.IO.File> that
			// IEventsStorage.GetBatchOfFilesToSend returns, so a batch can be passed straight
			// through.
			[Register ("getFilesSender", "()Lio/fabric/sdk/android/services/events/FilesSender;", "GetGetFilesSenderHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsStrategyInvoker, Fabric")]
			get;
		}
		
	}
}
