/*
 * Declares a Java logger as a C# interface. It has a read-write integer level and paired methods
 * for debug, error, info, verbose and warning text, each taking a tag and a message, with an
 * overload that also takes a Throwable. It also has a loggable check taking a tag and a level, and
 * two raw Log calls with an int priority, the second adding a forceLog flag. Each Register
 * attribute joins a C# member to a Java method name and JNI signature and names a handler on
 * ILoggerInvoker in the Fabric assembly. That handler routes Java calls into a managed
 * implementation, and the invoker carries managed calls to a Java-backed one.
 */
using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/Logger", "", "IO.Fabric.Sdk.Android.ILoggerInvoker")]
	public interface ILogger : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='getLogLevel' and count(parameter)=0]"
		int LogLevel {
			// LogLevel combines two Java methods, getLogLevel and setLogLevel, so each accessor
			// carries its own Register attribute and handler. The descriptor "()I" means no
			// arguments and a Java int result, and the setter's "(I)V" means one int argument and
			// a void result. For example, assigning LogLevel = 3 on a Java-backed instance reaches
			// setLogLevel(3) through the (I)V method, and reading it back calls getLogLevel. The
			// single-letter Java names d, e, i, v and w are overloaded, and their JNI descriptors
			// tell the two-argument and Throwable forms apart, so a Register string must match its
			// Java signature exactly.
			[Register ("getLogLevel", "()I", "GetGetLogLevelHandler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='setLogLevel' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setLogLevel", "(I)V", "GetSetLogLevel_IHandler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='d' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("d", "(Ljava/lang/String;Ljava/lang/String;)V", "GetD_Ljava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void D (string tag, string text);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='d' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("d", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "GetD_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void D (string tag, string text, global::Java.Lang.Throwable throwable);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='e' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("e", "(Ljava/lang/String;Ljava/lang/String;)V", "GetE_Ljava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void E (string tag, string text);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='e' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("e", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "GetE_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void E (string tag, string text, global::Java.Lang.Throwable throwable);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='i' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("i", "(Ljava/lang/String;Ljava/lang/String;)V", "GetI_Ljava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void I (string tag, string text);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='i' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("i", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "GetI_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void I (string tag, string text, global::Java.Lang.Throwable throwable);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='isLoggable' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("isLoggable", "(Ljava/lang/String;I)Z", "GetIsLoggable_Ljava_lang_String_IHandler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		bool IsLoggable (string tag, int level);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='log' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("log", "(ILjava/lang/String;Ljava/lang/String;)V", "GetLog_ILjava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void Log (int priority, string tag, string msg);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='log' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='boolean']]"
		[Register ("log", "(ILjava/lang/String;Ljava/lang/String;Z)V", "GetLog_ILjava_lang_String_Ljava_lang_String_ZHandler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void Log (int priority, string tag, string msg, bool forceLog);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='v' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("v", "(Ljava/lang/String;Ljava/lang/String;)V", "GetV_Ljava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void V (string tag, string text);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='v' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("v", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "GetV_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void V (string tag, string text, global::Java.Lang.Throwable throwable);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='w' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("w", "(Ljava/lang/String;Ljava/lang/String;)V", "GetW_Ljava_lang_String_Ljava_lang_String_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void W (string tag, string text);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/interface[@name='Logger']/method[@name='w' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("w", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "GetW_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:IO.Fabric.Sdk.Android.ILoggerInvoker, Fabric")]
		void W (string tag, string text, global::Java.Lang.Throwable throwable);
		
		
	}
}
