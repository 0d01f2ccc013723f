/*
 * Every fragment derived from this class calls the main activity's CooldownInput each time it
 * resumes.
 */
using Android.OS;
using Android.Views;

namespace bellavel
{
    public class BaseFragment : Android.App.Fragment
    {
        public override void OnResume()
        {
            base.OnResume();
            ((MainActivity)Activity)?.CooldownInput();
        }
    }
}
