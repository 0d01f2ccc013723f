using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace bellavel
{
    /// <summary>
    /// Typeface for CustomFontTextView's fontType attribute: 0 keeps the default font (null),
    /// 1 medium, 2 light. Typefaces are made once and shared.
    /// </summary>
    public static class CustomFont
    {
        static readonly string[] families = { null, "sans-serif-medium", "sans-serif-light" };
        static readonly Dictionary<int, Typeface> cache = new Dictionary<int, Typeface>();

        public static Typeface GetTypeface(Context context, int fontType)
        {
            if (fontType <= 0 || fontType >= families.Length)
                return null;
            lock (cache)
            {
                if (!cache.TryGetValue(fontType, out Typeface typeface))
                    cache[fontType] = typeface = Typeface.Create(families[fontType], TypefaceStyle.Normal);
                return typeface;
            }
        }
    }
}
