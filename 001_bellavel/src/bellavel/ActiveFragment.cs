/*
 * Shows the detail screen for one patch and keeps its play/stop button in step with the patch the
 * activity reports as active. The fragment reads a patch UID from its arguments, resolves it
 * through the activity's Data in UpdateState, and maps the result into the layout with
 * PatchMapper. It subscribes to the activity's ActivePatchChanged only between OnResume and
 * OnPause. When the view exists, each notification re-resolves the patch and rebuilds the button
 * handler. The delete, play and stop handlers read the patch field when clicked, so they act on
 * whichever patch UpdateState chose last.
 */
using System;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Widget;
using Android.Views.InputMethods;

using Newtonsoft.Json.Linq;

namespace bellavel
{
    public class ActiveFragment : BaseFragment
    {
        public static string PATCH_ID = "PATCH_ID";
        public static string CATEGORY_ID = "CATEGORY_ID";

        Patch patch;

        /// <summary>
        /// True only when the resolved patch is the activity's active patch; it decides between the
        /// stop button and the play button.
        /// </summary>
        bool active = false;
        /// <summary>
        /// UID requested by the arguments. 0 means take whatever patch is active or last opened,
        /// and after UpdateState this field holds the resolved patch's UID.
        /// </summary>
        int patchId = 0;

        /// <summary>
        /// The handler attached to the start/stop button, kept so it can be detached before a new
        /// one is attached.
        /// </summary>
        EventHandler start_stop = null;

        public bool ActiveTab = false;

        public int PatchUID
        {
            get
            {
                return patchId;
            }
        }

        public bool IsActive
        {
            get
            {
                return active;
            }
        }

        public ActiveFragment(bool activeTab)
        {
            this.ActiveTab = activeTab;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnPause()
        {
            base.OnPause();
            MainActivity activity = (MainActivity)Activity;
            // Undoes the subscription made in OnResume, so a paused fragment gets no updates.
            activity.ActivePatchChanged -= ActivePatchChanged;
        }

        public override void OnResume()
        {
            base.OnResume();
            MainActivity activity = (MainActivity)Activity;
            activity.ActivePatchChanged += ActivePatchChanged;

            UpdateState();

            if (View != null)
            {
                UpdateStopPauseButton(View, active);
            }
        }

        /// <summary>
        /// The status payload is not used; the state is re-read from the activity's Data. The View
        /// check skips updates that arrive before the view exists or after it is gone.
        /// </summary>
        void ActivePatchChanged(JToken status)
        {
            if (View != null)
            {
                UpdateState();
                UpdateStopPauseButton(View, active);
            }
        }

        /// <summary>
        /// Fills the title bar with the name and wires close to the activity's back handling. The
        /// options button is shown only for patches with MIDI controls, where it opens the
        /// parameter screen for patch.patch.
        /// </summary>
        public void SetTitle(View view, string text, Patch patch)
        {
            View titleBar = view.FindViewById<View>(bellavel.Resource.Id.collectionView);
            titleBar.FindViewById<TextView>(Resource.Id.title).Text = text;
            titleBar.FindViewById<View>(bellavel.Resource.Id.close).Click += (object sender, EventArgs e) =>
            {
                MainActivity activity = (MainActivity)Activity;
                activity?.OnBack();
            };
            titleBar.Visibility = ViewStates.Visible;

            View options = titleBar.FindViewById<View>(Resource.Id.options);
            if (options != null)
            {
                if (patch.HasMidiControls)
                {
                    options.Visibility = ViewStates.Visible;
                    options.Click += (object sender, EventArgs e) =>
                    {
                        MainActivity activity = (MainActivity)Activity;
                        activity?.ShowParams(patch.patch);
                    };
                }
                else
                {
                    options.Visibility = ViewStates.Gone;
                }
            }
        }

        public void UpdateState()
        {
            MainActivity activity = (MainActivity)Activity;
            UpdateState(activity);
        }

        /// <summary>
        /// Resolution order: the active patch wins if it matches patchId or patchId is 0; next
        /// comes the last opened patch under the same test; otherwise the patch looked up by UID is
        /// used, with active false.
        /// </summary>
        public void UpdateState(MainActivity activity)
        {
            // With no activity attached nothing changes, and patch and active keep their previous
            // values.
            if (activity != null)
            {
                Data data = activity.Data;

                patch = data.PatchTokenByUID(patchId);

                Patch activePatch = data.ActivePatch;
                Patch lastOpenedPatch = data.LastPatchOpened;
                if (activePatch.Valid && (activePatch.UID == patchId || patchId == 0))
                {
                    patch = activePatch;
                    active = true;
                }
                else if (lastOpenedPatch.Valid && (lastOpenedPatch.UID == patchId || patchId == 0))
                {
                    active = false;
                    patch = lastOpenedPatch;
                }
                else
                {
                    active = false;
                }

                // Example: patchId 0 with a valid active patch of UID 7 gives patch 7, active true
                // and patchId 7, so later calls keep following patch 7 even after it stops being
                // active.
                patchId = patch.UID;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity activity = (MainActivity)Activity;
            View view = inflater.Inflate(Resource.Layout.fragment_detail, container, false);

            // Must be read before UpdateState, which resolves the patch from this id; missing
            // arguments mean 0.
            patchId = Arguments != null ? Arguments.GetInt(PATCH_ID, 0) : 0;

            UpdateState();
            SetTitle(view, patch.Name, patch);

            View content = view.FindViewById<View>(Resource.Id.content);
            PatchMapper.Map(activity, content, patch);

            activity?.HideSpinner();

            View editCopy = view.FindViewById<View>(Resource.Id.right);
            if (editCopy != null)
            {
                ButtonsCreator.SetTitleIcon(editCopy, Resource.String.Delete, Resource.Drawable.delete);
                editCopy.Click += (object sender, EventArgs e) =>
                {
                    MainActivity mactivity = (MainActivity)Activity;
                    // Deletes by the category and id of the patch field, read at click time.
                    mactivity?.DeletePatch(patch.CategoryId, patch.Id);
                };
            }

            UpdateStopPauseButton(view, active);

            return view;
        }

        void UpdateStopPauseButton(View view, bool active)
        {
            if (view == null)
                return;

            View startStop = view.FindViewById<View>(Resource.Id.left);
            if (startStop != null)
            {
                // Removing the old handler first keeps exactly one handler on the button across
                // repeated calls. On the first call start_stop is null and nothing is removed.
                startStop.Click -= start_stop;

                if (active)
                {
                    ButtonsCreator.SetIcon(startStop, Resource.Drawable.stop);
                    start_stop = (object sender, EventArgs e) =>
                    {
                        MainActivity mainActivity = (MainActivity)Activity;
                        mainActivity?.StopPatch();
                    };
                }
                else
                {
                    ButtonsCreator.SetIcon(startStop, Resource.Drawable.play);
                    start_stop = async (object sender, EventArgs e) =>
                    {
                        // The pattern test also skips the start when the fragment is no longer
                        // attached to a MainActivity.
                        if (Activity is MainActivity mainActivity)
                        {
                            // Short-circuit: a patch that does not require confirmation starts
                            // without showing the dialog; otherwise it starts only if the user
                            // confirms.
                            bool confirmation = !patch.RequiresConfirmation || await mainActivity.AskForConfirmation(Context.GetString(Resource.String.confirmRemote), Context.GetString(Resource.String.confirmRemoteHeader));
                            if (confirmation)
                            {
                                mainActivity.StartPatch(patch.CategoryId, patch.Id);
                            }
                        }
                    };
                }

                startStop.Click += start_stop;
            }
        }
    }
}
