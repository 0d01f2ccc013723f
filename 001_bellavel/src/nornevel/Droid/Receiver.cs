/*
 * Converts Bluetooth discovery broadcasts into three C# events: discovery started, discovery
 * finished, and device found. The device-found event carries the BluetoothDevice inside
 * DeviceFoundArgs. Each handled broadcast is also written to the trace log, and broadcasts with
 * any other action are ignored.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;

namespace nornevel.Droid
{
    /// <summary>
    /// Event payload for DeviceFound; the device is set once in the constructor and cannot be
    /// changed afterwards.
    /// </summary>
    class DeviceFoundArgs : EventArgs
    {
        public BluetoothDevice Device { get; private set; }

        public DeviceFoundArgs(BluetoothDevice device)
        {
            Device = device;
        }
    }

    [BroadcastReceiver(Enabled = true, Exported = true)]
    class Receiver : BroadcastReceiver
    {
        public event EventHandler DiscoveryStarted;
        public event EventHandler DiscoveryFinished;
        public event EventHandler<DeviceFoundArgs> DeviceFound;

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == BluetoothDevice.ActionFound)
            {
                // The as-cast yields null when the extra is missing or is not a BluetoothDevice.
                // Such broadcasts are logged and dropped, so DeviceFound handlers never receive a
                // null Device.
                var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                if (device == null)
                {
                    Trace.WriteLine("PbBluetooth: Received device found event without actual device! Ignoring.");
                    return;
                }
                var name = device.Name;
                var addr = device.Address;

                Trace.WriteLine(String.Format("PbBluetooth: Found {0} {1}", name, addr));
                // The null-conditional call skips raising the event when nobody has subscribed.
                DeviceFound?.Invoke(this, new DeviceFoundArgs(device));
            }
            else if (intent.Action == BluetoothAdapter.ActionDiscoveryFinished)
            {
                Trace.WriteLine("PbBluetooth: Discovery finished!");
                DiscoveryFinished?.Invoke(this, EventArgs.Empty);
            }
            else if (intent.Action == BluetoothAdapter.ActionDiscoveryStarted)
            {
                Trace.WriteLine("PbBluetooth: Discovery started!");
                DiscoveryStarted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
