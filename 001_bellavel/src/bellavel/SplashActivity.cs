/*
 * Launcher activity that shows the splash theme, opens MainActivity when started, and finishes
 * itself so it leaves the back stack.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;

namespace bellavel
{
    [Activity(Label = "Pisound", MainLauncher = true, Theme = "@style/SplashTheme")]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Runs once, before the first SplashActivity is used.
        /// </summary>
        static SplashActivity() {
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
