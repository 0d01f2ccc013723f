// Stand-in for the Android host: the Java runtime types the app and the binding library use
// (Java.Lang, Java.IO, Java.Util, Java.Net, Java.Interop, Org.Json) and Android.Runtime.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("bellavel-run")]

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        // The looper hands every exception escaping UI work here, like Xamarin does for exceptions
        // crossing back into Java frames; returns whether a handler marked it handled.
        internal static bool Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }

        internal static void Reset() { UnhandledExceptionRaiser = null; }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters) { TypeParameters = typeParameters; }
        public string[] TypeParameters { get; }
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    public class Object : IJavaObject
    {
        public Object() { }
        /// <summary>
        /// The ownership argument is ignored here; real Xamarin bindings take or release the JNI
        /// reference according to it.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; }
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Disposing releases nothing in this stub, while the real binding frees the object's JNI
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception cause) : base(message, cause) { }
        public Throwable(IntPtr handle, JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public interface ICharSequence : IJavaObject
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    public interface IComparable : IJavaObject { int CompareTo(Object o); }

    public sealed class Class : Object { }
}

namespace Java.Lang.Annotation
{
    public interface IAnnotation : Android.Runtime.IJavaObject { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// The path is kept as given, where Java's getAbsolutePath resolves a relative path against
        /// the working directory.
        /// </summary>
        public File(string path) { AbsolutePath = path; }
        public File(File dir, string name) { AbsolutePath = System.IO.Path.Combine(dir.AbsolutePath, name); }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public override string ToString() => AbsolutePath;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid guid;
        UUID(Guid g) { guid = g; }
        /// <summary>
        /// Guid.Parse accepts forms Java rejects, such as braces, and bad input throws
        /// FormatException rather than IllegalArgumentException.
        /// </summary>
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override string ToString() => guid.ToString();
    }
}

namespace Java.Net
{
    // The app imports this namespace; it uses none of its members.
    public class URL : Java.Lang.Object
    {
        public URL(string spec) { Spec = spec; }
        public string Spec { get; }
        public override string ToString() => Spec;
    }
}

namespace Org.Json
{
    // Backed by System.Text.Json nodes; the binding library only passes these around.
    public class JSONObject : Java.Lang.Object
    {
        readonly System.Text.Json.Nodes.JsonObject node;
        public JSONObject() { node = new System.Text.Json.Nodes.JsonObject(); }
        /// <summary>
        /// Malformed JSON throws a System.Text.Json exception here, not Org.Json's JSONException as
        /// on Android.
        /// </summary>
        public JSONObject(string json) { node = System.Text.Json.Nodes.JsonNode.Parse(json).AsObject(); }
        public override string ToString() => node.ToJsonString();
    }
}
