// Stand-in for the Android host: Android.Graphics(.Drawables): colors, bitmaps (size and ARGB pixels;
// PNG bytes are kept and only their header is read), drawables, and Android.Support.V8.Renderscript
// with a plain box blur.
using System;
using Android.Content;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public int ToArgb { get; }
        public static Color Transparent => new Color(0);
        public static explicit operator int(Color c) => c.ToArgb;
        public override string ToString() => "#" + ToArgb.ToString("X8");
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public string Family { get; }
        public TypefaceStyle Style { get; }
    }

    public class Canvas : Java.Lang.Object { }

    public class Paint : Java.Lang.Object { }

    public class Bitmap : Java.Lang.Object
    {
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        internal Bitmap(int width, int height) { Width = width; Height = height; Pixels = new int[width * height]; }

        public int Width { get; }
        public int Height { get; }
        internal int[] Pixels { get; }
        internal byte[] Png { get; set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public static Bitmap CreateBitmap(Bitmap src)
        {
            var b = new Bitmap(src.Width, src.Height) { Png = src.Png };
            Array.Copy(src.Pixels, b.Pixels, b.Pixels.Length);
            return b;
        }

        /// <summary>
        /// The filter flag is ignored and each pixel is sampled from the nearest source pixel,
        /// where Android filters when it is set; a width or height of zero or less is raised to 1
        /// here, unlike Android, which throws IllegalArgumentException.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var b = new Bitmap(Math.Max(1, dstWidth), Math.Max(1, dstHeight));
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    b.Pixels[y * b.Width + x] = src.Pixels.Length == 0 ? 0 : src.Pixels[(y * src.Height / b.Height) * src.Width + x * src.Width / b.Width];
            return b;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        // Reads the size from the PNG IHDR chunk; the pixels are not decoded. Not a PNG: null.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (length < 24 || data[offset + 1] != 'P' || data[offset + 2] != 'N' || data[offset + 3] != 'G') return null;
            int w = ReadInt(data, offset + 16), h = ReadInt(data, offset + 20);
            opts.OutWidth = w; opts.OutHeight = h;
            if (opts.InJustDecodeBounds) return null;
            // The sample size is applied as given, so 3 turns a 300-pixel width into 100, whereas
            // Android rounds it down to a power of two first, here to 2, giving 150.
            int s = Math.Max(1, opts.InSampleSize);
            var png = new byte[length];
            Array.Copy(data, offset, png, 0, length);
            return new Bitmap(Math.Max(1, w / s), Math.Max(1, h / s)) { Png = png };
        }

        static int ReadInt(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; }
        public bool SetState(int[] stateSet) => true;
        public void SetBounds(int left, int top, int right, int bottom) { }
        public virtual void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
}

namespace Android.Support.V8.Renderscript
{
    using Android.Graphics;

    public class RenderScript : Java.Lang.Object
    {
        public static RenderScript Create(Context context) => new RenderScript();
        public void Destroy() { }
    }

    public class Element : Java.Lang.Object
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    public class Allocation : Java.Lang.Object
    {
        internal int[] Pixels;
        internal int Width, Height;
        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b)
            => new Allocation { Pixels = (int[])b.Pixels.Clone(), Width = b.Width, Height = b.Height };
        public void CopyTo(Bitmap b) => Array.Copy(Pixels, b.Pixels, Math.Min(Pixels.Length, b.Pixels.Length));
        public void Destroy() { Pixels = null; }
    }

    public class ScriptIntrinsicBlur : Java.Lang.Object
    {
        float radius = 5;
        Allocation input;
        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();
        /// <summary>
        /// Any radius is stored here, unlike Android, which throws for a radius outside the range
        /// greater than 0 up to 25.
        /// </summary>
        public void SetRadius(float r) { radius = r; }
        public void SetInput(Allocation a) { input = a; }
        public void Destroy() { input = null; }

        // Box blur of each ARGB channel over a (2r+1)^2 window.
        public void ForEach(Allocation output)
        {
            // A fractional radius is truncated and one below 1 becomes 1; Android's intrinsic blur
            // is Gaussian rather than a box.
            int r = Math.Max(1, (int)radius), w = input.Width, h = input.Height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    long a = 0, rr = 0, g = 0, b = 0, n = 0;
                    for (int yy = Math.Max(0, y - r); yy <= Math.Min(h - 1, y + r); yy++)
                        for (int xx = Math.Max(0, x - r); xx <= Math.Min(w - 1, x + r); xx++)
                        {
                            uint p = (uint)input.Pixels[yy * w + xx];
                            a += p >> 24; rr += (p >> 16) & 255; g += (p >> 8) & 255; b += p & 255; n++;
                        }
                    output.Pixels[y * w + x] = (int)((a / n) << 24 | (rr / n) << 16 | (g / n) << 8 | (b / n));
                }
        }
    }
}
