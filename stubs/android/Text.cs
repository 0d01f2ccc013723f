// Stand-in for the Android host: Android.Text (text watchers, spannable text with its spans),
// Android.Text.Method and Android.Text.Style.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : Java.Lang.ICharSequence { }

    public enum SpanTypes { User = -16777216 }

    public sealed class Span
    {
        internal Span(Java.Lang.Object what, int start, int end) { What = what; Start = start; End = end; }
        public Java.Lang.Object What { get; }
        public int Start { get; }
        public int End { get; }
    }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly System.Text.StringBuilder sb;
        readonly List<Span> spans = new List<Span>();
        public SpannableStringBuilder() : this("") { }
        public SpannableStringBuilder(string text) { sb = new System.Text.StringBuilder(text); }
        public IReadOnlyList<Span> Spans => spans;
        public SpannableStringBuilder Append(string text) { sb.Append(text); return this; }
        /// <summary>
        /// Flags are ignored here, and setting the same object again adds a second entry. Android's
        /// SpannableStringBuilder instead moves a span that is already attached to the new range.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add(new Span(what, start, end));
        public char CharAt(int index) => sb[index];
        public int Length() => sb.Length;
        public override string ToString() => sb.ToString();
    }

    public class TextPaint : Android.Graphics.Paint { }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    public class TextAppearanceSpan : Java.Lang.Object
    {
        public TextAppearanceSpan(Context context, int appearance) { Appearance = appearance; }
        public int Appearance { get; }
    }

    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
        public virtual void UpdateDrawState(TextPaint ds) { }
    }
}
