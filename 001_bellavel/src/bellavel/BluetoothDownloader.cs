/*
 * Loads images for Picasso through an AwaitableClient instead of plain HTTP. The bytes come from
 * DiskCache when present and are otherwise downloaded synchronously. They are then stored back in
 * the cache and decoded with a sample size chosen against the screen size. Any failure or missing
 * data yields a shared blank 8x8 bitmap rather than an error.
 */
using System;
using Android.Graphics;
using Android.Net;
using nornevel;
using Square.Picasso;

namespace bellavel
{
    public class BluetoothDownloader : OkHttpDownloader
    {
        private Android.Content.Context context;
        private AwaitableClient bellavel;

        public BluetoothDownloader(Android.Content.Context context, AwaitableClient bellavel) : base(context)
        {
            this.context = context;
            this.bellavel = bellavel;
        }

        /// <summary>
        /// Only when the image exceeds a positive requested size, it doubles the sample size while
        /// both divided dimensions still reach the request. Example: 4000x3000 against 1080x1920
        /// goes from 1 to 2, then 1500 &lt; 1920 stops the loop, giving 2.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if ((height > reqHeight && reqHeight > 0) || (width > reqWidth && reqWidth > 0))
            {
                while ((height / inSampleSize) >= reqHeight &&
                       (width / inSampleSize) >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        private const int maxImageDataSize = 2 * 1024 * 1024;
        public override DownloaderResponse Load(Android.Net.Uri path, int p1)
        {
            try
            {
                string url = path.ToString();
                // The cache key is the hash of the full URL, query included, taken before the URL
                // is shortened below.
                string key = url.GetHashCode().ToString();

                byte[] data = DiskCache.Get(key);

                if (data == null)
                {
                    url = url.Replace("http://", "");
                    int i = url.LastIndexOf("?");
                    if (i > 0)
                    {
                        url = url.Substring(0, i);
                    }

                    // Blocks this loader thread on the download, passing maxImageDataSize (2 MiB)
                    // to the client.
                    var rdata = bellavel.downloadFileAsync(url, maxImageDataSize);
                    rdata.Wait();
                    data = rdata.Result;
                }

                if (data != null)
                {
                    DiskCache.Add(key, data);

                    int reqWidth = context.Resources.DisplayMetrics.WidthPixels;

                    int reqHeight = context.Resources.DisplayMetrics.HeightPixels;

                    // First decode with inJustDecodeBounds=true to check dimensions
                    BitmapFactory.Options options = new BitmapFactory.Options();
                    options.InJustDecodeBounds = true;
                    BitmapFactory.DecodeByteArray(data, 0, data.Length, options);

                    // Calculate inSampleSize
                    options.InJustDecodeBounds = false;
                    options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

                    var bm = BitmapFactory.DecodeByteArray(data, 0, data.Length, options);

                    return new DownloaderResponse(bm, false);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return new DownloaderResponse(empty, false);
        }

        public static Bitmap empty = Bitmap.CreateBitmap(8, 8, Bitmap.Config.Argb8888);
    }
}
