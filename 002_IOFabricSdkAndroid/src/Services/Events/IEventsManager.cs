using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsManager']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/EventsManager", "", "IO.Fabric.Sdk.Android.Services.Events.IEventsManagerInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public interface IEventsManager : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsManager']/method[@name='deleteAllEvents' and count(parameter)=0]"
		[Register ("deleteAllEvents", "()V", "GetDeleteAllEventsHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsManagerInvoker, Fabric")]
		void DeleteAllEvents ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsManager']/method[@name='recordEvent' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("recordEvent", "(Ljava/lang/Object;)V", "GetRecordEvent_Ljava_lang_Object_Handler:IO.Fabric.Sdk.Android.Services.Events.IEventsManagerInvoker, Fabric")]
		void RecordEvent (global::Java.Lang.Object p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsManager']/method[@name='sendEvents' and count(parameter)=0]"
		[Register ("sendEvents", "()V", "GetSendEventsHandler:IO.Fabric.Sdk.Android.Services.Events.IEventsManagerInvoker, Fabric")]
		void SendEvents ();
		
	}
}
