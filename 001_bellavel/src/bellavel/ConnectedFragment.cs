/*
 * Shows the screen for a connected device: a title taken from the device that MainActivity
 * reports, an info text built from the activity's Data, and a column of option rows. Each row
 * passes its string resource id to ItemClick, which calls the matching MainActivity action. While
 * the fragment is resumed it listens to the activity's IPsChanged event and rebuilds the info text
 * on the UI thread. It stops listening in OnPause, so a paused fragment receives no updates.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using nornevel;

namespace bellavel
{
	public class ConnectedFragment : BaseFragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

		}
		/// <summary>
		/// Builds the info text from the controller format filled with server version, hardware
		/// version and serial number, then appends one of three IP sentences. For example, two
		/// addresses separated by a space pick the list wording, one address picks the single
		/// wording, and blank or whitespace IPs pick the "none" wording.
		/// </summary>
		private void UpdateDeviceInfo(View view, Data data)
		{
			// Returns without touching the text when the view or the data is missing, so the
			// earlier text stays.
			if (view == null || data == null)
				return;

			TextView info = view.FindViewById<TextView>(Resource.Id.info_text);

			string text = string.Format(GetString(Resource.String.info_controller), data.ServerVersion, data.HardwareVersion, data.HardwareSerialNum);

			if (!string.IsNullOrWhiteSpace(data.IPs))
			{
				// Trimming first means a trailing space alone does not make a single address count
				// as a list.
				string ips = data.IPs.Trim();
				int list = ips.IndexOf(' ') != -1 ? Resource.String.info_controller_ips_list : Resource.String.info_controller_ips;
				text += string.Format(GetString(list), ips);
			}
			else
			{
				text += GetString(Resource.String.info_controller_ips_none);
			}
			info.Text = text;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			MainActivity activity = Activity as MainActivity;
			View view = inflater.Inflate(Resource.Layout.ConnectedFragment, container, false);
			PbBtDevice device = activity?.DeviceConnectedTo();
			ButtonsCreator.SetTitle(view, device.Name);
			UpdateDeviceInfo(view, activity.Data);
			LinearLayout options = view.FindViewById<LinearLayout>(Resource.Id.options);
			options.ShowDividers = ShowDividers.Middle;

			// Each pair is an icon drawable and a string id. The string id doubles as the click id
			// handed to ItemClick, so the cases there must use these same ids.
			int[][] items =
			{
				new int[] { Resource.Drawable.ic_usb, Resource.String.manage_import },
				new int[] { Resource.Drawable.ic_disconnect, Resource.String.options_disconnect },
				new int[] { Resource.Drawable.ic_http, Resource.String.options_view_documentation},
				new int[] { Resource.Drawable.ic_help, Resource.String.title_help }
			};
			foreach (int[] item in items)
			{
				ButtonsCreator.CreateIconTitleArrow(inflater, item[0], item[1], options, (id) => ItemClick(id));
			}

			return view;
		}

        public override void OnResume()
        {
            base.OnResume();

			MainActivity activity = Activity as MainActivity;
			if (activity != null)
			{
				// Paired with the removal in OnPause, so the handler is attached once for each
				// resume and is not left on the activity.
				activity.IPsChanged += IPsChanged;
			}
		}

        public override void OnPause()
        {
            base.OnPause();
			MainActivity activity = Activity as MainActivity;
			if (activity != null)
			{
				activity.IPsChanged -= IPsChanged;
			}
		}

		private void IPsChanged(string ips)
		{
			// The update is posted to the UI thread so the view is touched there whichever thread
			// raises the event. The ips argument is not used; the text is rebuilt from the
			// activity's current Data.
			Activity.RunOnUiThread(() => 
				UpdateDeviceInfo(View, (Activity as MainActivity)?.Data));
		}

		private void ItemClick(int id)
		{
			// An id that matches no case does nothing.
			switch (id)
			{
				case Resource.String.manage_import:
					(Activity as MainActivity)?.ImportFromUsb();
					break;
				case Resource.String.options_view_documentation:
					(Activity as MainActivity)?.ShowDocumentationPage();
					break;
				case Resource.String.manage_restart:
					(Activity as MainActivity)?.RestartConnection();
					break;
				case Resource.String.options_disconnect:
					(Activity as MainActivity)?.DisconnectConnection();
					break;
				case Resource.String.manage_shutdown:
					(Activity as MainActivity)?.ShutDownConnection();
					break;
				case Resource.String.title_help:
					(Activity as MainActivity)?.ShowAbout();
					break;
			}
		}
	}
}
