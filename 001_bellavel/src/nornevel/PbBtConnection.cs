/*
 * Defines the shared types for Bluetooth discovery and the device protocol. These include failure
 * reasons, device sources, system states, stream and object kinds, system actions, value ids,
 * arguments, preset actions and result codes. It also defines the interfaces for finding devices
 * and for opening and using a connection.
 */
using System;
using System.Threading.Tasks;

namespace nornevel
{
    public enum BtFailureReason
    {
        Success,
        GenericFailure,
        BluetoothDisabled,
    }

    public enum BtDeviceSource
    {
        Cached,
        Fresh,
    }

    /// <summary>
    /// The callee writes the value into the out string and returns an int.
    /// </summary>
    public delegate int OnStringValueRequested(out string value, int valueId, int arg);

    public enum SystemStatus
    {
        SYS_STATUS_NORMAL,
        SYS_STATUS_USB_IMPORTING
    }

    public enum StreamType
    {
        STREAM_UNKNOWN,
        STREAM_STDOUT,
        STREAM_STDERR,
        STREAM_SYS_STDOUT,
        STREAM_SYS_STDERR,
    }

    public enum ObjectType
    {
        RACK,
        MODULE,
        PARAMETER,
        PAGE,
    }

    public enum SystemAction
    {
        SYS_ACTION_UNKNOWN,
        SYS_ACTION_RESTART,
        SYS_ACTION_SHUTDOWN,
        SYS_ACTION_USB_IMPORT,
    }
    
    public enum ValueId
    {
        UNKNOWN,
        /// <summary>
        /// Ids count up from 200: VALUE_CATEGORIES is 200, VALUE_CONTROL is 207,
        /// VALUE_MAPPED_CONTROL is 208, and VALUE_IP_ADDRESSES is 211.
        /// </summary>
        VALUE_CATEGORIES = 200,
        VALUE_CATEGORY,
        VALUE_ITEMS,
        VALUE_ITEM,
        VALUE_CURRENT_CATEGORY,
        VALUE_ACTIVE_ITEM,
        VALUE_SYSTEM_STATUS,
        VALUE_CONTROL,
        VALUE_MAPPED_CONTROL,
        VALUE_MIDI_NOTE,
        VALUE_PRESET,
        VALUE_IP_ADDRESSES,

        /// <summary>
        /// These aliases reuse existing numbers; for example, VALUE_PARAMETER_VALUE equals
        /// VALUE_CONTROL, which is 207. A switch cannot list both names, and ToString on a shared
        /// value may return either name.
        /// </summary>
        VALUE_PARAMETER_VALUE = VALUE_CONTROL,
        VALUE_SET_CURRENT_PARAM_ACTIVITY = VALUE_MAPPED_CONTROL,
        VALUE_PARAMETER_MAPPING_ID_CHANGED = VALUE_MAPPED_CONTROL,
        VALUE_SEND_NOTE = VALUE_MIDI_NOTE,
        VALUE_NOTE_CHANGED = VALUE_MIDI_NOTE,
        VALUE_LOAD_SAVE_PRESET = VALUE_PRESET,
    }

    public enum Argument
    {
        PARAMETER_MAPPING_PARAMETER_ID_ARG = 1,
    }

    public enum PresetAction
    {
        LOAD,
        SAVE,
    }

    /// <summary>
    /// Zero means success and every error is negative.
    /// </summary>
    public enum PbResult
    {
        SUCCESS = 0,

        ERR_UNKNOWN = -1,
        ERR_INVALID_ARG = -2,
        ERR_INVALID_STATE = -3,
        ERR_OUT_OF_MEM = -4,
        ERR_NOT_IMPLEMENTED = -5,
        ERR_DISCONNECTED = -6,
        ERR_CONN_RESET = -7,
        ERR_WOULD_BLOCK = -8,
        ERR_ALREADY_EXISTS = -9,
        ERR_CORRUPT = -10,
        ERR_NOT_FOUND = -11,
        ERR_OVERFLOW = -12,
        ERR_NO_ACCESS = -13,
        ERR_VERSION_INCOMPATIBLE = -14
    }

    public interface IPbBluetooth
    {
        /// <summary>
        /// Found devices come back as a HashSet, so duplicates collapse according to PbBtDevice's
        /// equality.
        /// </summary>
        Task<System.Collections.Generic.HashSet<PbBtDevice>> queryBluetoothDevicesAsync(BtDeviceSource source);
        void cancelBluetoothDevicesQuery();
        /// <summary>
        /// The tuple pairs the connection with a BtFailureReason, whose first member is Success.
        /// </summary>
        Task<Tuple<IPbBtConnection, BtFailureReason>> connectAsync(string address, string serviceUUID);
    }

    public interface IPbBtConnection
    {
        bool IsEstablished { get; }

        event EventHandler RecvAvailable;
        event EventHandler SendAvailable;
        event EventHandler Connected;
        event EventHandler<DisconnectedArgs> Disconnected;

        int send(byte[] data);
        /// <summary>
        /// Reads into an unmanaged buffer of the given length.
        /// </summary>
        int recv(IntPtr data, int length);
        int close();
    }
}
