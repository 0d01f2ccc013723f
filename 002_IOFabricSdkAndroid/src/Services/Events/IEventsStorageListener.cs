using System;
using System.Collections.Concurrent;
using Android.Runtime;
using IO.Fabric.Sdk.Android.Services.Common;
using Java.IO;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorageListener']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/EventsStorageListener", "", "IO.Fabric.Sdk.Android.Services.Events.IEventsStorageListenerInvoker")]
	public interface IEventsStorageListener : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='EventsStorageListener']/method[@name='onRollOver' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onRollOver", "(Ljava/lang/String;)V", "GetOnRollOver_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.Services.Events.IEventsStorageListenerInvoker, Fabric")]
		void OnRollOver (string rolloverFile);
		
	}
}
