// Stand-in for the Android host: Android.Views (a real view tree with ids, visibility, enabled state,
// click/long-click/touch handlers), Android.Views.InputMethods and Android.Animation.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6 }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;
        MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        /// <summary>
        /// Only the action and coordinates are kept here. The times and meta state are dropped and
        /// every event has one pointer, whereas Android's MotionEvent records them.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(action, x, y);
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        public int ActionIndex => 0;
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        IOnTouchListener touchListener;

        public View(Context context) { Context = context; }
        /// <summary>
        /// This stub reads nothing from attrs or defStyle, whereas Android's View applies
        /// attributes such as id and visibility from them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public ViewGroup Parent { get; internal set; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public bool Pressed { get; set; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool IsFocused { get; internal set; }
        public bool DuplicateParentStateEnabled { get; set; }
        public bool HorizontalFadingEdgeEnabled { get; set; }
        public bool VerticalFadingEdgeEnabled { get; set; }
        public float Alpha { get; set; } = 1;
        public Drawable Background { get; set; }
        public Android.OS.IBinder WindowToken => null;
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;

        public void ClearFocus() { IsFocused = false; }
        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        public void SetBackgroundDrawable(Drawable d) { Background = d; }
        /// <summary>
        /// SetFadingEdgeLength, SetPadding and Invalidate do nothing in this stub. In Android they
        /// set the fade length and the padding, and schedule a redraw.
        /// </summary>
        public void SetFadingEdgeLength(int length) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// Here SetY moves Top, so Bottom moves with it. Android's SetY leaves Top alone and
        /// changes the translation instead.
        /// </summary>
        public void SetY(float y) { Top = (int)y; }
        internal void SetSize(int w, int h) { Width = w; Height = h; }
        public void Invalidate() { }
        public int[] GetDrawableState() => Pressed ? new[] { 16842919 } : new int[0];
        protected virtual void OnDraw(Canvas canvas) { }
        /// <summary>
        /// Android's OnSizeChanged is an empty callback made after layout has set the size. Here
        /// the base stores the size, so an override that skips base leaves Width and Height
        /// unchanged.
        /// </summary>
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { Width = w; Height = h; }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }
        internal bool HasClick => Click != null;
        internal bool HasLongClick => LongClick != null;
        internal bool HasTouch => Touch != null || touchListener != null;

        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            var args = new LongClickEventArgs();
            LongClick(this, args);
            return args.Handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e)) return true;
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled view returns false here. In Android a disabled clickable view still
            // consumes the touch, only without clicking.
            if (!Enabled || (Click == null && !Clickable)) return false;
            Pressed = e.Action == MotionEventActions.Down;
            if (e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }

        public View FindViewById(int id) => FindViewById<View>(id);

        /// <summary>
        /// An id of -1 here matches the first view that has no id, while Android's FindViewById
        /// returns null for that id.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id && this is T t) return t;
            if (this is ViewGroup g)
                foreach (var c in g.Children)
                {
                    var v = c.FindViewById<T>(id);
                    if (v != null) return v;
                }
            return null;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        /// <summary>
        /// A child that already has a parent is moved here, whereas Android's AddView throws for
        /// such a child.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            Children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (Children.Remove(child)) child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }
    }

    // For the host: the visible tree as text, and finding/tapping views by id name or text.
    internal static class ViewTree
    {
        internal static string Text(View v) => v switch
        {
            Android.Widget.TextView t => t.Text.Length > 0 || t.Hint == null ? t.Text : "(" + t.Hint + ")",
            Android.Webkit.WebView w => w.Text,
            _ => null
        };

        internal static string Name(View v) => v.Id == -1 ? "-" : Android.Content.Res.ResourceTable.NameOf(v.Id) ?? "0x" + v.Id.ToString("x");

        internal static IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g)
                foreach (var c in g.Children.ToArray())
                    foreach (var d in Visible(c)) yield return d;
        }

        internal static string Dump(View root)
        {
            var sb = new System.Text.StringBuilder();
            void Walk(View v, int depth, string prefix)
            {
                if (v.Visibility != ViewStates.Visible) return;
                string text = Text(v);
                bool shown = v.Id != -1 || v.Pressed || !string.IsNullOrEmpty(text) || v is Android.Widget.AdapterView || prefix.Length > 0;
                if (shown)
                {
                    sb.Append(new string(' ', depth * 2)).Append(prefix).Append(Name(v)).Append(' ').Append(v.GetType().Name);
                    if (!string.IsNullOrEmpty(text)) sb.Append(" '").Append(text.Replace("\n", "\\n")).Append('\'');
                    if (v is Android.Widget.ImageView img && img.ImageResource != 0) sb.Append(" @").Append(Android.Content.Res.ResourceTable.NameOf(img.ImageResource));
                    if (!v.Enabled) sb.Append(" [disabled]");
                    if (v.Pressed) sb.Append(" [pressed]");
                    sb.Append('\n');
                    depth++;
                }
                if (v is ViewGroup g)
                {
                    var list = v as Android.Widget.AdapterView;
                    var children = g.Children.ToArray();
                    for (int i = 0; i < children.Length; i++) Walk(children[i], depth, list != null ? "[" + i + "] " : "");
                }
            }
            Walk(root, 0, "");
            return sb.ToString();
        }

        // The visible views whose id name or text equals s (ids first), then the clickable spans whose
        // own text, without its leading delimiter, equals s in a TextView that moves through its links.
        internal static IEnumerable<(View view, Android.Text.Style.ClickableSpan span)> Matches(View root, string s)
        {
            var all = Visible(root).ToList();
            foreach (var v in all) if (v.Id != -1 && Name(v) == s) yield return (v, null);
            foreach (var v in all) if (Text(v)?.Trim() == s) yield return (v, null);
            foreach (var t in all.OfType<Android.Widget.TextView>())
                if (t.MovementMethod is Android.Text.Method.LinkMovementMethod && t.TextFormatted is Android.Text.SpannableStringBuilder b)
                    foreach (var span in b.Spans)
                        if (span.What is Android.Text.Style.ClickableSpan c && b.ToString()[span.Start..span.End].TrimStart(' ', ',') == s) yield return (t, c);
        }

        // Taps v like a finger would: on the given clickable span of its text, else the nearest enabled
        // view (v or an ancestor) that handles clicks, or the list row it sits in.
        internal static bool Tap(View v, bool longTap = false, Android.Text.Style.ClickableSpan span = null)
        {
            if (span != null && !longTap)
            {
                if (v.Enabled) span.OnClick(v);
                return v.Enabled;
            }
            // At the centre of the innermost view that has a size (v or an ancestor).
            float x = 0, y = 0;
            bool sized = false;
            for (; v != null; x += v.Left, y += v.Top, v = v.Parent)
            {
                if (!sized && v.Width > 0) { x = v.Width / 2f; y = v.Height / 2f; sized = true; }
                if (!v.Enabled) return false;
                if (longTap ? v.HasLongClick : v.HasClick) return longTap ? v.PerformLongClick() : v.PerformClick();
                if (!longTap && v.HasTouch)
                {
                    v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                    return v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
                }
                if (v.Parent is Android.Widget.AdapterView list && !longTap)
                {
                    int i = list.Children.IndexOf(v);
                    return list.PerformItemClick(v, i, list.Adapter.GetItemId(i));
                }
            }
            return false;
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        float alpha;
        long duration;
        Android.Animation.Animator.IAnimatorListener listener;
        internal ViewPropertyAnimator(View v) { view = v; alpha = v.Alpha; }
        public ViewPropertyAnimator Alpha(float value) { alpha = value; return this; }
        public ViewPropertyAnimator SetDuration(long ms) { duration = ms; return this; }
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener l) { listener = l; return this; }

        /// <summary>
        /// Only alpha is applied, in one step at the end rather than over the duration, and the
        /// listener gets a null animator. Android animates the value as time passes.
        /// </summary>
        public void Start()
        {
            Action end = () => { view.Alpha = alpha; listener?.OnAnimationEnd(null); };
            if (Android.OS.Looper.MainLooper != null) Android.OS.Looper.MainLooper.Post(end, duration, this);
            else end();
        }
    }

    public class Window : Java.Lang.Object
    {
        public Color StatusBarColor { get; private set; }
        public void SetStatusBarColor(Color color) { StatusBarColor = color; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener { void OnAnimationEnd(Animator animation); }
    }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationEnd(Animator animation) { }
    }
}
