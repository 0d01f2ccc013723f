// Stand-in for the Android host: Android.Bluetooth. The adapter's state and the devices that it
// finds come from a settings file (BELLAVEL_BLUETOOTH, default bluetooth.json beside the app):
// {"enabled": true, "allowEnable": true, "devices": [{"name": "...", "address": "..."}]}.
// An RFCOMM socket connects to a listed address only; its streams are a loopback, what the
// app's side writes comes back on its input, and the device stand-in (libpb) works behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        static BluetoothAdapter adapter;
        readonly bool allowEnable;
        readonly List<BluetoothDevice> devices = new List<BluetoothDevice>();
        volatile bool discovering;

        BluetoothAdapter(JsonElement root)
        {
            IsEnabled = !root.TryGetProperty("enabled", out var e) || e.GetBoolean();
            allowEnable = !root.TryGetProperty("allowEnable", out var a) || a.GetBoolean();
            if (root.TryGetProperty("devices", out var list))
                foreach (var d in list.EnumerateArray())
                    devices.Add(new BluetoothDevice(d.TryGetProperty("name", out var n) ? n.GetString() : null, d.GetProperty("address").GetString()));
        }

        internal static string SettingsFile
        {
            get
            {
                string f = Environment.GetEnvironmentVariable("BELLAVEL_BLUETOOTH");
                return string.IsNullOrEmpty(f) ? Path.Combine(AppContext.BaseDirectory, "bluetooth.json") : f;
            }
        }

        // Read once, on first use; the host resets it between runs in one process.
        public static BluetoothAdapter DefaultAdapter
            => adapter ??= new BluetoothAdapter(JsonDocument.Parse(File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : "{}").RootElement);

        internal static void Reset() { adapter = null; }

        public bool IsEnabled { get; private set; }

        // The user's answer to the enable request: yes unless the settings say the user refuses.
        internal bool RequestEnable()
        {
            AndroidHost.Print("Bluetooth enable request: " + (allowEnable ? "allowed" : "refused"));
            if (allowEnable) IsEnabled = true;
            return allowEnable;
        }

        public ICollection<BluetoothDevice> BondedDevices => IsEnabled ? devices.ToList() : new List<BluetoothDevice>();

        /// <summary>
        /// The address is used as given with no format check, unlike Android, which throws
        /// IllegalArgumentException for an invalid Bluetooth address; an address not listed in the
        /// settings gives a device marked unknown, whose socket then fails to connect.
        /// </summary>
        public BluetoothDevice GetRemoteDevice(string address)
            => devices.FirstOrDefault(d => d.Address == address) ?? new BluetoothDevice(null, address) { Unknown = true };

        public bool StartDiscovery()
        {
            if (!IsEnabled) return false;
            discovering = true;
            new Thread(() =>
            {
                var ctx = Application.Context;
                ctx.SendBroadcast(new Intent(ActionDiscoveryStarted));
                foreach (var d in devices)
                {
                    Thread.Sleep(50);
                    if (!discovering) return;
                    ctx.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, d));
                }
                if (discovering) ctx.SendBroadcast(new Intent(ActionDiscoveryFinished));
                discovering = false;
            }) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// Gives true even when the adapter is off, unlike Android, which returns false when the
        /// adapter is not on.
        /// </summary>
        public bool CancelDiscovery()
        {
            bool was = discovering;
            discovering = false;
            if (was) Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            return true;
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string name, string address) { Name = name; Address = address; }
        internal bool Unknown;

        public string Name { get; }
        public string Address { get; }

        /// <summary>
        /// The UUID is ignored here, whereas Android uses it to look up the service's RFCOMM
        /// channel on the remote device.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        Loopback pipe;
        internal BluetoothSocket(BluetoothDevice d) { device = d; }

        public bool IsConnected => pipe != null && !pipe.Closed;
        public Stream InputStream => pipe;
        public Stream OutputStream => pipe;

        public void Connect()
        {
            Thread.Sleep(100);
            // Here a connection fails only when the adapter is off or the address was not listed
            // in the settings, after a fixed 100 ms wait.
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled || device.Unknown)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            pipe = new Loopback();
        }

        public void Close() => pipe?.Close();

        // Bytes written are read back in order; Read blocks until there are some, and throws once
        // the socket is closed.
        sealed class Loopback : Stream
        {
            readonly Queue<byte> bytes = new Queue<byte>();
            internal bool Closed;

            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (bytes)
                {
                    while (bytes.Count == 0 && !Closed) Monitor.Wait(bytes);
                    if (Closed) throw new Java.IO.IOException("socket closed");
                    int n = 0;
                    while (n < count && bytes.Count > 0) buffer[offset + n++] = bytes.Dequeue();
                    return n;
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (bytes)
                {
                    if (Closed) throw new Java.IO.IOException("socket closed");
                    for (int i = 0; i < count; i++) bytes.Enqueue(buffer[offset + i]);
                    Monitor.PulseAll(bytes);
                }
            }

            public override void Close() { lock (bytes) { Closed = true; Monitor.PulseAll(bytes); } }
            public override void Flush() { }
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
