/*
 * Lists the Bluetooth devices found by a fresh query so the user can pick one to connect to.
 * ConnectionsFragment builds the screen: a title row, a row whose close button calls OnBack, and a
 * list backed by a ConnectionsAdapter. It then calls Refresh. OnRefresh runs LoadDevices, which
 * cancels any running query, awaits a fresh one, drops unnamed devices, hands the result to the
 * adapter and then calls onFinish. Tapping a row maps its id back to the adapter's device and asks
 * MainActivity to connect to it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using bellavel.Common;
using nornevel;
using Fragment = Android.Support.V4.App.Fragment;

namespace bellavel
{
    public class ConnectionsFragment : ListFragment
    {
        /// <summary>
        /// Created in OnCreateView; ItemClick and LoadDevices use it, so both rely on the view
        /// having been created first.
        /// </summary>
        private ConnectionsAdapter adapter;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            OnResumeFragment();
        }

        /// <summary>
        /// Hides the activity's tabs every time the fragment resumes.
        /// </summary>
        public void OnResumeFragment()
        {
            (Activity as MainActivity)?.HideTabs();
        }
        public void InitBigTitle(View item)
        {
            item.FindViewById<TextView>(Resource.Id.title).SetText(Resource.String.title_connections);
            // The subtitle is cleared to an empty string, so only the title and the wifi icon
            // show.
            item.FindViewById<TextView>(Resource.Id.subtitle).SetText(string.Empty, TextView.BufferType.Normal);
            item.FindViewById<ImageView>(Resource.Id.icon).SetImageResource(Resource.Drawable.ic_wifi);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            (Activity as MainActivity)?.HideSpinner();

            View view = inflater.Inflate(Resource.Layout.ConnectionFragment, container, false);
            InitRefreshViewsWithBottomButton(inflater, view);

            ListView list = view.FindViewById<ListView>(Resource.Id.list);
            InitBigTitle(view.FindViewById<View>(Resource.Id.item));


            View selectHomeController = view.FindViewById<View>(Resource.Id.item2);
            // This second row keeps only its close button; its title is hidden.
            selectHomeController.FindViewById<TextView>(Resource.Id.title).Visibility = ViewStates.Gone;
            selectHomeController.FindViewById<View>(Resource.Id.close_btn).Click += (a, b) => (Activity as MainActivity)?.OnBack();
            list.ItemClick += ItemClick;
            // GetDimension gives a float in pixels and the cast truncates it, so 2.75 becomes 2.
            list.DividerHeight = (int)Resources.GetDimension(Resource.Dimension.list_divider_height);
            list.SetFooterDividersEnabled(true);
            list.SetHeaderDividersEnabled(true);
            adapter = new ConnectionsAdapter(inflater);
            list.Adapter = adapter;

            Refresh();

            return view;
        }

        private void  ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The row id equals the row position because GetItemId returns the position, so it
            // works directly as an index into the adapter's list.
            PbBtDevice device = adapter.GetDevice((int)e.Id);
            (Activity as MainActivity)?.ConnectTo(device);
        }

        /// <summary>
        /// Keeps only devices whose name is neither null nor empty; a set holding "Lamp" and ""
        /// yields just Lamp. The order follows the HashSet's enumeration.
        /// </summary>
        private List<PbBtDevice> convertToList(HashSet<PbBtDevice> devices)
        {
            List<PbBtDevice> list = new List<PbBtDevice>();
            foreach (PbBtDevice bt in devices)
            {
                if (!string.IsNullOrEmpty(bt.Name))
                    list.Add(bt);
            }
            return list;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it; completion is signalled only
        /// through onFinish.
        /// </summary>
        public async void LoadDevices(Action onFinish)  
        {
            (Activity as MainActivity)?.Bluetooth().cancelBluetoothDevicesQuery();
            HashSet<PbBtDevice> devices = await (Activity as MainActivity)?.Bluetooth().queryBluetoothDevicesAsync(BtDeviceSource.Fresh);
            // A null result clears the list instead of keeping the previous entries.
            if (devices != null)
                adapter.SetDevices(convertToList(devices));
            else
                adapter.SetDevices(new List<PbBtDevice>());
            // Runs after the adapter has been updated, including when no devices were found.
            onFinish.Invoke();
        }

        protected override void OnRefresh(Action onFinish)
        {
            LoadDevices(onFinish);
        }
    }
    /// <summary>
    /// Holds the current device list and shows each device's ToString as the row title and its
    /// Address as the subtitle. It starts with an empty list.
    /// </summary>
    public class ConnectionsAdapter : BaseAdapter
    {
        LayoutInflater inflater;

        public ConnectionsAdapter(LayoutInflater inflater)
        {
            this.inflater = inflater;
        }

        /// <summary>
        /// Keeps the given list reference and notifies the list view so it redraws with the new
        /// rows.
        /// </summary>
        public void SetDevices(List<PbBtDevice> devices)
        {
            this.devices = devices;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// True only when at least one device is held.
        /// </summary>
        public bool IsEnabled()
        {
            return devices.Count > 0;
        }
        public PbBtDevice GetDevice(int position)
        {
            return devices[position];
        }
        List<PbBtDevice> devices = new List<PbBtDevice>();

        public override int Count
        {
            get { return devices.Count;  }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always returns null; callers read devices through GetDevice instead.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when one is given. Both text fields are set on every call, so
            // a reused row never shows another device's data.
            View view = convertView ?? inflater.Inflate(Resource.Layout.ConnectionItem, parent, false);

            TextView text = view.FindViewById<TextView>(Resource.Id.title);
            PbBtDevice device = devices[position];
            text.SetText(device.ToString(), TextView.BufferType.Normal);

            view.FindViewById<TextView>(Resource.Id.subtitle).SetText(device.Address, TextView.BufferType.Normal);
            return view;
        }
    }
}
