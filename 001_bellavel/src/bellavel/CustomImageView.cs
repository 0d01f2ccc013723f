using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using nornevel;

namespace bellavel
{
    /// <summary>
    /// Image view that shows a file from the device, loaded through MainActivity.picasso (whose
    /// downloader fetches it over the client). pathInServer is the image it should show now, so a
    /// recycled row ignores an older load that finishes late.
    /// </summary>
    public class CustomImageView : ImageView
    {
        public string pathInServer = null;

        public CustomImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// onFinish(success) runs on the UI thread; the downloader's blank bitmap counts as failure.
        /// </summary>
        public void SetImageFromServer(string url, AwaitableClient client, Action<bool> onFinish)
        {
            pathInServer = url;
            var picasso = MainActivity.picasso;
            if (client == null || picasso == null)
            {
                onFinish?.Invoke(false);
                return;
            }
            Task.Run(() =>
            {
                Bitmap bitmap = null;
                try
                {
                    bitmap = picasso.Load(url).Get();
                }
                catch (Exception)
                {
                }
                bool success = bitmap != null && bitmap != BluetoothDownloader.empty;
                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (pathInServer != url)
                        return;
                    if (success)
                        SetImageBitmap(bitmap);
                    onFinish?.Invoke(success);
                });
            });
        }
    }
}
