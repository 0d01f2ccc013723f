/*
 * TextView that applies a font chosen by the fontType XML attribute, read once when the view is
 * inflated from a layout.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace bellavel
{
    public class CustomFontTextView : TextView
    {
        public CustomFontTextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; no attributes are read.
        /// </summary>
        protected CustomFontTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomFontTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public CustomFontTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        void Initialize(Context context, IAttributeSet attrs )
        {
            // Any failure while reading the attributes or loading the font is swallowed, so
            // inflation continues with the default font.
            try
            {
                Android.Content.Res.TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomFontTextView);
                // 0 when the attribute is absent. The number is passed to CustomFont.GetTypeface
                // unchanged.
                int fontType = a.GetInt(Resource.Styleable.CustomFontTextView_fontType, 0);
                a.Recycle();

                Typeface typeface = CustomFont.GetTypeface(context, fontType);
                // A null typeface leaves the default font in place.
                if (typeface != null)
                    SetTypeface(typeface, TypefaceStyle.Normal);
            }
            catch (Exception)
            {
            }
        }
    }
}
