/*
 * Exposes the activity services the Bluetooth code needs: enabling Bluetooth, asking for scanning
 * permission, and registering broadcast receivers.
 */
using System.Threading.Tasks;
using Android.Content;

namespace nornevel.Droid
{
    public interface IMainActivity
    {
        Task<bool> enableBluetoothAsync();
        Task<bool> askForScanningPermission();
        Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        void UnregisterReceiver(BroadcastReceiver receiver);
    }
}
