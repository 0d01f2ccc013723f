using System;
using Android.Support.V4.Widget;
using Android.Views;

namespace bellavel
{
    /// <summary>
    /// A list screen with pull to refresh (SwipeRefreshLayout "refresh"); subclasses load their
    /// data in OnRefresh and call onFinish when done, which stops the refresh indicator.
    /// </summary>
    public abstract class ListFragment : BaseFragment
    {
        SwipeRefreshLayout refreshLayout = null;

        protected abstract void OnRefresh(Action onFinish);

        public void InitRefreshViews(LayoutInflater inflater, View view)
        {
            refreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresh);
            if (refreshLayout != null)
            {
                ButtonsCreator.SetRefreshColor(refreshLayout);
                refreshLayout.Refresh += (sender, e) => Refresh();
            }
        }

        /// <summary>
        /// As InitRefreshViews, plus the bottom button "refresh_button" that refreshes too.
        /// </summary>
        public void InitRefreshViewsWithBottomButton(LayoutInflater inflater, View view)
        {
            InitRefreshViews(inflater, view);
            View button = view.FindViewById<View>(Resource.Id.refresh_button);
            if (button != null)
            {
                button.Click += (sender, e) => Refresh();
            }
        }

        /// <summary>
        /// onFinish may come from a background thread, so the indicator is stopped on the UI thread.
        /// </summary>
        public void Refresh()
        {
            if (refreshLayout != null)
                refreshLayout.Refreshing = true;
            OnRefresh(() => Activity?.RunOnUiThread(() =>
            {
                if (refreshLayout != null)
                    refreshLayout.Refreshing = false;
            }));
        }
    }
}
