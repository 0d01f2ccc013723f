/*
 * Implements the Bluetooth interface on Android, reaching the activity through a static set by
 * init, which must be called before any connect or query. Connecting opens an RFCOMM socket on a
 * worker thread. Cached queries list bonded devices; discovery queries register a receiver whose
 * events fill m_result, and the finish event completes a pending TaskCompletionSource with that
 * set. A non-null m_deviceQueryCompletion marks the single query allowed at a time.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Bluetooth;
using Java.Util;

namespace nornevel.Droid
{
	public class PbBluetoothAndroid : IPbBluetooth
	{
		/// <summary>
		/// Static so that init sets it once for all instances; it is null before init and after
		/// uninit.
		/// </summary>
		static IMainActivity s_activity;

		TaskCompletionSource<HashSet<PbBtDevice>> m_deviceQueryCompletion;

		BluetoothAdapter m_adapter = BluetoothAdapter.DefaultAdapter;
		Receiver m_receiver = new Receiver();
		HashSet<PbBtDevice> m_result;

		public static void init(IMainActivity activity)
		{
			s_activity = activity;
		}

		public static void uninit()
		{
			s_activity = null;
		}

		/// <summary>
		/// Enabling Bluetooth is tried first, so a refusal reports BluetoothDisabled rather than
		/// GenericFailure.
		/// </summary>
		async Task<Tuple<IPbBtConnection, BtFailureReason>> IPbBluetooth.connectAsync(string address, string serviceUUID)
		{
			if(!await enableBluetoothAsync())
			{
				return Tuple.Create(default(IPbBtConnection), BtFailureReason.BluetoothDisabled);
			}

			if(m_adapter == null)
			{
				return Tuple.Create(default(IPbBtConnection), BtFailureReason.GenericFailure);
			}

			// Any running scan is stopped before connecting, since discovery slows RFCOMM
			// connection setup.
			m_adapter.CancelDiscovery();
			BluetoothDevice dev = m_adapter.GetRemoteDevice(address);
			if (dev == null)
			{
				return Tuple.Create(default(IPbBtConnection), BtFailureReason.GenericFailure);
			}

			// Connect blocks, so it runs on a thread-pool thread; any exception from creating or
			// connecting closes the socket and maps to GenericFailure.
			return await Task.Run(() =>
				{
					UUID uuid = UUID.FromString(serviceUUID);

					BluetoothSocket socket = null;
					try
					{
						socket = dev.CreateRfcommSocketToServiceRecord(uuid);
						socket.Connect();
					}
					catch (Exception e)
					{
						Trace.WriteLine(e.ToString());
						socket?.Close();

						return Tuple.Create(default(IPbBtConnection), BtFailureReason.GenericFailure);
					}

					return Tuple.Create((IPbBtConnection)new PbBluetoothConnectionAndroid(socket), BtFailureReason.Success);
				});
		}

		public PbBluetoothAndroid()
		{
			m_receiver.DeviceFound += onDeviceFound;
			m_receiver.DiscoveryStarted += onDiscoveryStarted;
			m_receiver.DiscoveryFinished += onDiscoveryFinished;
		}

		void onDeviceFound(object sender, DeviceFoundArgs e)
		{
			m_result?.Add(new PbBtDevice(e.Device.Name, e.Device.Address));
		}

		void onDiscoveryStarted(object sender, EventArgs e)
		{
			// Clearing here keeps only devices from this scan; the null-conditional ignores events
			// when no query is pending.
			m_result?.Clear();
		}

		void onDiscoveryFinished(object sender, EventArgs e)
		{
			// Copies are taken and the fields cleared before SetResult, so a continuation that
			// starts a new query sees no operation in progress.
			var completion = m_deviceQueryCompletion;
			var result = m_result;
			unregisterReceiver();

			m_deviceQueryCompletion = null;
			m_result = null;

			completion?.SetResult(result);
		}

		/// <summary>
		/// One receiver is registered for three actions, and the single UnregisterReceiver call
		/// removes all of them.
		/// </summary>
		void registerReceiver()
		{
			s_activity.RegisterReceiver(m_receiver, new Android.Content.IntentFilter(BluetoothAdapter.ActionDiscoveryStarted));
			s_activity.RegisterReceiver(m_receiver, new Android.Content.IntentFilter(BluetoothAdapter.ActionDiscoveryFinished));
			s_activity.RegisterReceiver(m_receiver, new Android.Content.IntentFilter(BluetoothDevice.ActionFound));
		}

		void unregisterReceiver()
		{
			s_activity.UnregisterReceiver(m_receiver);
		}

		Task<bool> enableBluetoothAsync()
		{
			return s_activity.enableBluetoothAsync();
		}

		Task<bool> askForScanningPermission()
		{
			return s_activity.askForScanningPermission();
		}

		async Task<HashSet<PbBtDevice>> IPbBluetooth.queryBluetoothDevicesAsync(BtDeviceSource source)
		{
			if(s_activity == null)
			{
				Trace.WriteLine("queryBluetoothDevicesAsync: not initialized!");
				return null; // Not initialized
			}

			if (m_deviceQueryCompletion != null)
			{
				Trace.WriteLine("queryBluetoothDevicesAsync: operation in progress!");
				return null; // Operation in progress
			}

			if (!await enableBluetoothAsync())
			{
				Trace.WriteLine("queryBluetoothDevicesAsync: couldn't enable bluetooth!");
				return null;
			}

			if (source == BtDeviceSource.Cached)
			{
				// Query bonded devices directly

				var devices = m_adapter.BondedDevices;
				var result = new HashSet<PbBtDevice>(devices.Count);
				foreach (var dev in devices)
				{
					result.Add(new PbBtDevice(dev.Name, dev.Address));
				}
				return result;
			}
			else
			{
				// Discover devices

				if(!await askForScanningPermission())
				{
					Trace.WriteLine("queryBluetoothDevicesAsync: permission to scan denied!");
					return null;
				}

				// The fields are set before registering and starting discovery so that early
				// events find a set and a completion.
				m_deviceQueryCompletion = new TaskCompletionSource<HashSet<PbBtDevice>>();
				m_result = new HashSet<PbBtDevice>();
				registerReceiver();
				m_adapter.StartDiscovery();

				return await m_deviceQueryCompletion.Task;
			}
		}

		void IPbBluetooth.cancelBluetoothDevicesQuery()
		{
			if(m_adapter == null)
			{
				return;
			}

			m_adapter.CancelDiscovery();
			var completion = m_deviceQueryCompletion;
			m_deviceQueryCompletion = null;
			m_result = null;

			// An awaiting query then returns null, like its other failure results.
			completion?.SetResult(null);
		}
	}
}
