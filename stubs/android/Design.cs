// Stand-in for the Android host: the support libraries' views: Snackbar (the shown one is held in
// Snackbar.Current for the host, short and long ones close after their time), SwipeRefreshLayout, AppCompatSeekBar.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;

        Action<View> action;
        View view;

        public static Snackbar Current { get; private set; }

        public string Text { get; private set; }
        public string ActionText { get; private set; }
        public int Duration { get; private set; }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar { view = view, Text = text, Duration = duration };

        public Snackbar SetAction(string text, Action<View> clicked) { ActionText = text; action = clicked; return this; }
        // Short and long snackbars close by themselves after their time, through the UI queue.
        public void Show()
        {
            Current = this;
            if (Duration != LengthIndefinite) Android.OS.Looper.MainLooper?.Post(Dismiss, Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration, this);
        }

        public void Dismiss() { if (Current == this) Current = null; }

        // The host taps the action button: the action runs and the snackbar closes.
        internal void PerformAction() { Dismiss(); action?.Invoke(view); }
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;
        public bool Refreshing { get; set; }

        public void SetProgressBackgroundColorSchemeColor(int color) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }

        // The host's pull to refresh.
        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatSeekBar : SeekBar
    {
        public AppCompatSeekBar(Context context) : base(context) { }
        public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}
