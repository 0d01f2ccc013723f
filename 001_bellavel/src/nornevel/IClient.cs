/*
 * Declares the contract for a client that works over an IPbBtConnection, plus a small logging
 * interface. Request methods return an int. Replies, value changes, output streams, file data and
 * control-object changes arrive through the events. Before any of this, connect must be given an
 * IPbBtConnection.
 */
using System;

namespace nornevel
{
    public interface IClient
    {
        event EventHandler<ConnectedArgs> Connected;
        event EventHandler             Disconnected;
        event EventHandler<GenericResponseArgs> GenericResponseReceived;
        event EventHandler<ValueResponseArgs> ValueResponseReceived;
        event EventHandler<StdStreamDataArgs> StdStreamDataReceived;
        event EventHandler<ValueChangedArgs> ValueChangedReceived;
        event EventHandler<FileInformationResponseArgs> FileInformationReceived;
        event EventHandler<StreamDataArgs> StreamDataReceived;
        event EventHandler<ItemDeletedArgs> ItemDeleted;
        event EventHandler<NewControlObjectArgs> NewControlObjectCreated;
        event EventHandler<ControlObjectChangedArgs> ControlObjectChanged;
        event EventHandler<ControlValueChangedArgs> ControlValueChanged;
        event EventHandler<ControlObjectDeletedArgs> ControlObjectDeleted;

        /// <summary>
        /// The handler writes the requested string to its out parameter, given a value id and
        /// argument, and returns an int.
        /// </summary>
        void setValueRequestHandler(OnStringValueRequested handler);

        int connect(IPbBtConnection connection);
        void disconnect();
        bool isConnected();
        bool isDisconnected();
        int setValue(int valueId, int arg, Value value);
        int getValue(int valueId, int arg);
        /// <summary>
        /// Unlike getValue, this takes a typed ValueId and a Value argument instead of two ints.
        /// </summary>
        int getValueEx(ValueId valueId, Value arg);
        int startItem(int categoryId, int itemId);
        int stopActiveItem();
        int deleteItem(int categoryId, int itemId);
        int execSystemAction(SystemAction action, Value arg);
        int getFileInformation(string path);
        int startFileDownload(string path, int startOffset);
    }

    /// <summary>
    /// Logging sink with info and debug levels and a sleep hook.
    /// </summary>
    public interface ILog
    {
        void info(string line);
        void debug(string line);
        void sleep(int ms);
    }
}
