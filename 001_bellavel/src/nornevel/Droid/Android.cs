/*
 * Adapts an Android Bluetooth socket to IPbBtConnection and connects that interface to a native
 * "pb" library. PbBluetoothConnectionAndroid runs a background thread that reads socket bytes into
 * a 64 KiB buffer and raises RecvAvailable, and callers then take bytes from the buffer with recv.
 * PbBluetoothConnectionWrapperAndroid wraps any IPbBtConnection and creates a native connection
 * object with callbacks for send, recv, close and IsEstablished. It forwards each event of the
 * inner connection both to its own subscribers and to the native side. Native code thus pulls data
 * through the callbacks and is notified through the fire functions.
 */
using Android.Bluetooth;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace nornevel.Droid {
    class PbBluetoothConnectionAndroid : IPbBtConnection {
        private BluetoothSocket m_socket;
        private Stream m_input;
        private Stream m_output;
        private Thread m_recvThread;
        /// <summary>
        /// Count of valid bytes at the start of m_readBuffer. The reader thread adds to it and recv
        /// subtracts from it.
        /// </summary>
        private int m_used;
        /// <summary>
        /// Once all 65536 bytes are used, the reader stops reading but keeps raising RecvAvailable
        /// until recv frees space.
        /// </summary>
        private byte[] m_readBuffer = new byte[65536];

        public PbBluetoothConnectionAndroid(BluetoothSocket socket) {
            m_socket = socket;
            m_input = m_socket.InputStream;
            m_output = m_socket.OutputStream;
            // Set before the thread starts because the socket passed in is already connected. This
            // class never raises Connected or SendAvailable.
            IsEstablished = true;
            m_recvThread = new Thread(() => {
                try {
                    while(true) {
                        // Each read appends after the buffered bytes and asks for at most the free
                        // space. For example, with 1000 bytes used it asks for up to 64536.
                        if(m_used < m_readBuffer.Length) {
                            int read = m_input.Read(m_readBuffer, m_used, m_readBuffer.Length - m_used);
                            // 0 is the end of the stream: the remote side closed the connection.
                            if(read == 0) {
                                break;
                            }
                            m_used += read;
                        }
                        // Raised after every successful read, and on every loop pass while the
                        // buffer is full.
                        RecvAvailable?.Invoke(this, EventArgs.Empty);
                    }
                } catch(Exception e) {
                    Trace.WriteLine(e.ToString());
                }
                // The loop ends by an exception or the end of the stream. Disconnected is raised with
                // error 0 before close, so handlers still see IsEstablished as true.
                Disconnected?.Invoke(this, new DisconnectedArgs(0));
                close();
            });
            m_recvThread.Start();
        }

        public bool IsEstablished { get; private set; }

        public event EventHandler RecvAvailable;
        public event EventHandler SendAvailable;
        public event EventHandler Connected;
        public event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Marks the connection as down before closing the streams and the socket. Returns 0 on
        /// success; any exception is logged and gives -1.
        /// </summary>
        public int close() {
            try {
                IsEstablished = false;
                m_input.Close();
                m_output.Close();
                m_socket.Close();
                return 0;
            } catch(Exception e) {
                Trace.WriteLine(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Copies up to length buffered bytes into the memory at data, then shifts the remaining
        /// bytes to the front. With 100 bytes buffered and length 40, it copies 40 bytes, moves
        /// bytes 40 onward to index 0, sets m_used to 60 and returns 40. With length 200 it returns
        /// all 100 bytes and m_used becomes 0. It returns 0 when the buffer is empty.
        /// </summary>
        public int recv(IntPtr data, int length) {
            try {
                int read = length < m_used ? length : m_used;
                Marshal.Copy(m_readBuffer, 0, data, read);
                Array.Copy(m_readBuffer, read, m_readBuffer, 0, m_readBuffer.Length - read);
                m_used -= read;
                return read;
            } catch(Exception e) {
                Trace.WriteLine(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Writes the whole array in one call and returns its full length, or -1 if the write
        /// throws.
        /// </summary>
        public int send(byte[] data) {
            try {
                m_output.Write(data, 0, data.Length);
                return data.Length;
            } catch(Exception e) {
                Trace.WriteLine(e.ToString());
                return -1;
            }
        }
    }

    class PbBluetoothConnectionWrapperAndroid : IPbBtConnection {
        /// <summary>
        /// Signatures of the callbacks handed to the native library. The native send callback
        /// passes a pointer and a length rather than an array.
        /// </summary>
        private delegate int CloseDelegate();
        private delegate bool IsEstablishedDelegate();
        private delegate int RecvDelegate(IntPtr data, int length);
        private delegate int SendDelegate(IntPtr data, int length);

        [DllImport("pb", EntryPoint="pb_btconn_create")]
        private static extern IntPtr pb_btconn_create(SendDelegate sendDelegate, RecvDelegate recvDelegate, CloseDelegate closeDelegate, IsEstablishedDelegate isEstablishedDelegate);
        [DllImport("pb", EntryPoint="pb_btconn_destroy")]
        private static extern void pb_btconn_destroy(IntPtr instance);
        [DllImport("pb", EntryPoint="pb_btconn_fire_recv_available")]
        private static extern void pb_btconn_fire_recv_available(IntPtr instance);
        [DllImport("pb", EntryPoint="pb_btconn_fire_send_available")]
        private static extern void pb_btconn_fire_send_available(IntPtr instance);
        [DllImport("pb", EntryPoint="pb_btconn_fire_connected")]
        private static extern void pb_btconn_fire_connected(IntPtr instance);
        [DllImport("pb", EntryPoint="pb_btconn_fire_disconnected")]
        private static extern void pb_btconn_fire_disconnected(IntPtr instance, int err);

        private IntPtr m_nativeConnection;
        public IntPtr Native { get { return m_nativeConnection; } }
        private IPbBtConnection m_connection;

        /// <summary>
        /// Kept in fields so the callback objects whose Handler values went to pb_btconn_create
        /// live as long as this wrapper.
        /// </summary>
        private PinnedHandler<SendDelegate> sendHandler;
        private PinnedHandler<RecvDelegate> recvHandler;
        private PinnedHandler<CloseDelegate> closeHandler;
        private PinnedHandler<IsEstablishedDelegate> isEstablishedHandler;

        public PbBluetoothConnectionWrapperAndroid(IPbBtConnection conn) {
            m_connection = conn;
            m_connection.Connected += onConnectionConnected;
            m_connection.Disconnected += onConnectionDisconnected;
            m_connection.SendAvailable += onSendAvailable;
            m_connection.RecvAvailable += onRecvAvailable;
            // Copies the native bytes into a managed array so the inner send(byte[]) can be
            // reused.
            sendHandler = new PinnedHandler<SendDelegate>((IntPtr data, int length) => {
                byte[] buf = new byte[length];
                Marshal.Copy(data, buf, 0, length);
                return send(buf);
            });
            recvHandler = new PinnedHandler<RecvDelegate>((IntPtr data, int length) => {
                return recv(data, length);
            });
            closeHandler = new PinnedHandler<CloseDelegate>(() => {
                return close();
            });
            isEstablishedHandler = new PinnedHandler<IsEstablishedDelegate>(() => {
                return IsEstablished;
            });
            // Called last, after all four handlers exist, so every callback passed in is already
            // set.
            m_nativeConnection = pb_btconn_create(sendHandler.Handler, recvHandler.Handler, closeHandler.Handler, isEstablishedHandler.Handler);
        }

        /// <summary>
        /// Each forwarding handler first raises the wrapper's own event with the same arguments,
        /// then notifies the native object.
        /// </summary>
        private void onRecvAvailable(object sender, EventArgs e) {
            RecvAvailable?.Invoke(this, e);
            pb_btconn_fire_recv_available(m_nativeConnection);
        }

        private void onSendAvailable(object sender, EventArgs e) {
            SendAvailable?.Invoke(this, e);
            pb_btconn_fire_send_available(m_nativeConnection);
        }

        private void onConnectionDisconnected(object sender, DisconnectedArgs e) {
            Disconnected?.Invoke(this, e);
            // Passes the inner error code through unchanged; PbBluetoothConnectionAndroid reports
            // 0.
            pb_btconn_fire_disconnected(m_nativeConnection, e.Error);
        }

        private void onConnectionConnected(object sender, EventArgs e) {
            Connected?.Invoke(this, e);
            pb_btconn_fire_connected(m_nativeConnection);
        }

        public bool IsEstablished { get { return m_connection.IsEstablished; } }

        public event EventHandler RecvAvailable;
        public event EventHandler SendAvailable;
        public event EventHandler Connected;
        public event EventHandler<DisconnectedArgs> Disconnected;
        /// <summary>
        /// close, recv and send go straight to the inner connection, so the native callbacks reach
        /// it through these methods.
        /// </summary>
        public int close() { return m_connection.close(); }
        public int recv(IntPtr data, int length) { return m_connection.recv(data, length); }
        public int send(byte[] data) { return m_connection.send(data); }
    }
}
