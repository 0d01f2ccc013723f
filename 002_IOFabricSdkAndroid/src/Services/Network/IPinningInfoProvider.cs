/*
 * Binds a Java source of certificate pinning data: a key store read from a stream with a password,
 * an array of pin strings and a creation time held as a long. IHttpRequestFactory holds one of
 * these through its PinningInfoProvider property.
 */
using System;
using Android.Runtime;
using Java.Lang;

namespace IO.Fabric.Sdk.Android.Services.Network {
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='PinningInfoProvider']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/network/PinningInfoProvider", "", "IO.Fabric.Sdk.Android.Services.Network.IPinningInfoProviderInvoker")]
	public interface IPinningInfoProvider : global::Android.Runtime.IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='PinningInfoProvider']/method[@name='getKeyStorePassword' and count(parameter)=0]"
		string KeyStorePassword {
			// The Java String result is mapped to a C# string.
			[Register ("getKeyStorePassword", "()Ljava/lang/String;", "GetGetKeyStorePasswordHandler:IO.Fabric.Sdk.Android.Services.Network.IPinningInfoProviderInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='PinningInfoProvider']/method[@name='getKeyStoreStream' and count(parameter)=0]"
		global::System.IO.Stream KeyStoreStream {
			// The Java InputStream result, per "()Ljava/io/InputStream;", is presented as
			// System.IO.Stream, so it can be read with ordinary .NET stream calls.
			[Register ("getKeyStoreStream", "()Ljava/io/InputStream;", "GetGetKeyStoreStreamHandler:IO.Fabric.Sdk.Android.Services.Network.IPinningInfoProviderInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='PinningInfoProvider']/method[@name='getPinCreationTimeInMillis' and count(parameter)=0]"
		long PinCreationTimeInMillis {
			// "()J" gives a 64-bit long, which matches C# long without any narrowing.
			[Register ("getPinCreationTimeInMillis", "()J", "GetGetPinCreationTimeInMillisHandler:IO.Fabric.Sdk.Android.Services.Network.IPinningInfoProviderInvoker, Fabric")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.network']/interface[@name='PinningInfoProvider']/method[@name='getPins' and count(parameter)=0]"
		[Register ("getPins", "()[Ljava/lang/String;", "GetGetPinsHandler:IO.Fabric.Sdk.Android.Services.Network.IPinningInfoProviderInvoker, Fabric")]
		string[] GetPins ();
		
	}
}
