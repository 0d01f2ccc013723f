/*
 * Shows console output lines in a list that follows new output until the user scrolls away, and
 * follows again once they scroll back to the last line. The activity's ConsoleChanged event
 * delivers the full line list, and the adapter keeps only lines whose stream type is in the filter
 * set read from the arguments. New output schedules one snap to the bottom 200 ms later. The
 * scroll listener turns following off on a touch or fling and back on when scrolling stops at the
 * end. The event subscription and scroll listener are set in OnResume and cleared in OnPause.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;

namespace bellavel
{
    public class ConsoleFragment : BaseFragment, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Arguments key for an int array of stream type values to show. Without it the filter
        /// stays empty and the adapter drops every line.
        /// </summary>
        public static string FilterParam = "FilterParam";

        ConsolesAdapter adapter = null;

        /// <summary>
        /// snappedToBottom: follow new output. snapping: a delayed snap is already queued, so bursts
        /// of lines cause one scroll.
        /// </summary>
        bool snappedToBottom = true;
        bool snapping = false;

        Handler snappingHandler = new Handler();
        ListView console = null;
        /// <summary>
        /// A single delegate kept in a field, so the one posted in ConsoleChanged is the same one
        /// OnPause removes.
        /// </summary>
        Action snapToBottomAction;

        /// <summary>
        /// Set while a touch scroll or fling is in progress, so the idle state re-evaluates
        /// following only after a real scroll.
        /// </summary>
        bool scrolling = false;

        HashSet<int> filter = new HashSet<int>();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            OnResumeFragment();

            MainActivity mainActivity = (MainActivity)Activity;
            if (mainActivity != null)
            {
                console = View.FindViewById<ListView>(Resource.Id.listCosole);
                // The listener is set again because OnPause removed it.
                console.SetOnScrollListener(this);
                mainActivity.ConsoleChanged += ConsoleChanged;
                // Loads the whole current output, not just the changes, then jumps to its end.
                adapter.SetList(mainActivity.Console(), filter);
                SnapToBottom(console);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Drops a queued snap so it cannot run against a paused view; the next output queues a
            // new one.
            snappingHandler.RemoveCallbacks(snapToBottomAction);
            snapping = false;

            MainActivity mainActivity = (MainActivity)Activity;

            if (mainActivity != null)
            {
                console = View.FindViewById<ListView>(Resource.Id.listCosole);
                console.SetOnScrollListener(null);
                mainActivity.ConsoleChanged -= ConsoleChanged;
            }
        }

        public virtual void OnResumeFragment()
        {
            MainActivity activity = (MainActivity)Activity;
            // Virtual so subclasses can mark a different tab.
            activity?.ChangeActiveTab(Resource.Id.console_tab);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity activity = (MainActivity)Activity;
            View view = inflater.Inflate(Resource.Layout.consoles_fragment, container, false);

            if (Arguments != null)
            {
                int[] filterArray = Arguments.GetIntArray(FilterParam);
                if (filterArray != null)
                {
                    foreach (int filterValue in filterArray)
                    {
                        filter.Add(filterValue);
                    }
                }
            }

            snapToBottomAction = () =>
            {
                // Clears the queued flag before snapping, so the next output can queue another
                // snap.
                snapping = false;
                SnapToBottom(console);
            };

            TextView tabTitle = view.FindViewById<TextView>(Resource.Id.title);
            Patch patch = activity.Data.ActivePatch;
            // The title shows the active patch's name only when that patch is valid; otherwise the
            // layout's own text stays.
            if (patch.Valid)
            {
                tabTitle.SetText(patch.Name, TextView.BufferType.Normal);
            }

            view.FindViewById<View>(Resource.Id.close).Click += (object sender, EventArgs e) =>
            {
                activity?.OnBack();
            };

            console = view.FindViewById<ListView>(Resource.Id.listCosole);
            console.DividerHeight = 0;
            console.SetOnScrollListener(this);
            adapter = new ConsolesAdapter(inflater);
            console.Adapter = adapter;

            return view;
        }

        public override void OnDestroyView()
        {
            console = null;
            base.OnDestroyView();
        }

        void ConsoleChanged(List<nornevel.StdStreamDataArgs> lines)
        {
            Activity?.RunOnUiThread(() =>
            {
                adapter.SetList(lines, filter);
                // Example: thirty lines arriving within 200 ms queue a single snap, while lines
                // arriving while the user reads older output queue none.
                if (snappedToBottom && !snapping)
                {
                    snapping = true;
                    snappingHandler.PostDelayed(snapToBottomAction, 200);
                }
            });
        }

        void SnapToBottom(AbsListView list)
        {
            Activity?.RunOnUiThread(() =>
            {
                // The list is null once the view is destroyed, as when a snap queued just before
                // is still run.
                list?.SetSelection(adapter.Count);
            });
        }

        /// <summary>
        /// Required by the listener interface; only changes of scroll state matter here.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            switch (scrollState)
            {
                case ScrollState.Idle:
                    if (scrolling)
                    {
                        // Example: with 50 lines, a last visible position of 49 counts as being at
                        // the end, and 30 does not.
                        bool lastVisible = view.LastVisiblePosition >= (view.Adapter.Count - 1);

                        if (snappedToBottom)
                        {
                            if (!lastVisible)
                            {
                                snappedToBottom = false;
                                snapping = false;
                            }
                        }
                        else
                        {
                            if (lastVisible)
                            {
                                // Stopping on the last line turns following back on and snaps at
                                // once rather than waiting for new output.
                                snappedToBottom = true;
                                snapping = false;
                                SnapToBottom(view);
                            }
                        }
                    }
                    scrolling = false;
                    break;
                case ScrollState.TouchScroll:
                case ScrollState.Fling:
                    scrolling = true;
                    // Any user scroll stops following immediately, so output that arrives during
                    // the scroll does not pull the list.
                    snappedToBottom = false;
                    break;
            }
        }
    }
}
