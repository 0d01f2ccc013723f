// Stand-in for the Android host: Android.Widget (text views with text-change listeners, images,
// layouts, list views whose adapter rows are built and kept, seek and progress bars).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType { Normal, Spannable, Editable }

        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        Java.Lang.ICharSequence text = new SpannableStringBuilder("");

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Text { get => text.ToString(); set => SetText(new SpannableStringBuilder(value ?? ""), BufferType.Normal); }
        public Java.Lang.ICharSequence TextFormatted => text;
        public string Hint { get; set; }
        public Color TextColor { get; private set; }
        public Typeface Typeface { get; private set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        public void SetText(int resId) => Text = Context.Resources.GetString(resId);
        public void SetText(int resId, BufferType type) => Text = Context.Resources.GetString(resId);
        public void SetText(string value, BufferType type) => Text = value;

        /// <summary>
        /// The buffer type is ignored and the value is stored as given. Android copies it into a
        /// spannable or editable buffer when the type asks for one.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence value, BufferType type)
        {
            var old = text;
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(old, 0, old.Length(), value.Length());
            text = value;
            var editable = value as IEditable ?? new SpannableStringBuilder(value.ToString());
            foreach (var w in watchers.ToArray()) w.OnTextChanged(value, 0, old.Length(), value.Length());
            foreach (var w in watchers.ToArray()) w.AfterTextChanged(editable);
        }

        public void SetTextColor(Color color) { TextColor = color; }
        /// <summary>
        /// The style is dropped here, whereas Android fakes bold or italic when the typeface lacks
        /// them.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; }
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        /// <summary>
        /// Only this constructor makes the field focusable here, whereas Android's EditText is
        /// focusable whichever constructor builds it.
        /// </summary>
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        /// <summary>
        /// Only this constructor makes the button clickable here, whereas in Android its default
        /// style makes it clickable either way.
        /// </summary>
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ImageResource { get; private set; }
        public Bitmap ImageBitmap { get; private set; }
        public Color? ColorFilter { get; private set; }

        public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; }
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResource = 0; }
        public void SetColorFilter(Color color) { ColorFilter = color; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ShowDividers ShowDividers { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        int progress;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Drawable IndeterminateDrawable { get; } = new Drawable();
        /// <summary>
        /// Lowering Max does not clamp a Progress already set here, unlike Android's SetMax.
        /// </summary>
        public int Max { get; set; } = 100;
        public int Progress { get => progress; set => progress = Math.Max(0, Math.Min(Max, value)); }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool IsEnabled(int position) => true;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // The rows the adapter built are the view's children (the host shows them all, numbered).
    public abstract class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        BaseAdapter adapter;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public IReadOnlyList<View> Rows => Children;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= BuildRows;
                adapter = value;
                if (adapter != null) adapter.Changed += BuildRows;
                BuildRows();
            }
        }

        /// <summary>
        /// Every row is built at once with no convertView, so Rows covers the whole adapter.
        /// Android builds only the rows on screen and recycles them.
        /// </summary>
        void BuildRows()
        {
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null || !adapter.IsEnabled(position)) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public abstract class AbsListView : AdapterView
    {
        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int SelectedItemPosition { get; private set; }
        public int LastVisiblePosition => ChildCount - 1;
        public void SetSelection(int position) { SelectedItemPosition = position; }
        /// <summary>
        /// The listener is dropped in this stub, so no scroll callback ever runs. Android keeps it
        /// and calls OnScroll.
        /// </summary>
        public void SetOnScrollListener(IOnScrollListener l) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int DividerHeight { get; set; }
        public void SetFooterDividersEnabled(bool enabled) { }
        public void SetHeaderDividersEnabled(bool enabled) { }
    }
}
