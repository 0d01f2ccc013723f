using Android.OS;
using Android.Views;
using Android.Widget;

namespace bellavel
{
    /// <summary>
    /// The console of a USB import (MainActivity.ShowUsbConsole passes the system stream filter).
    /// Tabs stay hidden so the user stays on the import's output, and the title names the import.
    /// </summary>
    public class ConsoleUsbFragment : ConsoleFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<TextView>(Resource.Id.title)?.SetText(Resource.String.manage_import);
            return view;
        }

        public override void OnResumeFragment()
        {
            (Activity as MainActivity)?.HideTabs();
        }
    }
}
