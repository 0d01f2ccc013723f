/*
 * Hosts a single fragment frame with a bottom tab bar, connects to a device over Bluetooth, and
 * routes the device's events into the shared Data object, a line-based console buffer and the tab
 * state. OnCreate shows the start screen. ConnectTo and ConnectToAsync then build a fresh Data
 * object, fresh models and a fresh AwaitableClient, subscribe the event handlers, and on success
 * configure image loading, show the tabs and go to HOME. Navigation compares Tab values against
 * currentTab: it pushes one fragment per tab when moving forward and pops to back-stack entries
 * named after tabs when moving back. UpdateTabsFromFragment and OnBackPressed keep the highlighted
 * tab and the screen orientation in line with the top fragment. UI work from client handlers goes
 * through RunOnUiThread, and a disconnect that arrives while paused is queued until OnResume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using nornevel;
using Android.Graphics.Drawables;
using static Android.Graphics.BitmapFactory;
using Android.Support.V7.Widget;
using Com.Crashlytics.Android;
using IO.Fabric.Sdk.Android;
using Square.Picasso;
using Android.Net;
using Java.Net;
using nornevel.Droid;

namespace bellavel
{
    /// <summary>
    /// ConfigurationChanges covers orientation and screen size, so rotation does not recreate the
    /// activity. Fields such as console, queue and currentTab therefore survive the landscape
    /// switch that the controls fragments request.
    /// </summary>
    [Activity(Label = "Pisound",
        MainLauncher = false,
        Theme = "@style/AppTheme",
        ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize))]
    public class MainActivity : PbBluetoothActivity, View.IOnClickListener, View.IOnTouchListener, Picasso.IListener
    {
        /// <summary>
        /// ConnectToAsync replaces this object on every new connection, so state from a previous
        /// device is dropped rather than merged.
        /// </summary>
        internal Data Data { get; private set; } = new Data();
        /// <summary>
        /// Assigned only after a successful connection, when it is built with a downloader that
        /// fetches images through the connected client. Before that it is null.
        /// </summary>
        public static Picasso picasso;

        /// <summary>
        /// Milliseconds for which CooldownInput swallows touches.
        /// </summary>
        const int coolDownTime = 200;
        const bool backAsBrowser = true;
        public const bool backInFirstTabs = true;

        /// <summary>
        /// Bluetooth transport that ConnectToAsync uses to open the raw connection to the device's
        /// address.
        /// </summary>
        private IPbBluetooth bluetooth = new nornevel.Droid.PbBluetoothAndroid();

        /// <summary>
        /// Complete console lines. Each entry holds one line without its newline and keeps the
        /// stream type it came from. The same list instance is passed to ConsoleChanged listeners.
        /// </summary>
        private List<StdStreamDataArgs> console = new List<StdStreamDataArgs>();

        /// <summary>
        /// While true, DispatchTouchEvent consumes every touch before it reaches any view.
        /// </summary>
        bool catchInput = false;
        /// <summary>
        /// View last highlighted by ActivateTab. ChangeActiveTab recolours it back to its normal
        /// state before highlighting another tab.
        /// </summary>
        View lastTab = null;
        SpinnerHelper spinner = new SpinnerHelper();

        /// <summary>
        /// Resource id last passed to the public ChangeActiveTab. TabActiveIconStopped uses it to
        /// decide which refreshed tab keeps the highlight.
        /// </summary>
        int lastTabId = -1;

        /// <summary>
        /// The order of these values is part of the navigation logic. GoToTab compares them and
        /// steps through them with ++, so HOME &lt; COLLECTIONS &lt; ACTIVE &lt; CONSOLE &lt;
        /// CONTROLS is the order in which fragments are stacked. Reordering changes which screens
        /// get pushed.
        /// </summary>
        enum Tab
        {
            UNKNOWN = -1,
            HOME,
            COLLECTIONS,
            ACTIVE,
            CONSOLE,
            CONTROLS,
        };

        /// <summary>
        /// UNKNOWN (-1) before any tab is chosen and again after a disconnect. From UNKNOWN,
        /// GoToTab(COLLECTIONS) finds 1 &gt; -1 and steps t from HOME(0) to COLLECTIONS(1), pushing
        /// a ConnectedFragment and then a CollectionsFragment.
        /// </summary>
        Tab currentTab = Tab.UNKNOWN;

        /// <summary>
        /// Created for each connection in ConnectToAsync. UpdateActivePatch calls into both models,
        /// so it must not run before a connection has been set up.
        /// </summary>
        public RacksModel racksModel = null;
        public PianoModel pianoModel = null;

        /// <summary>
        /// Client for the connected device. It stays null until ConnectToAsync gets a raw
        /// connection, and the public wrappers below either check it or use ?.
        /// </summary>
        private AwaitableClient bellavel = null;
        private PbBtDevice deviceConnectedTo = null;

        public string categoryName;

        /// <summary>
        /// Non-null only between OnPause and OnResume. While set, RunOnlyActive appends actions to
        /// it instead of running them.
        /// </summary>
        private List<Action> queue = null;

        /// <summary>
        /// Holds, for each stream type (keyed by its int value), the trailing text received that no
        /// newline has ended yet.
        /// </summary>
        Dictionary<int, String> lastLine = new Dictionary<int, String>();

        /// <summary>
        /// Single-delegate hooks that fragments assign. This activity invokes them with ?., so an
        /// unassigned hook is simply skipped.
        /// </summary>
        public Action<List<StdStreamDataArgs>> ConsoleChanged = null;
        public Action<int> SystemStatusChanged = null;
        public Action<string> IPsChanged = null;
        public Action<JToken> ActivePatchChanged = null;

        public Action<string> SearchForPatches = null;

        public int CurrentParamsPage = 0;

        public StreamType STREAM_STDOUT { get; private set; }

        /// <summary>
        /// Returns the live list, so callers see later additions and clears.
        /// </summary>
        public List<StdStreamDataArgs> Console()
        {
            return console;
        }

        public IPbBluetooth Bluetooth()
        {
            return bluetooth;
        }

        /// <summary>
        /// True when the active patch uses parameter controls or a MIDI keyboard.
        /// TabActiveIconStopped shows the controls tab only in that case, and the active-item
        /// handler uses it to choose between controls and the patch screen.
        /// </summary>
        public bool HasAnyControls()
        {
            if (Data.ActivePatch != null)
            {
                Patch patch = Data.ActivePatch;
                return patch.UsesParamControlsHint || patch.UsesMidiKeyboard;
            }
            return false;
        }

        /// <summary>
        /// Keyboard and controls flags are read from the active patch. With no active patch, both
        /// HasPiano and HasControls report false.
        /// </summary>
        public bool HasPiano()
        {
            if (Data.ActivePatch != null)
                return ((Patch)Data.ActivePatch).UsesMidiKeyboard;
            return false;
        }

        public bool HasControls()
        {
            if (Data.ActivePatch != null)
                return ((Patch)Data.ActivePatch).UsesParamControlsHint;
            return false;
        }


        /// <summary>
        /// Runs the actions deferred while paused, in the order they were queued, then drops the
        /// queue so later RunOnlyActive calls run immediately.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (queue != null)
            {
                foreach(Action action in queue)
                {
                    action?.Invoke();
                }
                queue.Clear();
            }
            queue = null;
        }

        /// <summary>
        /// Installing an empty queue here makes RunOnlyActive defer work until OnResume, and any
        /// earlier queue is replaced.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            queue = new List<Action>();
        }

        public AwaitableClient BellaVel()
        {
            return bellavel;
        }

        public PbBtDevice DeviceConnectedTo()
        {
            return deviceConnectedTo;
        }

        /// <summary>
        /// Stores the device in default shared preferences under two keys. Apply writes in the
        /// background, and GetRecent reads the same keys back.
        /// </summary>
        private void SaveRecent(PbBtDevice device)
        {
            var edit = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            edit.PutString("device_name", device.Name);
            edit.PutString("device_address", device.Address);
            edit.Apply();
        }

        /// <summary>
        /// Returns a device only when both name and address were saved. If either key is missing,
        /// it returns null.
        /// </summary>
        public PbBtDevice GetRecent()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            String name = prefs.GetString("device_name", null);
            String address = prefs.GetString("device_address", null);
            if (name != null && address != null)
                return new PbBtDevice(name, address);
            return null;
        }

        /// <summary>
        /// Returning true while blocked reports the event as consumed without passing it to the
        /// view hierarchy.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (catchInput) return catchInput;
            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// BlockInput sets the same flag, so a cooldown continuation still pending also clears a
        /// block set after it.
        /// </summary>
        public void CooldownInput()
        {
            catchInput = true;

            // The flag is cleared on a thread-pool continuation after coolDownTime ms (200), which
            // rejects double taps during transitions.
            Task.Delay(coolDownTime).ContinueWith(t => catchInput = false);
        }

        /// <summary>
        /// Has no timeout: touches stay blocked until UnblockInput or a pending CooldownInput
        /// continuation clears the flag.
        /// </summary>
        public void BlockInput()
        {
            catchInput = true;
        }

        public void UnblockInput()
        {
            catchInput = false;
        }

        /// <summary>
        /// Setting Handled stops the managed exception from propagating into the Java side. Only
        /// its stack trace is logged.
        /// </summary>
        private void HandleAndroidException(object sender, RaiseThrowableEventArgs e)
        {
            e.Handled = true;
            Android.Util.Log.Debug("Opa", e.Exception.StackTrace);
        }

        /// <summary>
        /// Only logs the stack trace. This event reports an unhandled exception and cannot stop it.
        /// </summary>
        private static void HandleExceptions(object sender, System.UnhandledExceptionEventArgs e)
        {
            Android.Util.Log.Debug("Opa", ((Exception)e.ExceptionObject).StackTrace);
        }

        /// <summary>
        /// Order matters here. The status bar call needs API 21 (Lollipop), so it is guarded.
        /// Exception hooks go in before crash reporting starts. The layout is set before
        /// StartScreen and InitTabs because both look up views inside it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.SetStatusBarColor(new Color(Resources.GetColor(Resource.Color.TabBarBackground)));
            }

            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;
            AndroidEnvironment.UnhandledExceptionRaiser += HandleAndroidException;
            // Crash-reporting setup sits in a try with an empty catch so that a failure here
            // cannot stop OnCreate. Each launch also reports one Throwable.
            try
            {
                var crashlyticsKit = new Com.Crashlytics.Android.Crashlytics();
                Fabric.With(this, crashlyticsKit);

                Crashlytics.LogException(new Java.Lang.Throwable("opa"));

            }
            catch
            {
            }
            SetContentView(Resource.Layout.Main);
            // Gives the disk cache its directory before any fragment can load images.
            DiskCache.CacheDir = this.ApplicationContext.CacheDir;


            StartScreen();
            InitTabs();
        }

        /// <summary>
        /// Resets navigation to the start screen. The HOME entry and the root entry are popped,
        /// each together with everything above it, and StartFragment is pushed under ROOT_FRAGMENT.
        /// PopBackStack is asynchronous, but both pops are queued ahead of the replace transaction,
        /// so they run first.
        /// </summary>
        public void StartScreen()
        {
            HideTabs();
            FragmentManager.PopBackStack(TabToTag(Tab.HOME), Android.App.PopBackStackFlags.Inclusive);
            FragmentManager.PopBackStack(ROOT_FRAGMENT, Android.App.PopBackStackFlags.Inclusive);
            PushFragment(new StartFragment(), ROOT_FRAGMENT, FragmentTransit.FragmentFade);
        }

        /// <summary>
        /// Back-stack name of the start-screen entry. ConnectToAsync pops it inclusively on
        /// success, which removes the start screen and anything pushed over it.
        /// </summary>
        const string ROOT_FRAGMENT = "root_fragment";

        /// <summary>
        /// Replaces the content of fragment_frame and records the change on the back stack under
        /// the given name, which may be null. Commit is asynchronous, so TopFragment may still
        /// return the previous fragment right after this call.
        /// </summary>
        public void PushFragment(Fragment fragment, string name, FragmentTransit transition)
        {
            FragmentManager.BeginTransaction().
                SetTransition(transition).
                Replace(Resource.Id.fragment_frame, fragment).
                AddToBackStack(name).
                Commit();
        }

        private bool showingTabs = false;
        /// <summary>
        /// Binds title, icon and click handler for each of the five tabs. The console tab is
        /// normalised at once, which greys it out while the console is still empty.
        /// </summary>
        public void InitTabs()
        {
            var layout = FindViewById<ViewGroup>(Resource.Id.tabs_layout);
            SetTab(layout, Resource.Id.home_tab, Resource.String.devices_title, Resource.Drawable.ic_devices);
            SetTab(layout, Resource.Id.collections_tab, Resource.String.collections_title, Resource.Drawable.ic_collections);
            SetTab(layout, Resource.Id.active_tab, Resource.String.patch_title, Resource.Drawable.ic_play);
            SetTab(layout, Resource.Id.console_tab, Resource.String.console_title, Resource.Drawable.ic_console);
            NormalTab(FindViewById(Resource.Id.console_tab));
            SetTab(layout, Resource.Id.action_tab, Resource.String.controls_title, Resource.Drawable.ic_knobs);
        }

        /// <summary>
        /// Tints the tab's title text and icon with the same colour resource.
        /// </summary>
        private void SetTabColor(View view, int color)
        {
            TextView title = view.FindViewById<TextView>(Resource.Id.title);
            ImageView image = view.FindViewById<ImageView>(Resource.Id.image);
            Color colorObj = new Color(Resources.GetColor(color));
            title.SetTextColor(colorObj);
            image.SetColorFilter(colorObj);
        }

        private void ActivateTab(View view)
        {
            SetTabColor(view, Resource.Color.TabBarForegroundActive);
            lastTab = view;
        }

        private void DisableTab(View view)
        {
            SetTabColor(view, Resource.Color.TabBarForegroundDisabled);
        }

        /// <summary>
        /// The patch and controls tabs are disabled until a patch is started, and the console tab
        /// is disabled while no lines exist. Otherwise the tab gets the active colour if it belongs
        /// to currentTab, so normalising the current tab still leaves it highlighted.
        /// </summary>
        private void NormalTab(View view)
        {
            if (view.Id == Resource.Id.active_tab || view.Id == Resource.Id.action_tab)
            {
                if (!Data.ActivePatchStarted)
                {
                    DisableTab(view);
                    return;
                }
            } else if (view.Id == Resource.Id.console_tab && console.Count == 0)
            {
                DisableTab(view);
                return;
            }
            SetTabColor(view, TabToResource(currentTab) == view.Id ? Resource.Color.TabBarForegroundActive : Resource.Color.TabBarForegroundDefault);
        }

        /// <summary>
        /// Shows the tab bar and records both the id and the matching Tab before recolouring. The
        /// private overload's NormalTab call therefore already sees the new currentTab.
        /// </summary>
        public void ChangeActiveTab(int id)
        {
            ShowTabs();
            lastTabId = id;
            currentTab = ResourceToTab(id);
            ChangeActiveTab(FindViewById<View>(id));
        }

        /// <summary>
        /// Resets the previously highlighted tab before highlighting the new one, so at most one
        /// tab is tracked as highlighted.
        /// </summary>
        private void ChangeActiveTab(View view)
        {
            if (lastTab != null) NormalTab(lastTab);
            ActivateTab(view);
        }

        private void TabActiveIcon(bool active)
        {
            TabActiveIconStopped(active);
        }

        public void ShowCollectionsOrPatches()
        {
            GoToTab(Tab.COLLECTIONS);
            ShowTabs();
        }

        /// <summary>
        /// Refreshes the tab bar after the active patch changes. With a started patch, the patch,
        /// console and controls tabs are recoloured, and the controls tab is shown only when
        /// HasAnyControls is true. Without one, a user on the patch tab has the highlight moved to
        /// collections and re-synced with the top fragment; otherwise the patch tab is greyed. In
        /// that case the controls tab is hidden either way.
        /// </summary>
        private void TabActiveIconStopped(bool active)
        {
            View tab;
            if (active)
            {
                tab = FindViewById<View>(Resource.Id.active_tab);
                if (lastTabId == Resource.Id.active_tab)
                    ActivateTab(tab);
                else
                    NormalTab(tab);
                tab = FindViewById<View>(Resource.Id.console_tab);
                if (lastTabId == Resource.Id.console_tab)
                    ActivateTab(tab);
                else
                    NormalTab(tab);
                tab = FindViewById<View>(Resource.Id.action_tab);
                if (HasAnyControls())
                {
                    tab.Visibility = ViewStates.Visible;
                    if (lastTabId == Resource.Id.action_tab)
                        ActivateTab(tab);
                    else
                        NormalTab(tab);
                }
                else
                {
                    tab.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                tab = FindViewById<View>(Resource.Id.active_tab);
                if (currentTab == Tab.ACTIVE)
                {
                    ChangeActiveTab(TabToResource(Tab.COLLECTIONS));
                    UpdateTabsFromFragment(TopFragment());
                }
                else
                {
                    DisableTab(tab);
                }
                tab = FindViewById<View>(Resource.Id.action_tab);
                tab.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The click handler captures this tab's resource id and view, so every click routes
        /// through ClickTab with them.
        /// </summary>
        public View SetTab(View viewGroup, int id, int titleId, int iconId)
        {
            View view = viewGroup.FindViewById<View>(id);
            view.FindViewById<TextView>(Resource.Id.title).SetText(titleId);
            view.FindViewById<ImageView>(Resource.Id.image).SetImageResource(iconId);
            view.Click += (object a, EventArgs b) => { ClickTab(id, view); };
            return view;
        }

        /// <summary>
        /// ResourceToTab and TabToResource are inverses for the five tab ids. Anything else maps to
        /// UNKNOWN or -1.
        /// </summary>
        private Tab ResourceToTab(int resourceId)
        {
            switch (resourceId)
            {
                case Resource.Id.home_tab: return Tab.HOME;
                case Resource.Id.collections_tab: return Tab.COLLECTIONS;
                case Resource.Id.active_tab: return Tab.ACTIVE;
                case Resource.Id.console_tab: return Tab.CONSOLE;
                case Resource.Id.action_tab: return Tab.CONTROLS;
                default: return Tab.UNKNOWN;
            }
        }

        /// <summary>
        /// The enum name becomes the back-stack entry name, so Tab.COLLECTIONS becomes
        /// "COLLECTIONS". GoToTab and StartScreen pop entries by this name.
        /// </summary>
        private string TabToTag(Tab tab)
        {
            return tab.ToString();
        }

        /// <summary>
        /// An ActiveFragment that is not IsActive belongs under COLLECTIONS. Knobs and piano
        /// screens both count as CONTROLS.
        /// </summary>
        private Tab FragmentToTab(Fragment frag)
        {
            if (frag is CollectionsFragment || frag is PatchsFragment)
                return Tab.COLLECTIONS;
            if (frag is ActiveFragment)
            {
                if (((ActiveFragment)frag).IsActive == false)
                    return Tab.COLLECTIONS;
                return Tab.ACTIVE;
            }
            if (frag is ConnectedFragment)
                return Tab.HOME;
            if (frag is ConsoleFragment)
                return Tab.CONSOLE;
            if (frag is KnobsFragment || frag is PianoFragment)
                return Tab.CONTROLS;
            return Tab.UNKNOWN;
        }

        private int TabToResource(Tab tab)
        {
            switch (tab)
            {
                case Tab.HOME: return Resource.Id.home_tab;
                case Tab.COLLECTIONS: return Resource.Id.collections_tab;
                case Tab.ACTIVE: return Resource.Id.active_tab;
                case Tab.CONSOLE: return Resource.Id.console_tab;
                case Tab.CONTROLS: return Resource.Id.action_tab;
                default: return -1;
            }
        }

        /// <summary>
        /// Builds the fragment for one tab unless a fragment to reuse is passed in, pushes it under
        /// the tab's tag, and then syncs highlight and orientation. If no fragment can be built,
        /// nothing changes. An unmapped tab returns before any push.
        /// </summary>
        private void InternalGoToTab(Tab tab, Fragment fragmentToReuse = null, FragmentTransit transition = FragmentTransit.FragmentFade)
        {
            Fragment frag = fragmentToReuse;
            int tabResource = TabToResource(tab);
            bool push = true;
            if (frag == null)
            {
                switch (tabResource)
                {
                    case Resource.Id.home_tab:
                        frag = new ConnectedFragment();
                        break;
                    case Resource.Id.collections_tab:
                        frag = new CollectionsFragment();
                        break;
                    // If the top fragment is an ActiveFragment already showing the active patch's
                    // UID, it is reused without a push, so repeated visits do not stack
                    // duplicates.
                    case Resource.Id.active_tab:
                        if (Data.ActivePatchStarted)
                        {
                            Patch patch = Data.ActivePatch;
                            if (TopFragment() is ActiveFragment && ((ActiveFragment)TopFragment()).PatchUID == patch.UID)
                            {
                                frag = TopFragment();
                                push = false;
                            }
                            else
                                frag = CreateActive(patch.UID);
                        }
                        else
                            frag = CreateActive(null);
                        break;
                    case Resource.Id.console_tab:
                        if (console.Count > 0)
                        {
                            Bundle arguments = new Bundle();
                            frag = new ConsoleFragment();
                            // The tab console shows only the patch's stdout and stderr. The USB
                            // console uses the system streams instead.
                            arguments.PutIntArray(ConsoleFragment.FilterParam, new int[] { (int)StreamType.STREAM_STDOUT, (int)StreamType.STREAM_STDERR });
                            frag.Arguments = arguments;
                        }
                        break;
                    case Resource.Id.action_tab:
                        if (Data.ActivePatchStarted)
                        {
                            Patch patch = Data.ActivePatch;
                            // A keyboard without parameter controls opens the piano. If both flags
                            // are set, or only parameter controls, the knobs screen opens.
                            if (patch.UsesMidiKeyboard && !patch.UsesParamControlsHint)
                                frag = new PianoFragment();
                            else
                                frag = new KnobsFragment();
                        }
                        break;
                    default:
                        push = false;
                        return;
                }
            }
            if (frag == null)
                return;
            if (push)
                PushFragment(frag, TabToTag(tab), transition);
            // Runs even when push is false, so a reused fragment still gets its tab highlighted
            // and its orientation applied.
            ChangeActiveTab(tabResource);
            UpdateTabsFromFragment(frag);
        }

        /// <summary>
        /// Navigates to a tab. The patch and controls tabs need a started patch, and the console
        /// needs lines; otherwise the call returns. Choosing the current tab only backs out of a
        /// sub-screen of collections. Going from the patch tab to collections is a single back
        /// step.
        /// </summary>
        private void GoToTab(Tab tab)
        {
            if (!Data.ActivePatchStarted)
            {
                if (tab == Tab.ACTIVE || tab == Tab.CONTROLS)
                    return;
            }
            if (tab == Tab.CONSOLE && console.Count == 0)
                return;
            if (currentTab == tab)
            {
                if (currentTab == Tab.COLLECTIONS && !(TopFragment() is CollectionsFragment))
                {
                    OnBack();
                }
                return;
            }
            if (currentTab == Tab.ACTIVE && tab == Tab.COLLECTIONS)
            {
                OnBack();
                return;
            }
            if (tab == Tab.HOME)
            {
                // Drops the most recent HOME entry and everything above it, then pushes a fresh
                // ConnectedFragment.
                FragmentManager.PopBackStack(TabToTag(tab), Android.App.PopBackStackFlags.Inclusive);
                InternalGoToTab(tab);
            }
            else if (tab <= currentTab)
            {
                // Flag 0 keeps the named entry itself, so the top becomes the newest entry tagged
                // with that tab. This can be a PatchsFragment, since ShowCategory and ShowPatch
                // also use the COLLECTIONS tag. For that reason the highlight is derived from the
                // actual top fragment.
                FragmentManager.PopBackStackImmediate(TabToTag(tab), 0);
                ChangeActiveTab(TabToResource(FragmentToTab(TopFragment())));
            }
            else
            {
                if (tab == Tab.CONTROLS)
                {
                    InternalGoToTab(tab);
                }
                else
                {
                    // Pushes one fragment per step. Going from HOME(0) to CONSOLE(3) pushes
                    // COLLECTIONS, ACTIVE and CONSOLE entries in turn, so a later backward move
                    // can pop to any of their tags.
                    for (Tab t = currentTab + 1; t <= tab; t++)
                    {
                        InternalGoToTab(t);
                    }
                }
            }
        }

        /// <summary>
        /// Touches are blocked for the cooldown before navigating, which absorbs a second tap
        /// during the transition.
        /// </summary>
        public void ClickTab(int id, View view)
        {
            CooldownInput();
            Tab tab = ResourceToTab(id);
            if (tab != Tab.UNKNOWN)
                GoToTab(tab);
        }

        public void ShowParams(JToken patch)
        {
            new ParamsFragment(this, patch).Show();
        }

        /// <summary>
        /// Clears the background of the last highlighted tab.
        /// </summary>
        public void OnClick(View view)
        {
            if (lastTab != null)
                lastTab.SetBackgroundDrawable(null);
        }

        public void ShowDevices()
        {
            GoToTab(Tab.HOME);
        }

        public string CollectionsTabName()
        {
            return GetString(Resource.String.collections_title);
        }

        public void ShowCollections()
        {
            GoToTab(Tab.COLLECTIONS);
        }


        /// <summary>
        /// Fetches the active item as JSON. A null reply or JSON that fails to parse both become a
        /// null patch. The models restore their page and octave before Data is updated. On the UI
        /// thread, the caller's action runs first and then the tab bar is refreshed from
        /// ActivePatchStarted.
        /// </summary>
        public async void UpdateActivePatch(Action action)
        {
            string json = await bellavel.getActiveItem();
            JToken activePatch = null;
            try
            {
                if (json != null)
                    activePatch = JObject.Parse(json);
                else
                    activePatch = null;
            }
            catch
            {
                activePatch = null;
            }
            

            racksModel.RestorePage();
            pianoModel.RestoreOctave();

            Data.UpdateActive(activePatch);
            
            RunOnUiThread(() =>
            {
                action?.Invoke();
                TabActiveIcon(Data.ActivePatchStarted);
            });
        }

        /// <summary>
        /// Opens the documentation link from resources with a view intent. The cooldown keeps a
        /// double tap from starting it twice.
        /// </summary>
        public void ShowDocumentationPage()
        {
            CooldownInput();
            Android.Net.Uri uri = Android.Net.Uri.Parse(GetString(Resource.String.documentation_link));
            Intent intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Hides the tabs and pushes the about screen as an unnamed entry, so back returns to the
        /// screen beneath it.
        /// </summary>
        public void ShowAbout()
        {
            RunOnUiThread(() =>
            {
                HideTabs();
                PushFragment(new AboutFragment(), null, FragmentTransit.FragmentFade);
            });
        }

        public void ShowTabs()
        {
            showingTabs = true;
            FindViewById<View>(Resource.Id.tabs_layout).Visibility = ViewStates.Visible;
        }

        public void HideTabs()
        {
            showingTabs = false;
            FindViewById<View>(Resource.Id.tabs_layout).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Rebinds the helper to spinner_layout on every call before showing it, and blocks touches
        /// briefly.
        /// </summary>
        public void ShowSpinner()
        {
            CooldownInput();
            spinner.SetSpinner(FindViewById<View>(Resource.Id.spinner_layout), this);
            spinner.ShowSpinner();
        }

        public void HideSpinner()
        {
            spinner.HideSpinner();
        }

        public bool IsConnected()
        {
            return (bellavel != null && bellavel.isConnected());
        }

        /// <summary>
        /// Keeps the spinner visible from sending the restart action until its reply arrives.
        /// ShutDownConnection works the same way with the shutdown action.
        /// </summary>
        public async void RestartConnection()
        {
            ShowSpinner();
            await bellavel?.execSystemActionAsync(SystemAction.SYS_ACTION_RESTART, new Value());
            HideSpinner();
        }

        /// <summary>
        /// Shows the spinner and asks the client to disconnect. This method does not hide the
        /// spinner.
        /// </summary>
        public void DisconnectConnection()
        {
            ShowSpinner();
            bellavel?.disconnect();
        }

        public async void ShutDownConnection()
        {
            ShowSpinner();
            await bellavel?.execSystemActionAsync(SystemAction.SYS_ACTION_SHUTDOWN, new Value());
            HideSpinner();
        }

        /// <summary>
        /// Pushes the device list only when the scanning permission request succeeds.
        /// </summary>
        public async void ScanConnections()
        {
            if (await askForScanningPermission())
            {
                PushFragment(new ConnectionsFragment(), null, FragmentTransit.FragmentFade);
            }
        }

        /// <summary>
        /// Starts the connection without awaiting it. ConnectToAsync hides the spinner when the
        /// attempt finishes.
        /// </summary>
        public void ConnectTo(PbBtDevice device)
        {
            ShowSpinner();
            ConnectToAsync(device);
        }

        public void ShowCategory(Category category)
        {
            ShowCategory(category.Id, category.Name, null);
        }

        /// <summary>
        /// Opens a patch list for a category under the COLLECTIONS tag. With a search term it first
        /// goes to collections and then pops old entries: with 5 entries, i takes the values 4, 3
        /// and 2, so three pops leave 2 entries. The count is read before the asynchronous pops
        /// run.
        /// </summary>
        public void ShowCategory(int id, string name, string search)
        {
            CooldownInput();
            PatchsFragment fragment = new PatchsFragment();
            Bundle arguments = new Bundle();
            arguments.PutInt("CategoryIdParam", id);
            arguments.PutString("CategoryNameParam", name);
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (search != null)
            {
                GoToTab(Tab.COLLECTIONS);
                int i = FragmentManager.BackStackEntryCount;
                while ((--i) > 1) //Cleanup all from tag "collections" in backstack
                    FragmentManager.PopBackStack();
                arguments.PutString("CategorySearchParam", search);
            }
            fragment.Arguments = arguments;
            PushFragment(fragment, TabToTag(Tab.COLLECTIONS), FragmentTransit.None);
            transaction.Commit();
            UpdateTabsFromFragment(fragment);
        }

        /// <summary>
        /// Records the opened patch. If it is the active patch, the active state is refreshed and
        /// the patch tab is shown. Otherwise an ActiveFragment for its UID is pushed under the
        /// COLLECTIONS tag, so backward tab moves treat it as part of collections.
        /// </summary>
        public void ShowPatch(JToken patch)
        {
            ShowSpinner();
            Data.OpeningPatch(patch);
            Patch patchObj = Data.LastPatchOpened;
            Patch activePatch = Data.ActivePatch;
            if (patchObj.UID == activePatch.UID)
            {
                UpdateActivePatch(null);
                GoToTab(Tab.ACTIVE);
                return;
            }
            PushFragment(CreateActive(patchObj.UID), TabToTag(Tab.COLLECTIONS), FragmentTransit.FragmentFade);
        }

        /// <summary>
        /// A null id creates the fragment with a true flag and no PATCH_ID argument. Otherwise the
        /// UID travels as the PATCH_ID argument. The fragment's state is updated from this activity
        /// before it is returned.
        /// </summary>
        private ActiveFragment CreateActive(int? id)
        {
            ActiveFragment active = new ActiveFragment(id == null);
            if (id != null)
            {
                Bundle args = new Bundle();
                args.PutInt(ActiveFragment.PATCH_ID, (int)id);
                active.Arguments = args;
            }
            active.UpdateState(this);
            return active;
        }

        /// <summary>
        /// The callback runs only when the reply is a ValueResponseArgs. Any other reply is ignored
        /// and the callback is not called.
        /// </summary>
        public async void PullSystemState(Action<int> result)
        {
            var eventArgs = await bellavel.getValueAsync((int)ValueId.VALUE_SYSTEM_STATUS, 0);
            if (eventArgs is ValueResponseArgs)
            {
                int state = ((ValueResponseArgs)eventArgs).Value.GetInt();
                result?.Invoke(state);
            }
        }

        /// <summary>
        /// Wraps a Yes/No dialog in a task: Yes completes it with true and No with false, and each
        /// button also dismisses the dialog.
        /// </summary>
        public Task<bool> AskForConfirmation(string title, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            var tcs = new TaskCompletionSource<bool>();
            builder.SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton("Yes", (dialog, args) => {
                    tcs.SetResult(true);
                    ((IDialogInterface)dialog).Dismiss();
                })
                .SetNegativeButton("No", (dialog, args) => {
                    tcs.SetResult(false);
                    ((IDialogInterface)dialog).Dismiss();
                }).Show();
            return tcs.Task;
        }

        /// <summary>
        /// After confirmation, categories are marked stale and the console is cleared so the USB
        /// console starts empty. The import is started, then the console for the system streams is
        /// shown.
        /// </summary>
        public async void ImportFromUsb()
        {
            CooldownInput();
            if (await AskForConfirmation(GetString(Resource.String.usb_import_title), GetString(Resource.String.usb_import_message)))
            {
                Data.NeedToUpdateCategories = true;
                ClearConsole();
                await bellavel.execSystemActionAsync(SystemAction.SYS_ACTION_USB_IMPORT, new Value());
                ShowUsbConsole();
            }
        }

        /// <summary>
        /// Opens the raw connection with a fixed service identifier. Each attempt then creates new
        /// Data, models and client, so nothing from a previous device carries over. Handlers are
        /// attached before connectAsync, so events raised during the handshake reach them.
        /// </summary>
        public async void ConnectToAsync(PbBtDevice device)
        {
            Tuple<IPbBtConnection, BtFailureReason> result = await bluetooth.connectAsync(device.Address, "d037930c-e691-4e9c-b51b-2e71d016d812");
            if (result == null || result.Item1 == null)
            {
                ShowError(result.Item2);
                HideSpinner();
                return;
            }
            nornevel.IPbBtConnection conn = result.Item1;


            if (conn != null)
            {
                Data = new Data();
                racksModel = new RacksModel(this);
                pianoModel = new PianoModel(this);
                bellavel = new AwaitableClient(new BellaVelAndroid());
                racksModel.AddHandlers(bellavel);
                pianoModel.AddHandlers(bellavel);
                bellavel.Connected += Bellavel_Connected;
                bellavel.Disconnected += Bellavel_Disconnected;
                bellavel.ValueChangedReceived += Bellavel_ValueChangedReceived;
                bellavel.StdStreamDataReceived += Bellavel_StdStreamDataReceived;
                bellavel.ItemDeleted += Bellavel_ItemDeleted;
                bellavel.NewControlObjectCreated += Bellavel_NewControlObjectCreated;
                bellavel.ControlObjectChanged += Bellavel_ControlObjectChanged;
                bellavel.ControlValueChanged += Bellavel_ControlValueChanged;

                PbResult connectResult = await bellavel.connectAsync(conn);

                if (connectResult == PbResult.SUCCESS)
                {
                    ActivityManager ac = this.GetSystemService(Context.ActivityService) as ActivityManager;
                    ActivityManager.MemoryInfo outInfo = new ActivityManager.MemoryInfo();
                    ac.GetMemoryInfo(outInfo);

                    // The memory cache is given a seventh of total device memory in bytes. For
                    // example, 2147483648 / 7 = 306783378 bytes, about 293 MiB.
                    picasso = new Picasso.Builder(this).IndicatorsEnabled(true).LoggingEnabled(true)
                        .MemoryCache(new LruCache((int)(outInfo.TotalMem / 7)))
                        .Downloader(new BluetoothDownloader(this, bellavel)).Listener(this).Build();
                    deviceConnectedTo = device;
                    HideSpinner();
                    UpdateActivePatch(null);
                    // Removes the start-screen entry and anything above it, such as the device
                    // list, before HOME is pushed.
                    FragmentManager.PopBackStack(ROOT_FRAGMENT, Android.App.PopBackStackFlags.Inclusive);
                    ShowTabs();
                    SaveRecent(device);
                    GoToTab(Tab.HOME);
                }
                else
                {
                    HideSpinner();
                    deviceConnectedTo = null;
                }
                // Runs on both outcomes. SUCCESS maps to no message but still dismisses an earlier
                // error snackbar.
                ShowError(connectResult);
            }
        }

        private void Bellavel_ControlValueChanged(object sender, ControlValueChangedArgs e)
        {
            System.Diagnostics.Trace.WriteLine($"Bellavel_ControlValueChanged({e.ToString()})");
        }

        private void Bellavel_ControlObjectChanged(object sender, ControlObjectChangedArgs e)
        {
        }

        private void Bellavel_NewControlObjectCreated(object sender, NewControlObjectArgs e)
        {
        }

        /// <summary>
        /// If the top screen is an ActiveFragment for the deleted patch, it is backed out of on the
        /// UI thread. The UID comes from Data.ToPatchUID and is compared with the fragment's
        /// PATCH_ID argument, and any exception in that check is swallowed. The spinner shown by
        /// DeletePatch is hidden afterwards.
        /// </summary>
        private void Bellavel_ItemDeleted(object sender, ItemDeletedArgs e)
        {
            int itemId = e.ItemId;
            int categoryId = e.CategoryId;

            Fragment fragment = TopFragment();
            if (fragment != null && fragment is ActiveFragment)
            {
                try
                {
                    int patchUID = Data.ToPatchUID(categoryId, itemId);

                    int patchId;

                    patchId = ((ActiveFragment)fragment).Arguments.GetInt(ActiveFragment.PATCH_ID, 0);
                    if (patchUID == patchId)
                        RunOnUiThread(() => OnBackPressed());
                }
                catch
                {
                }

            }

            Data.PatchDeleted(categoryId, itemId);
            RunOnUiThread(() => HideSpinner());
        }

        /// <summary>
        /// Only generic failure and disabled Bluetooth have messages. Any other reason just
        /// dismisses the previous snackbar. Error snackbars stay until OK is tapped or the next
        /// error replaces them.
        /// </summary>
        private void ShowError(BtFailureReason reason)
        {
            String errorMessage = null;
            switch (reason)
            {
                case BtFailureReason.GenericFailure:
                     errorMessage = GetString(Resource.String.bt_reason_failure);
                    break;
                case BtFailureReason.BluetoothDisabled:
                    errorMessage = GetString(Resource.String.bt_reason_disabled);
                    break;
            }
            if(m_lastSnackbar != null)
            {
                m_lastSnackbar.Dismiss();
                m_lastSnackbar = null;
            }
            if (errorMessage != null)
            {
                Android.Support.Design.Widget.Snackbar snackbar = Android.Support.Design.Widget.Snackbar.Make(FindViewById(Android.Resource.Id.Content), errorMessage, Android.Support.Design.Widget.Snackbar.LengthIndefinite);
                snackbar.SetAction(GetString(Android.Resource.String.Ok), (View v) => { });
                snackbar.Show();
                m_lastSnackbar = snackbar;
            }
        }

        /// <summary>
        /// Version incompatibility gets its own message, SUCCESS gets none, and every other result
        /// shows the generic connection failure.
        /// </summary>
        private void ShowError(PbResult result)
        {
            String errorMessage = null;
            switch (result)
            {
                case PbResult.ERR_VERSION_INCOMPATIBLE:
                    errorMessage = GetString(Resource.String.incompatible_version_msg);
                    break;
                case PbResult.SUCCESS:
                    break;
                default:
                    errorMessage = GetString(Resource.String.failed_establish_connection);
                    break;
            }
            
            if(m_lastSnackbar != null)
            {
                m_lastSnackbar.Dismiss();
                m_lastSnackbar = null;
            }
            if (errorMessage != null)
            {
                Android.Support.Design.Widget.Snackbar snackbar = Android.Support.Design.Widget.Snackbar.Make(FindViewById(Android.Resource.Id.Content), errorMessage, Android.Support.Design.Widget.Snackbar.LengthIndefinite);
                snackbar.SetAction(GetString(Android.Resource.String.Ok), (View v) => { });
                snackbar.Show();
                m_lastSnackbar = snackbar;
            }
        }

        /// <summary>
        /// The keys are copied first because assigning through the indexer while enumerating the
        /// dictionary's key collection can invalidate the enumerator. Partial lines are reset to ""
        /// rather than removed.
        /// </summary>
        private void ClearConsole()
        {
            foreach (int key in new List<int>(this.lastLine.Keys))
                this.lastLine[key] = "";
            console.Clear();
        }

        /// <summary>
        /// Decodes each chunk as UTF-8 and prepends the pending text for its stream type, then
        /// emits one console entry per newline. With pending "ab" and chunk "c\nde\nf", it adds
        /// "abc" and "de" and keeps "f" pending. Listeners are notified, and the console tab is
        /// refreshed on the UI thread, which enables it once lines exist.
        /// </summary>
        private void Bellavel_StdStreamDataReceived(object sender, StdStreamDataArgs e)
        {
            if (e == null || e.Data == null) return;
            string data = System.Text.Encoding.UTF8.GetString(e.Data, 0, e.Data.Length);
            int key = (int)e.Type;
            string line = (lastLine.ContainsKey(key) ? lastLine[key] : "") + data;
            int index;
            while ((index = line.IndexOf("\n")) != -1)
            {
                console.Add(new StdStreamDataArgs(e.Type, System.Text.Encoding.UTF8.GetBytes(line.Substring(0, index))));
                line = line.Substring(index + 1);
            }
            lastLine[key] = line;
            ConsoleChanged?.Invoke(console);

            RunOnUiThread(() => NormalTab(FindViewById(Resource.Id.console_tab)));
        }

        /// <summary>
        /// A non-empty active-item value means a patch became active, so the console is cleared.
        /// The callback runs after the refresh. An emptied value backs out of the controls tab. A
        /// patch with controls opens them, and one without controls opens the patch tab. The
        /// spinner shown by StartPatch or StopPatch is hidden here.
        /// </summary>
        private void Bellavel_ValueChangedReceived(object sender, ValueChangedArgs e)
        {
            System.Diagnostics.Trace.WriteLine($"Bellavel_ValueChangedReceived({e.ToString()})");
            if (e.ValueId == (int)ValueId.VALUE_ACTIVE_ITEM)
            {
                if (e.Value != null && !string.IsNullOrEmpty(e.Value.GetString())) 
                {
                    ClearConsole();
                    ConsoleChanged?.Invoke(console);
                }
                UpdateActivePatch(()=> {
                    if(e.Value == null || string.IsNullOrEmpty(e.Value.GetString()))
                    {
                        if (currentTab == Tab.CONTROLS)
                        {
                            OnBack();
                        }
                    }
                    ActivePatchChanged?.Invoke(Data.ActivePatch);
                    if (Data.ActivePatch != null)
                    {
                        if (HasAnyControls())
                            ShowControls();
                        else
                            GoToTab(Tab.ACTIVE);
                    }
                    HideSpinner();
                });

                return;
            }
            else if (e.ValueId == (int)ValueId.VALUE_SYSTEM_STATUS)
            {
                int state = e.Value.GetInt();
                if (1 == state)//boot
                {
                    Data.Clear();
                }
                SystemStatusChanged?.Invoke(state);
                return;
            } else if (e.ValueId == (int)ValueId.VALUE_IP_ADDRESSES)
            {
                string ips = e.Value.GetString();
                Data.UpdateIPs(ips);
                IPsChanged?.Invoke(ips); 
            }
        }

        /// <summary>
        /// Appends a fixed test line under the STREAM_STDOUT property's value and notifies
        /// listeners.
        /// </summary>
        private void AddRandomStringToConsole()
        {
            console.Add(new StdStreamDataArgs(STREAM_STDOUT, System.Text.Encoding.ASCII.GetBytes("Random bla bla")));
            ConsoleChanged?.Invoke(console);
        }

        /// <summary>
        /// Runs the action now, or defers it while the activity is paused so UI changes wait until
        /// OnResume.
        /// </summary>
        void RunOnlyActive(Action action)
        {
            if (queue != null)
            {
                queue.Add(action);
                return;
            }
            action?.Invoke();
        }

        /// <summary>
        /// Console and tab state are reset immediately. Returning to the start screen is deferred
        /// until the activity is resumed.
        /// </summary>
        private void Bellavel_Disconnected(object sender, EventArgs e)
        {
            ClearConsole();
            currentTab = Tab.UNKNOWN;
            RunOnlyActive(() => RunOnUiThread(()=> StartScreen()));
        }

        /// <summary>
        /// Data is filled from the connection arguments first, and then the IP addresses are
        /// requested. Only a ValueResponseArgs reply updates them.
        /// </summary>
        private async void Bellavel_Connected(object sender, ConnectedArgs e)
        {
            ClearConsole();
            Data.Update(e);
            EventArgs eventArgs = await bellavel.getValueAsync((int)ValueId.VALUE_IP_ADDRESSES, 0);
            if (eventArgs is ValueResponseArgs) {
                string ips = ((ValueResponseArgs)eventArgs).Value.GetString();

                Data.UpdateIPs(ips);
            }
        }

        /// <summary>
        /// UID 0 means no patch, so a fragment with UID 0 never counts as open, even when the
        /// active UID is also 0.
        /// </summary>
        public bool ActivePatchOpen(ActiveFragment fragment)
        {
            int i = fragment.PatchUID;
            return (i == Data.ActivePatchUID) && (i != 0);
        }

        /// <summary>
        /// Orientation is set first. Start and device-list screens hide the tabs, and the other
        /// known screens highlight their tab. Knobs and piano screens leave the highlight as it is.
        /// </summary>
        private void UpdateTabsFromFragment(Fragment fragment)
        {
            if (fragment == null)
                return;
            UpdateStateFrom(fragment);
            if (fragment is StartFragment || fragment is ConnectionsFragment)
            {
                HideTabs();
            }
            else if (fragment is ActiveFragment) {
                if (ActivePatchOpen((ActiveFragment)fragment))
                    ChangeActiveTab(Resource.Id.active_tab);
                else
                    ChangeActiveTab(Resource.Id.collections_tab);
            }
            else if (fragment is ConsoleFragment)
                ChangeActiveTab(Resource.Id.console_tab);
            else if (fragment is ConnectedFragment) {
                ChangeActiveTab(Resource.Id.home_tab);
            }
            else if (fragment is PatchsFragment || fragment is CollectionsFragment)
                ChangeActiveTab(Resource.Id.collections_tab);
        }

        /// <summary>
        /// An ActiveFragment stays usable without a started patch only if it is not the patch-tab
        /// kind and is bound to a patch. Knobs and piano screens are never usable without one.
        /// </summary>
        private bool IsFragmentUsableWithoutActivePatch(Fragment fragment)
        {
            if (fragment is ActiveFragment)
            {
                ActiveFragment active = fragment as ActiveFragment;
                return active.ActiveTab == false && active.PatchUID != 0;
            }
            return (!(fragment is KnobsFragment)) && (!(fragment is PianoFragment));
        }
        /// <summary>
        /// An ActiveFragment with UID 0 is not bound to any patch.
        /// </summary>
        private bool IsFragmentInvalid(Fragment fragment)
        {
            return fragment is ActiveFragment && (fragment as ActiveFragment).PatchUID == 0;
        }
        /// <summary>
        /// Two ActiveFragments count as the same screen when they share a UID or either one has UID
        /// 0, so backing out keeps popping past the second one.
        /// </summary>
        private bool ShouldSkipFragment(Fragment a, Fragment b)
        {
            if (a is ActiveFragment && b is ActiveFragment)
            {
                ActiveFragment fa = a as ActiveFragment;
                ActiveFragment fb = b as ActiveFragment;
                return fa.PatchUID == 0 || fb.PatchUID == 0 || fa.PatchUID == fb.PatchUID;
            } return false;
        }

        /// <summary>
        /// The top fragment's IBackHandler may consume the press first. Otherwise entries are
        /// popped one at a time, repeating while the uncovered fragment is unbound, duplicates the
        /// one just left, or needs a patch that is not started. base.OnBackPressed pops
        /// immediately, so TopFragment already returns the uncovered fragment. With one entry left,
        /// the task is moved to the background instead.
        /// </summary>
        public override void OnBackPressed()
        {
            Fragment frag = TopFragment();
            if (frag is IBackHandler)
            {
                IBackHandler handler = frag as IBackHandler;
                if (handler.handleBackPress())
                    return;
            }
            while(true)
            {
                // Captured before the pop so ShouldSkipFragment can compare the screen being left
                // with the one uncovered.
                Fragment current = TopFragment();
                {
                    if (FragmentManager.BackStackEntryCount > 1)
                    {
                        base.OnBackPressed();
                        UpdateTabsFromFragment(TopFragment());
                    }
                    else
                    {
                        MoveTaskToBack(true);
                    }
                }
                if (IsFragmentInvalid(TopFragment()))
                    continue;

                if (ShouldSkipFragment(TopFragment(), current))
                    continue;
                if (!Data.ActivePatchStarted && !IsFragmentUsableWithoutActivePatch(TopFragment()))
                    continue;
                break;
            }
        }

        public void OnBack()
        {
            OnBackPressed();
        }

        /// <summary>
        /// If the reply fails to parse, Data keeps its previous categories. onFinish runs either
        /// way.
        /// </summary>
        public async void UpdateCategories(Action onFinish)
        {
            var json = await bellavel.getCategoriesAsync();
            try
            {
                JArray categories = JArray.Parse(json);

                Data.UpdateCategories(categories);
            }
            catch
            {
            }
            onFinish?.Invoke();
        }

        /// <summary>
        /// Works like UpdateCategories for one category's items. onFinish runs whether or not
        /// parsing succeeded.
        /// </summary>
        public async void UpdatePatches(int category, Action onFinish)
        {
            var json = await bellavel.getItemsAsync(category);
            try
            {
                JArray patches = JArray.Parse(json);
                Data.UpdatePatches(category, patches);
            }
            catch
            {
            }
            onFinish();
        }


        /// <summary>
        /// Shows the system stdout and stderr lines with the tabs hidden, as an unnamed back-stack
        /// entry.
        /// </summary>
        public void ShowUsbConsole()
        {
            HideTabs();
            Bundle arguments = new Bundle();
            ConsoleUsbFragment frag = new ConsoleUsbFragment();
            arguments.PutIntArray(ConsoleFragment.FilterParam, new int[] { (int)StreamType.STREAM_SYS_STDOUT, (int)StreamType.STREAM_SYS_STDERR });
            frag.Arguments = arguments;
            PushFragment(frag, null, FragmentTransit.FragmentFade);
        }

        /// <summary>
        /// Knobs and piano screens force sensor landscape, and every other fragment releases the
        /// orientation.
        /// </summary>
        private void UpdateStateFrom(Fragment fragment)
        {
            if (fragment is PianoFragment || fragment is KnobsFragment)
            {
				RequestedOrientation = ScreenOrientation.SensorLandscape;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Unspecified;
            }
        }

        /// <summary>
        /// When knobs are showing, their entry is popped and the piano is pushed without a
        /// transition, so the swap looks in place. Otherwise the piano fades in over the current
        /// screen.
        /// </summary>
        public void ShowPiano()
        {
			RequestedOrientation = ScreenOrientation.SensorLandscape;
            if (TopFragment() is KnobsFragment)
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                FragmentManager.PopBackStack();
                PushFragment(new PianoFragment(), null, FragmentTransit.None);
                transaction.Commit();
            }
            else
                PushFragment(new PianoFragment(), null, FragmentTransit.FragmentFade);
        }

        /// <summary>
        /// Outside the controls tab, GoToTab picks the right fragment. Inside it, a keyboard-only
        /// patch goes to the piano, and otherwise the piano is swapped for knobs the same way
        /// ShowPiano swaps the other way.
        /// </summary>
        public void ShowControls()
        {
            RequestedOrientation = ScreenOrientation.SensorLandscape;
            if (currentTab != Tab.CONTROLS)
            {
                GoToTab(Tab.CONTROLS);
                return;
            }

            Patch patch = Data.ActivePatch;
            if (patch.UsesMidiKeyboard && !patch.UsesParamControlsHint)
            {
                ShowPiano();
                return;
            }
            if (TopFragment() is PianoFragment)
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                FragmentManager.PopBackStack();
                PushFragment(new KnobsFragment(), null, FragmentTransit.None);
                transaction.Commit();
            }
            else
                PushFragment(new KnobsFragment(), null, FragmentTransit.FragmentFade);
        }

        public void ShowConsole()
        {
            GoToTab(Tab.CONSOLE);
        }

        /// <summary>
        /// Returns the fragment currently in the frame. It can lag behind transactions that have
        /// been committed but not yet executed.
        /// </summary>
        Fragment TopFragment()
        {
            return FragmentManager.FindFragmentById(Resource.Id.fragment_frame);
        }

        /// <summary>
        /// If a patch list is already on top, the search goes to its listener. Otherwise a new list
        /// is opened with the search term.
        /// </summary>
        public void SearchInCategory(int id, string name, string searchFor)
        {
            if (TopFragment() is PatchsFragment)
            {
                SearchForPatches?.Invoke(searchFor);
                return;
            }

            ShowCategory(id, name, searchFor);
        }

        /// <summary>
        /// The single error snackbar currently shown by either ShowError overload.
        /// </summary>
        private Android.Support.Design.Widget.Snackbar m_lastSnackbar = null;

        /// <summary>
        /// After confirmation, the spinner stays up until Bellavel_ItemDeleted hides it.
        /// </summary>
        public async void DeletePatch(int categoryId, int patchId)
        {
            if (bellavel == null) return;
            if (await AskForConfirmation(GetString(Resource.String.delete_item_title), GetString(Resource.String.delete_item_message)))
            {
                ShowSpinner();
                await bellavel.deleteItemAsync(categoryId, patchId);
            }
        }

        /// <summary>
        /// The spinner is hidden when the active-item change arrives in
        /// Bellavel_ValueChangedReceived.
        /// </summary>
        public void StopPatch()
        {
            if (bellavel == null) return;
            ShowSpinner();
            bellavel?.stopActiveItem();
        }

        /// <summary>
        /// The started flag is set before the request so the tabs treat the patch as running. A
        /// non-zero result is an error code shown in a short snackbar. On success, the active-item
        /// change hides the spinner.
        /// </summary>
        public async void StartPatch(int categoryId, int patchId)
        {
            if (bellavel == null) return;
            ShowSpinner();
            Data.ActivePatchStarted = true;
            int res = await bellavel.startItemAsync(categoryId, patchId);
            if (res != 0)
            {
                // Nothing new started: the flag follows the patch that is still active, if any.
                Data.ActivePatchStarted = Data.ActivePatch != null;
                HideSpinner();
                string errorMessage = string.Format(GetString(Resource.String.failed_start_item), res);
                Android.Support.Design.Widget.Snackbar snackbar = Android.Support.Design.Widget.Snackbar.Make(FindViewById(Android.Resource.Id.Content), errorMessage, Android.Support.Design.Widget.Snackbar.LengthShort);
                snackbar.SetAction(GetString(Android.Resource.String.Ok), (View v) => { });
                snackbar.Show();
            }
        }

        /// <summary>
        /// Consumes every touch on any view this listener is attached to.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// Image load failures are only logged.
        /// </summary>
        void Picasso.IListener.OnImageLoadFailed(Picasso p0, Android.Net.Uri p1, Java.Lang.Exception e)
        {
            Android.Util.Log.Debug("Opa", e.StackTrace);
        }
    }
}
