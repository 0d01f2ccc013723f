/*
 * Lists the patch categories and opens a category when a row is tapped. While resumed it listens
 * to Data.CategoriesChanged and pushes each new array into the adapter on the UI thread. On resume
 * it either starts a refresh or shows the categories Data already holds. Pull-to-refresh goes
 * through OnRefresh to the activity's UpdateCategories.
 */
using System;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;

using Newtonsoft.Json.Linq;

namespace bellavel
{
    public class CollectionsFragment : ListFragment
    {
        CollectionsAdapter adapter = null;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnPause()
        {
            base.OnPause();

            MainActivity mainActivity = (MainActivity)Activity;
            if (mainActivity != null)
            {
                // Pairs with the subscription in OnResume, so a paused list stops receiving
                // updates.
                mainActivity.Data.CategoriesChanged -= CategoriesChanged;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            MainActivity mainActivity = (MainActivity)Activity;

            if (mainActivity != null)
            {
                mainActivity.Data.CategoriesChanged += CategoriesChanged;

                if (mainActivity.Data.NeedToUpdateCategories)
                {
                    Refresh();
                }
                else
                {
                    // The adapter exists here because OnCreateView runs before OnResume.
                    adapter.SetCategories(mainActivity.Data.Categories);
                }
            }
        }

        public void InitBigTitle(View item)
        {
            item.FindViewById<TextView>(Resource.Id.title).SetText(Resource.String.SelectAPatch, TextView.BufferType.Normal);
            item.FindViewById<TextView>(Resource.Id.description).SetText(Resource.String.OrSearchBelow, TextView.BufferType.Normal);
            item.FindViewById<ImageView>(Resource.Id.paradoxPower).SetImageResource(Resource.Drawable.paradox_power_small);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity activity = (MainActivity)Activity;
            activity?.HideSpinner();
            View view = inflater.Inflate(Resource.Layout.fragment_collections, container, false);
            InitRefreshViews(inflater, view);

            InitBigTitle(view.FindViewById<View>(Resource.Id.big_title));
            // The collection title bar is hidden on this screen, and the big title takes its
            // place.
            view.FindViewById<View>(Resource.Id.collectionView).Visibility = ViewStates.Gone;

            ListView list = view.FindViewById<ListView>(Resource.Id.list);
            list.ItemClick += ItemClick;
            // GetDimension returns pixels as a float, which is truncated to an int here.
            list.DividerHeight = (int)Resources.GetDimension(Resource.Dimension.ButtonMargin);
            list.SetFooterDividersEnabled(true);
            list.SetHeaderDividersEnabled(true);

            adapter = new CollectionsAdapter(inflater);
            list.Adapter = adapter;

            return view;
        }

        void ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Id is the row position, because the adapter returns the position as the item id.
            Category category = adapter.GetCategory((int)e.Id);
            MainActivity activity = (MainActivity)Activity;
            activity?.ShowCategory(category);
        }

        protected override void OnRefresh(Action onFinish)
        {
            MainActivity activity = (MainActivity)Activity;
            // onFinish is passed to the activity to end the refresh; with no activity attached it
            // is never called.
            activity?.UpdateCategories(onFinish);
        }

        protected void CategoriesChanged(JArray categories)
        {
            // Updates may come from outside the UI thread, so the adapter is changed there. If the
            // fragment is detached, the update is dropped.
            Activity?.RunOnUiThread(() =>
            {
                adapter.SetCategories(categories);
            });
        }
    }
}
