/*
 * Wraps the native "pb" client library for Android and turns its callbacks into .NET events. The
 * static constructor initializes the library once per process and arranges for it to be
 * uninitialized on process exit. Each instance wraps every native callback, creates one native
 * client handle from them, and passes that handle to each request method (connect, set/get value,
 * items, system actions, file transfers). Typed Value arguments pick the matching string, int,
 * binary or invalid native entry point. Incoming native data is copied into managed objects before
 * the matching event is raised.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace nornevel.Droid
{
    public class BellaVelAndroid : IClient
    {
        /// <summary>
        /// The static constructor treats any nonzero return as a failed initialization.
        /// </summary>
        [DllImport("pb", EntryPoint = "pb_init")]
        private static extern int pb_init();

        [DllImport("pb", EntryPoint = "pb_test")]
        public static extern int pb_test();

        [DllImport("pb", EntryPoint = "pb_uninit")]
        private static extern void pb_uninit();

        /// <summary>
        /// The twenty callbacks are positional, and the constructor passes its wrappers in this
        /// exact order, so adding, removing or reordering a parameter here must be mirrored both
        /// there and in the native signature.
        /// </summary>
        [DllImport("pb", EntryPoint = "pb_client_create")]
        private static extern IntPtr pb_client_create(
            OnConnected onConnected,
            OnDisconnected onDisconnected,
            OnStringValueReceived onStringValueReceived,
            OnIntegerValueReceived onIntegerValueReceived,
            OnBinaryValueReceived onBinaryValueReceived,
            OnInvalidValueReceived onInvalidValueReceived,
            OnGenericResponseReceived onGenericResponseReceived,
            OnStdStreamDataReceived onStdStreamDataReceived,
            OnStringValueRequested onStringValueRequested,
            OnStringValueChanged onStringValueChanged,
            OnIntegerValueChanged onIntegerValueChanged,
            OnBinaryValueChanged onBinaryValueChanged,
            OnInvalidValueChanged onInvalidValueChanged,
            OnFileInformationReceived onFileInformationReceived,
            OnStreamDataReceived onStreamDataReceived,
            OnItemDeleted onItemDeleted,
            OnNewControlCreated onNewControl,
            OnControlObjectChanged onControlObjectChanged,
            OnControlValueChanged onControlValueChanged,
            OnControlObjectDeleted onControlObjectDeleted);

        /// <summary>
        /// Called only from the finalizer, with the handle stored by the constructor.
        /// </summary>
        [DllImport("pb", EntryPoint = "pb_client_destroy")]
        private static extern void pb_client_destroy(IntPtr instance);

        /// <summary>
        /// The connection argument is the native pointer exposed by the Android Bluetooth
        /// connection wrapper built in connect.
        /// </summary>
        [DllImport("pb", EntryPoint = "pb_client_connect")]
        private static extern int pb_client_connect(IntPtr instance, IntPtr connection);

        [DllImport("pb", EntryPoint = "pb_client_disconnect")]
        private static extern void pb_client_disconnect(IntPtr instance);

        [DllImport("pb", EntryPoint = "pb_client_is_connected")]
        private static extern bool pb_client_is_connected(IntPtr instance);

        [DllImport("pb", EntryPoint = "pb_client_is_disconnected")]
        private static extern bool pb_client_is_disconnected(IntPtr instance);

        [DllImport("pb", EntryPoint = "pb_client_set_value_string")]
        private static extern int pb_client_set_value_string(IntPtr instance, int valueId, int arg, string value);

        [DllImport("pb", EntryPoint = "pb_client_set_value_int")]
        private static extern int pb_client_set_value_int(IntPtr instance, int valueId, int arg, int value);

        /// <summary>
        /// The value pointer must reference unmanaged memory holding length bytes; the callers here
        /// allocate it with AllocHGlobal and free it once this returns.
        /// </summary>
        [DllImport("pb", EntryPoint = "pb_client_set_value_binary")]
        private static extern int pb_client_set_value_binary(IntPtr instance, int valueId, int arg, IntPtr value, int length);

        [DllImport("pb", EntryPoint = "pb_client_set_value_invalid")]
        private static extern int pb_client_set_value_invalid(IntPtr instance, int valueId, int arg);

        [DllImport("pb", EntryPoint = "pb_client_get_value")]
        private static extern int pb_client_get_value(IntPtr instance, int valueId, int arg);

        [DllImport("pb", EntryPoint = "pb_client_get_value_ex_string")]
        private static extern int pb_client_get_value_ex_string(IntPtr instance, int valueId, string arg);

        [DllImport("pb", EntryPoint = "pb_client_get_value_ex_int")]
        private static extern int pb_client_get_value_ex_int(IntPtr instance, int valueId, int arg);

        [DllImport("pb", EntryPoint = "pb_client_get_value_ex_binary")]
        private static extern int pb_client_get_value_ex_binary(IntPtr instance, int valueId, IntPtr arg, int length);

        [DllImport("pb", EntryPoint = "pb_client_get_value_ex_invalid")]
        private static extern int pb_client_get_value_ex_invalid(IntPtr instance, int valueId);

        [DllImport("pb", EntryPoint = "pb_client_start_item")]
        private static extern int pb_client_start_item(IntPtr instance, int categoryId, int itemId);

        [DllImport("pb", EntryPoint = "pb_client_stop_active_item")]
        private static extern int pb_client_stop_active_item(IntPtr instance);

        [DllImport("pb", EntryPoint = "pb_client_delete_item")]
        private static extern int pb_client_delete_item(IntPtr instance, int categoryId, int itemId);

        [DllImport("pb", EntryPoint = "pb_client_exec_system_action_string")]
        private static extern int pb_client_exec_system_action_string(IntPtr instance, int action, string arg);

        [DllImport("pb", EntryPoint = "pb_client_exec_system_action_int")]
        private static extern int pb_client_exec_system_action_int(IntPtr instance, int action, int arg);

        [DllImport("pb", EntryPoint = "pb_client_exec_system_action_binary")]
        private static extern int pb_client_exec_system_action_binary(IntPtr instance, int action, IntPtr arg, int length);

        [DllImport("pb", EntryPoint = "pb_client_exec_system_action_invalid")]
        private static extern int pb_client_exec_system_action_invalid(IntPtr instance, int action);

        [DllImport("pb", EntryPoint = "pb_client_get_file_information")]
        private static extern int pb_client_get_file_information(IntPtr instance, string path);

        [DllImport("pb", EntryPoint = "pb_client_start_file_download")]
        private static extern int pb_client_start_file_download(IntPtr instance, string path, int startOffset);

        /// <summary>
        /// Each native callback has a private delegate type, a wrapper field that keeps its
        /// instance referenced, and usually a public event raised from it; several native callbacks
        /// can share one event.
        /// </summary>
        delegate void OnConnected(string serverPlatform, string serverVersion, string hardwareVersion, string hardwareSerialNum);
        private PinnedHandler<OnConnected> onConnectedHandler;
        public event EventHandler<ConnectedArgs> Connected;

        delegate void OnDisconnected();
        private PinnedHandler<OnDisconnected> onDisconnectedHandler;
        public event EventHandler Disconnected;

        /// <summary>
        /// The four "Received" callbacks below carry a seqId and result, and all of them raise
        /// ValueResponseReceived, differing only in which Value subclass wraps the payload.
        /// </summary>
        delegate void OnStringValueReceived(int seqId, int valueId, string value, int arg, int result);
        private PinnedHandler<OnStringValueReceived> onStringValueReceivedHandler;

        delegate void OnIntegerValueReceived(int seqId, int valueId, int value, int arg, int result);
        private PinnedHandler<OnIntegerValueReceived> onIntegerValueReceivedHandler;

        delegate void OnBinaryValueReceived(int seqId, int valueId, IntPtr value, int length, int arg, int result);
        private PinnedHandler<OnBinaryValueReceived> onBinaryValueReceivedHandler;

        delegate void OnInvalidValueReceived(int seqId, int valueId, int arg, int result);
        private PinnedHandler<OnInvalidValueReceived> onInvalidValueReceivedHandler;
        /// <summary>
        /// Raised by all four value-received callbacks; subscribers distinguish the payload by its
        /// Value type.
        /// </summary>
        public event EventHandler<ValueResponseArgs> ValueResponseReceived;

        delegate void OnGenericResponseReceived(int seqId, int result);
        private PinnedHandler<OnGenericResponseReceived> onGenericResponseReceivedHandler;
        public event EventHandler<GenericResponseArgs> GenericResponseReceived;

        delegate void OnStdStreamDataReceived(int streamType, IntPtr data, int length);
        private PinnedHandler<OnStdStreamDataReceived> onStdStreamDataReceivedHandler;
        public event EventHandler<StdStreamDataArgs> StdStreamDataReceived;

        /// <summary>
        /// This is the only callback that returns data to native code: the requested string goes
        /// out as an LPStr-marshalled out parameter, and the int is the status handed back.
        /// </summary>
        delegate int OnStringValueRequested([MarshalAs(UnmanagedType.LPStr)] out string value, int seqId, int valueId, int arg);
        /// <summary>
        /// User-supplied handler for string value requests; it is null until setValueRequestHandler
        /// is called, and while null the request callback answers with status 0.
        /// </summary>
        private nornevel.OnStringValueRequested m_stringValueRequestedHandler = null;
        private PinnedHandler<OnStringValueRequested> onStringValueRequestedHandler;

        /// <summary>
        /// The four "Changed" callbacks below carry no seqId or result, and all of them raise
        /// ValueChangedReceived.
        /// </summary>
        delegate void OnStringValueChanged(int valueId, string value, int arg);
        private PinnedHandler<OnStringValueChanged> onStringValueChangedHandler;

        delegate void OnIntegerValueChanged(int valueId, int value, int arg);
        private PinnedHandler<OnIntegerValueChanged> onIntegerValueChangedHandler;

        delegate void OnBinaryValueChanged(int valueId, IntPtr value, int length, int arg);
        private PinnedHandler<OnBinaryValueChanged> onBinaryValueChangedHandler;

        delegate void OnInvalidValueChanged(int valueId, int arg);
        private PinnedHandler<OnInvalidValueChanged> onInvalidValueChangedHandler;
        public event EventHandler<ValueChangedArgs> ValueChangedReceived;

        delegate void OnFileInformationReceived(int seqId, int size);
        private PinnedHandler<OnFileInformationReceived> onFileInformationReceivedHandler;
        public event EventHandler<FileInformationResponseArgs> FileInformationReceived;

        delegate void OnStreamDataReceived(int seqId, int offset, int totalSize, IntPtr data, int length);
        private PinnedHandler<OnStreamDataReceived> onStreamDataReceivedHandler;
        public event EventHandler<StreamDataArgs> StreamDataReceived;

        delegate void OnItemDeleted(int categoryId, int itemId);
        private PinnedHandler<OnItemDeleted> onItemDeletedHandler;
        public event EventHandler<ItemDeletedArgs> ItemDeleted;

        delegate void OnNewControlCreated(int objectId, int rackId, int moduleId);
        private PinnedHandler<OnNewControlCreated> onNewControlCreatedHandler;
        public event EventHandler<NewControlObjectArgs> NewControlObjectCreated;

        delegate void OnControlObjectChanged(int objectId, int rackId, int moduleId);
        private PinnedHandler<OnControlObjectChanged> onControlObjectChangedHandler;
        public event EventHandler<ControlObjectChangedArgs> ControlObjectChanged;

        delegate void OnControlValueChanged(int parameterId, int rackId, int moduleId, string value);
        private PinnedHandler<OnControlValueChanged> onControlValueChangedHandler;
        public event EventHandler<ControlValueChangedArgs> ControlValueChanged;

        delegate void OnControlObjectDeleted(int objectId);
        private PinnedHandler<OnControlObjectDeleted> onControlObjectDeletedHandler;
        public event EventHandler<ControlObjectDeletedArgs> ControlObjectDeleted;

        /// <summary>
        /// Native client handle returned by pb_client_create; every instance method passes it as
        /// the first argument.
        /// </summary>
        IntPtr m_client;
        /// <summary>
        /// Holding the wrapper in a field keeps the object whose Native pointer was given to
        /// pb_client_connect referenced by this client; each connect call replaces it.
        /// </summary>
        PbBluetoothConnectionWrapperAndroid m_connection;

        /// <summary>
        /// Runs once, before the first instance is created or static member used; an exception
        /// thrown here surfaces to callers as a TypeInitializationException, and the type cannot be
        /// used afterwards in that process.
        /// </summary>
        static BellaVelAndroid()
        {
            // The exit hook is attached before pb_init is called, so it is registered even when
            // initialization then throws.
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(BellaVelAndroid_Dtor);

            // initialize library
            int result = pb_init();
            if (result != 0)
                throw new InvalidOperationException(string.Format("libpb initialization failed with {0}!", result));
        }

        /// <summary>
        /// Process-wide teardown matching pb_init; it runs on ProcessExit, not when an individual
        /// client is finalized.
        /// </summary>
        private static void BellaVelAndroid_Dtor(object sender, EventArgs e)
        {
            pb_uninit();
        }

        /// <summary>
        /// Wraps the managed connection so native code can use it, then returns the native connect
        /// result unchanged.
        /// </summary>
        public int connect(IPbBtConnection connection)
        {
            m_connection = new PbBluetoothConnectionWrapperAndroid(connection);
            return pb_client_connect(m_client, m_connection.Native);
        }

        public void disconnect()
        {
            // send disconnect packet
            pb_client_disconnect(m_client);
        }

        /// <summary>
        /// Dispatches on the runtime Value type to the matching native setter; the cast to the
        /// subclass assumes ValueType agrees with the actual object type.
        /// </summary>
        public int setValue(int valueId, int arg, Value value)
        {
            switch (value.ValueType)
            {
                case Value.Type.STRING:
                    return pb_client_set_value_string(m_client, valueId, arg, (value as StringValue).String);

                case Value.Type.INTEGER:
                    return pb_client_set_value_int(m_client, valueId, arg, (value as IntegerValue).Int);

                // Binary data is copied into a freshly allocated unmanaged buffer of exactly
                // data.Length bytes, for example a 3-byte array becomes a 3-byte buffer passed
                // with length 3, and the buffer is freed right after the native call returns.
                case Value.Type.BINARY:
                    {
                        IntPtr ptr;
                        var data = (value as BinaryValue).Binary;
                        ptr = Marshal.AllocHGlobal(data.Length);
                        Marshal.Copy(data, 0, ptr, data.Length);
                        int result = pb_client_set_value_binary(m_client, valueId, arg, ptr, data.Length);
                        Marshal.FreeHGlobal(ptr);
                        return result;
                    }

                // INVALID and any unrecognized type both fall through to the invalid setter, which
                // sends only the id and arg.
                case Value.Type.INVALID:
                default:
                    {
                        return pb_client_set_value_invalid(m_client, valueId, arg);
                    }
            }
        }

        public int getValue(int valueId, int arg)
        {
            return pb_client_get_value(m_client, valueId, arg);
        }

        /// <summary>
        /// Same type dispatch as setValue, but here the Value is the request argument rather than
        /// data to store, and the id is converted from the ValueId enum to its integer value.
        /// </summary>
        public int getValueEx(ValueId valueId, Value arg)
        {
            switch (arg.ValueType)
            {
                case Value.Type.STRING:
                    return pb_client_get_value_ex_string(m_client, (int)valueId, (arg as StringValue).String);

                case Value.Type.INTEGER:
                    return pb_client_get_value_ex_int(m_client, (int)valueId, (arg as IntegerValue).Int);

                // Uses the same allocate, copy, call, free sequence as in setValue; the unmanaged
                // copy exists only for the duration of the native call.
                case Value.Type.BINARY:
                    {
                        IntPtr ptr;
                        var data = (arg as BinaryValue).Binary;
                        ptr = Marshal.AllocHGlobal(data.Length);
                        Marshal.Copy(data, 0, ptr, data.Length);
                        int result = pb_client_get_value_ex_binary(m_client, (int)valueId, ptr, data.Length);
                        Marshal.FreeHGlobal(ptr);
                        return result;
                    }

                // With an INVALID or unrecognized argument type, the request carries only the
                // value id, without any argument.
                case Value.Type.INVALID:
                default:
                    {
                        return pb_client_get_value_ex_invalid(m_client, (int)valueId);
                    }
            }
        }

        /// <summary>
        /// isConnected and isDisconnected are separate native queries and are not computed from
        /// each other here, so both may be false at the same moment.
        /// </summary>
        public bool isConnected()
        {
            return pb_client_is_connected(m_client);
        }

        public bool isDisconnected()
        {
            return pb_client_is_disconnected(m_client);
        }

        public int startItem(int categoryId, int itemId)
        {
            return pb_client_start_item(m_client, categoryId, itemId);
        }

        public int stopActiveItem()
        {
            return pb_client_stop_active_item(m_client);
        }

        public int deleteItem(int categoryId, int itemId)
        {
            return pb_client_delete_item(m_client, categoryId, itemId);
        }

        /// <summary>
        /// Mirrors getValueEx: the argument's Value type picks the native variant, and the action
        /// enum is passed as its integer value.
        /// </summary>
        public int execSystemAction(SystemAction action, Value arg)
        {
            switch (arg.ValueType)
            {
                case Value.Type.STRING:
                    return pb_client_exec_system_action_string(m_client, (int)action, (arg as StringValue).String);

                case Value.Type.INTEGER:
                    return pb_client_exec_system_action_int(m_client, (int)action, (arg as IntegerValue).Int);

                // The binary argument is marshalled into a temporary unmanaged buffer that is
                // released immediately after the call.
                case Value.Type.BINARY:
                    {
                        IntPtr ptr;
                        var data = (arg as BinaryValue).Binary;
                        ptr = Marshal.AllocHGlobal(data.Length);
                        Marshal.Copy(data, 0, ptr, data.Length);
                        int result = pb_client_exec_system_action_binary(m_client, (int)action, ptr, data.Length);
                        Marshal.FreeHGlobal(ptr);
                        return result;
                    }

                case Value.Type.INVALID:
                default:
                    {
                        return pb_client_exec_system_action_invalid(m_client, (int)action);
                    }
            }
        }

        /// <summary>
        /// The file size arrives later through the FileInformationReceived event, whose args carry
        /// the seqId and size from the native callback.
        /// </summary>
        public int getFileInformation(string path)
        {
            return pb_client_get_file_information(m_client, path);
        }

        /// <summary>
        /// Data then arrives in chunks through StreamDataReceived, each chunk carrying its offset
        /// and the total size.
        /// </summary>
        public int startFileDownload(string path, int startOffset)
        {
            // send file download start packet
            return pb_client_start_file_download(m_client, path, startOffset);
        }

        /// <summary>
        /// Every callback is wrapped before pb_client_create is called, because the handle is
        /// created with all twenty wrappers at once; the wrappers live in fields of this object, so
        /// they remain referenced for as long as the instance and its native client exist.
        /// </summary>
        public BellaVelAndroid()
        {
            // Events are raised with ?.Invoke, so callbacks that arrive while no one is subscribed
            // are dropped.
            onConnectedHandler = new PinnedHandler<OnConnected>((serverPlatform, serverVersion, hardwareVersion, hardwareSerialNum) =>
            {
                Connected?.Invoke(this, new ConnectedArgs(serverPlatform, serverVersion, hardwareVersion, hardwareSerialNum));
            });

            onDisconnectedHandler = new PinnedHandler<OnDisconnected>(() =>
            {
                Trace.WriteLine("C# onDisconnected");
                Disconnected?.Invoke(this, EventArgs.Empty);
            });

            onStringValueReceivedHandler = new PinnedHandler<OnStringValueReceived>((seqId, valueId, value, arg, result) =>
            {
                Trace.WriteLine("C# onStringValueReceived");
                ValueResponseReceived?.Invoke(this, new ValueResponseArgs(seqId, valueId, new StringValue(value), arg, result));
            });

            onIntegerValueReceivedHandler = new PinnedHandler<OnIntegerValueReceived>((seqId, valueId, value, arg, result) =>
            {
                Trace.WriteLine("C# onIntegerValueReceived");
                ValueResponseReceived?.Invoke(this, new ValueResponseArgs(seqId, valueId, new IntegerValue(value), arg, result));
            });

            // The native pointer is copied into a new managed array of length bytes before the
            // event fires, so subscribers receive data that no longer depends on the native
            // buffer.
            onBinaryValueReceivedHandler = new PinnedHandler<OnBinaryValueReceived>((seqId, valueId, value, length, arg, result) =>
            {
                Trace.WriteLine("C# onBinaryValueReceived");
                byte[] data = new byte[length];
                Marshal.Copy(value, data, 0, length);

                ValueResponseReceived?.Invoke(this, new ValueResponseArgs(seqId, valueId, new BinaryValue(data), arg, result));
            });

            onInvalidValueReceivedHandler = new PinnedHandler<OnInvalidValueReceived>((seqId, valueId, arg, result) =>
            {
                Trace.WriteLine("C# onInvalidValueReceived");
                // An invalid value is reported as a plain Value instance, with no payload.
                ValueResponseReceived?.Invoke(this, new ValueResponseArgs(seqId, valueId, new Value(), arg, result));
            });

            onGenericResponseReceivedHandler = new PinnedHandler<OnGenericResponseReceived>((seqId, result) =>
            {
                GenericResponseReceived?.Invoke(this, new GenericResponseArgs(seqId, result));
            });

            // Native stream type codes map as 1 to STDOUT, 2 to STDERR, 3 to SYS_STDOUT and 4 to
            // SYS_STDERR; any other code, for example 7, is traced and reported as STREAM_UNKNOWN,
            // and the event is still raised with the data.
            onStdStreamDataReceivedHandler = new PinnedHandler<OnStdStreamDataReceived>((streamType, data, length) =>
            {
                StreamType type = StreamType.STREAM_UNKNOWN;

                switch (streamType)
                {
                    case 1:
                        type = StreamType.STREAM_STDOUT;
                        break;
                    case 2:
                        type = StreamType.STREAM_STDERR;
                        break;
                    case 3:
                        type = StreamType.STREAM_SYS_STDOUT;
                        break;
                    case 4:
                        type = StreamType.STREAM_SYS_STDERR;
                        break;
                    default:
                        Trace.WriteLine(string.Format("onStdStreamDataReceived: Unknown stream type {0}", streamType));
                        break;
                }

                // The bytes are copied regardless of the stream type, so even unknown streams
                // deliver their payload.
                byte[] bytes = new byte[length];
                Marshal.Copy(data, bytes, 0, length);
                StdStreamDataReceived?.Invoke(this, new StdStreamDataArgs(type, bytes));
            });

            // This callback uses a named method rather than a lambda because it must assign an out
            // parameter and return a status to native code.
            onStringValueRequestedHandler = new PinnedHandler<OnStringValueRequested>(StringValueRequestedHandler);

            onStringValueChangedHandler = new PinnedHandler<OnStringValueChanged>((valueId, value, arg) =>
            {
                Trace.WriteLine("C# onStringValueChanged");
                ValueChangedReceived?.Invoke(this, new ValueChangedArgs(valueId, new StringValue(value), arg));
            });

            onIntegerValueChangedHandler = new PinnedHandler<OnIntegerValueChanged>((valueId, value, arg) =>
            {
                Trace.WriteLine("C# onIntegerValueChanged");
                ValueChangedReceived?.Invoke(this, new ValueChangedArgs(valueId, new IntegerValue(value), arg));
            });

            // As with received binary values, the changed data is copied into a managed array of
            // length bytes before the event is raised.
            onBinaryValueChangedHandler = new PinnedHandler<OnBinaryValueChanged>((valueId, value, length, arg) =>
            {
                Trace.WriteLine("C# onBinaryValueChanged");
                byte[] data = new byte[length];
                Marshal.Copy(value, data, 0, length);

                ValueChangedReceived?.Invoke(this, new ValueChangedArgs(valueId, new BinaryValue(data), arg));
            });

            onInvalidValueChangedHandler = new PinnedHandler<OnInvalidValueChanged>((valueId, arg) =>
            {
                Trace.WriteLine("C# onInvalidValueChanged");
                ValueChangedReceived?.Invoke(this, new ValueChangedArgs(valueId, new Value(), arg));
            });

            onFileInformationReceivedHandler = new PinnedHandler<OnFileInformationReceived>((seqId, size) =>
            {
                FileInformationReceived?.Invoke(this, new FileInformationResponseArgs(seqId, size));
            });

            // A chunk whose length is zero yields an empty array and skips the copy, so
            // subscribers always receive a non-null buffer, even when the data pointer is
            // unusable.
            onStreamDataReceivedHandler = new PinnedHandler<OnStreamDataReceived>((seqId, offset, totalSize, data, length) =>
            {
                byte[] buf = new byte[length];
                if (length > 0)
                    Marshal.Copy(data, buf, 0, length);

                StreamDataReceived?.Invoke(this, new StreamDataArgs(seqId, offset, totalSize, buf));
            });

            onItemDeletedHandler = new PinnedHandler<OnItemDeleted>((categoryId, itemId) =>
            {
                ItemDeleted?.Invoke(this, new ItemDeletedArgs(categoryId, itemId));
            });

            onNewControlCreatedHandler = new PinnedHandler<OnNewControlCreated>((objectId, rackId, moduleId) =>
            {
                NewControlObjectCreated?.Invoke(this, new NewControlObjectArgs(objectId, rackId, moduleId));
            });

            onControlObjectChangedHandler = new PinnedHandler<OnControlObjectChanged>((objectId, rackId, moduleId) =>
            {
                ControlObjectChanged?.Invoke(this, new ControlObjectChangedArgs(objectId, rackId, moduleId));
            });

            // The control value arrives as a string and is forwarded unchanged in the event args.
            onControlValueChangedHandler = new PinnedHandler<OnControlValueChanged>((paramId, rackId, moduleId, value) =>
            {
                ControlValueChanged?.Invoke(this, new ControlValueChangedArgs(paramId, rackId, moduleId, value));
            });

            onControlObjectDeletedHandler = new PinnedHandler<OnControlObjectDeleted>((objectId) =>
            {
                ControlObjectDeleted?.Invoke(this, new ControlObjectDeletedArgs(objectId));
            });

            // The returned handle is stored without a check, and every later request method uses
            // it as is.
            m_client = pb_client_create(
                onConnectedHandler.Handler,
                onDisconnectedHandler.Handler,
                onStringValueReceivedHandler.Handler,
                onIntegerValueReceivedHandler.Handler,
                onBinaryValueReceivedHandler.Handler,
                onInvalidValueReceivedHandler.Handler,
                onGenericResponseReceivedHandler.Handler,
                onStdStreamDataReceivedHandler.Handler,
                onStringValueRequestedHandler.Handler,
                onStringValueChangedHandler.Handler,
                onIntegerValueChangedHandler.Handler,
                onBinaryValueChangedHandler.Handler,
                onInvalidValueChangedHandler.Handler,
                onFileInformationReceivedHandler.Handler,
                onStreamDataReceivedHandler.Handler,
                onItemDeletedHandler.Handler,
                onNewControlCreatedHandler.Handler,
                onControlObjectChangedHandler.Handler,
                onControlValueChangedHandler.Handler,
                onControlObjectDeletedHandler.Handler);
        }

        /// <summary>
        /// Frees the native client when the garbage collector finalizes this object; the
        /// library-wide pb_uninit remains tied to process exit.
        /// </summary>
        ~BellaVelAndroid()
        {
            pb_client_destroy(m_client);
        }

        /// <summary>
        /// Replaces any earlier handler; passing null returns string requests to the default status
        /// 0.
        /// </summary>
        public void setValueRequestHandler(nornevel.OnStringValueRequested handler)
        {
            m_stringValueRequestedHandler = handler;
        }

        /// <summary>
        /// The out value is assigned before any branch so the out rule holds on every path, and the
        /// seqId from native code is not forwarded, because the user handler receives only valueId
        /// and arg.
        /// </summary>
        private int StringValueRequestedHandler(out string value, int seqId, int valueId, int arg)
        {
            value = "";
            if (m_stringValueRequestedHandler != null)
                return m_stringValueRequestedHandler(out value, valueId, arg);

            return 0;
        }
    }
}
