/*
 * Obtains the Bluetooth adapter when the activity is created and offers two async operations,
 * turning Bluetooth on and getting the scanning permissions. Each one turns an Android callback
 * into a Task through a TaskCompletionSource field. enableBluetoothAsync opens the system enable
 * dialog, and OnActivityResult completes its task. askForScanningPermission requests the
 * permissions, and OnRequestPermissionsResult completes its task; on refusal it shows a snackbar
 * that hidePermissionSnackbar dismisses. Both flows use request code 1 and are told apart by the
 * callback that receives the answer.
 */
using Android;
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Bluetooth;

namespace nornevel.Droid
{
    public class PbBluetoothActivity : AppCompatActivity, IMainActivity
    {
        BluetoothAdapter m_adapter;
        /// <summary>
        /// Pending enable request, non-null only from launching the enable dialog until
        /// OnActivityResult handles its result.
        /// </summary>
        TaskCompletionSource<bool> m_enableBtCompletion;
        internal TaskCompletionSource<bool> m_permissionsCompletion;
        Snackbar m_permissionSnackbar;

        /**
         * Returns whether Bluetooth was successfully enabled.
         */
        public Task<bool> enableBluetoothAsync()
        {
            // Only one enable request may be outstanding; a second call before the result arrives
            // throws instead of replacing the pending task.
            if (m_enableBtCompletion != null)
                throw new InvalidOperationException();
            // m_adapter is assigned in OnCreate, so this also rejects calls made before the
            // activity was created.
            if (m_adapter == null)
                throw new InvalidOperationException();

            if (!m_adapter.IsEnabled) // BT is disabled
            {
                m_enableBtCompletion = new TaskCompletionSource<bool>();

                Intent intent = new Intent(BluetoothAdapter.ActionRequestEnable);
                // Request code 1 is the value OnActivityResult matches to find this request.
                StartActivityForResult(intent, 1);

                return m_enableBtCompletion.Task;
            }
            else // BT is already enabled
            {
                // Returns an already-completed task so callers await both branches the same way.
                TaskCompletionSource<bool> res = new TaskCompletionSource<bool>();
                res.SetResult(true);
                return res.Task;
            }
        }

        protected override void OnActivityResult(
            [GeneratedEnum] int requestCode,
            [GeneratedEnum] Android.App.Result resultCode,
            Android.Content.Intent data
        )
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 1) // Enable BT
            {
                var comp = m_enableBtCompletion;
                // Cleared before SetResult so a continuation that runs synchronously can call
                // enableBluetoothAsync again without hitting the pending-request check.
                m_enableBtCompletion = null;
                // Any result other than Canceled counts as enabled, for example Result.Ok gives
                // true.
                comp.SetResult(resultCode != Result.Canceled);
            }

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            PbBluetoothAndroid.init(this);

            m_adapter = BluetoothAdapter.DefaultAdapter;
        }

        public Task<bool> askForScanningPermission()
        {
            string[] permissions = {
                "android.permission.BLUETOOTH",
                "android.permission.BLUETOOTH_ADMIN",
                "android.permission.ACCESS_COARSE_LOCATION"
            };

            // All three must already be granted to skip the system dialog; one missing grant
            // requests the whole set again.
            Permission coarseLocation = 
                ContextCompat.CheckSelfPermission(this, "android.permission.ACCESS_COARSE_LOCATION");
            Permission bluetooth = 
                ContextCompat.CheckSelfPermission(this, "android.permission.BLUETOOTH");
            Permission bluetoothAdmin =
                ContextCompat.CheckSelfPermission(this, "android.permission.BLUETOOTH_ADMIN");

            if (coarseLocation == Permission.Granted &&
                bluetooth == Permission.Granted &&
                bluetoothAdmin == Permission.Granted)
            {
                TaskCompletionSource<bool> res = new TaskCompletionSource<bool>();
                res.SetResult(true);
                return res.Task;
            }
            else
            {
                m_permissionsCompletion = new TaskCompletionSource<bool>();
                ActivityCompat.RequestPermissions(this, permissions, 1);

                return m_permissionsCompletion.Task;
            }
        }

        public override void OnRequestPermissionsResult(
            int requestCode,
            string[] permissions,
            [GeneratedEnum] Permission[] grantResults
        )
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Without a pending task the callback is ignored, so results for requests not made by
            // askForScanningPermission complete nothing.
            if (requestCode == 1 && m_permissionsCompletion != null)
            {
                // Indexes follow the order of the permissions array passed to RequestPermissions,
                // so index 2 is coarse location. An empty grantResults array yields false.
                bool success = grantResults.Length == 3 &&
                    grantResults[0] == Permission.Granted && 
                    grantResults[1] == Permission.Granted &&
                    grantResults[2] == Permission.Granted;

                // Cleared before SetResult, as in OnActivityResult, so code continuing from the
                // task can start a new request.
                var comp = m_permissionsCompletion;
                m_permissionsCompletion = null;
                comp.SetResult(success);

                if (success)
                {
                    hidePermissionSnackbar();
                }
                else
                {
                    // Anchored to the activity's root content view; the reference is kept so
                    // hidePermissionSnackbar can dismiss it later.
                    Snackbar sb = Snackbar.Make(
                        FindViewById(Android.Resource.Id.Content), 
                        "Permission to access Coarse Location is necessary for scanning for nearby Bluetooth devices.", 
                        Snackbar.LengthLong
                    );
                    m_permissionSnackbar = sb;
                    sb.Show();
                }
            }
        }

        public void hidePermissionSnackbar()
        {
            // With no snackbar stored this does nothing, and clearing the field makes repeated
            // calls no-ops.
            if (m_permissionSnackbar != null) {
                m_permissionSnackbar.Dismiss();
                m_permissionSnackbar = null;
            }
        }

    }
}
