using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FilesSender']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/events/FilesSender", "", "IO.Fabric.Sdk.Android.Services.Events.IFilesSenderInvoker")]
	public interface IFilesSender : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.events']/interface[@name='FilesSender']/method[@name='send' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.io.File&gt;']]"
		[Register ("send", "(Ljava/util/List;)Z", "GetSend_Ljava_util_List_Handler:IO.Fabric.Sdk.Android.Services.Events.IFilesSenderInvoker, Fabric")]
		bool Send (System.Collections.Generic.IList<Java.IO.File> files);
		
	}
}
