/*
 * Builds the start screen. When MainActivity has a recent device, it shows a layout naming that
 * device with Scan and Connect buttons. Otherwise it shows the plain start layout with only a Scan
 * button. Both paths set up the help button when the layout has one and hide the activity's
 * spinner.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using bellavel.Common;
using nornevel;
using Fragment = Android.Support.V4.App.Fragment;

namespace bellavel
{
	public class StartFragment : BaseFragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}
		public View OnCreateRecent(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.StartFragmentRecent, container, false);

			TextView text = view.FindViewById<TextView>(Resource.Id.text);
			PbBtDevice device = (Activity as MainActivity)?.GetRecent();
			text.SetText(device.ToString(), TextView.BufferType.Normal);
			view.FindViewById<Button>(Resource.Id.scan).Click += (a, b) => (Activity as MainActivity)?.ScanConnections();
			// Connect uses the device read when the view was built, even if the recent device
			// changes later.
			view.FindViewById<Button>(Resource.Id.connect).Click += (a, b) => (Activity as MainActivity)?.ConnectTo(device);
			InitHelpButton(view);
			(Activity as MainActivity)?.HideSpinner();

			return view;
		}
		public void InitHelpButton(View view)
        {
			View help = view.FindViewById<View>(Resource.Id.help);
			// Layouts without a help view skip this setup.
			if (help != null)
            {
				ButtonsCreator.SetTitleIcon(help, Resource.String.title_about, Resource.Drawable.ic_help);
				help.Click += (a, b) => (Activity as MainActivity)?.ShowAbout();
			}
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			MainActivity activity = Activity as MainActivity;
			// GetRecent is called here to choose the layout and again inside OnCreateRecent to get
			// the device.
			if (activity.GetRecent() != null)
				return OnCreateRecent(inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.StartFragment, container, false);
			InitHelpButton(view);
			view.FindViewById<Button>(Resource.Id.scan).Click += (a, b) => (Activity as MainActivity)?.ScanConnections();
			activity?.HideSpinner();

			return view;

		}
	}
}
