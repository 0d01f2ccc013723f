// Small working replacement for the Picasso image loader: a builder, a memory cache and a blocking
// Load(uri).Get() that loads the bitmap through the given downloader (the app's BluetoothDownloader).
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Square.Picasso
{
    public interface IDownloader
    {
        DownloaderResponse Load(Android.Net.Uri uri, int networkPolicy);
    }

    public class DownloaderResponse : Java.Lang.Object
    {
        public DownloaderResponse(Bitmap bitmap, bool loadedFromCache)
        {
            Bitmap = bitmap;
            Cached = loadedFromCache;
        }

        public Bitmap Bitmap { get; }
        public bool Cached { get; }
    }

    /// <summary>
    /// There is no network here: subclasses override Load.
    /// </summary>
    public class OkHttpDownloader : Java.Lang.Object, IDownloader
    {
        public OkHttpDownloader(Context context) { }

        /// <summary>
        /// Throws for every URI here, whereas Picasso's OkHttpDownloader fetches the image over
        /// HTTP.
        /// </summary>
        public virtual DownloaderResponse Load(Android.Net.Uri uri, int networkPolicy)
        {
            throw new Java.IO.IOException("no network downloader: " + uri);
        }
    }

    /// <summary>
    /// Least recently used bitmaps up to maxSize bytes (4 bytes a pixel).
    /// </summary>
    public class LruCache : Java.Lang.Object
    {
        readonly long maxSize;
        long size;
        readonly LinkedList<KeyValuePair<string, Bitmap>> order = new LinkedList<KeyValuePair<string, Bitmap>>();

        public LruCache(int maxSize) { this.maxSize = maxSize; }

        static long SizeOf(Bitmap bitmap) => 4L * bitmap.Width * bitmap.Height;

        internal Bitmap Get(string key)
        {
            lock (order)
            {
                for (var node = order.First; node != null; node = node.Next)
                {
                    if (node.Value.Key != key) continue;
                    order.Remove(node);
                    order.AddFirst(node);
                    return node.Value.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// A key set twice keeps both entries and counts both sizes here. Picasso's LruCache
        /// replaces the earlier entry and subtracts its size.
        /// </summary>
        internal void Set(string key, Bitmap bitmap)
        {
            lock (order)
            {
                order.AddFirst(new KeyValuePair<string, Bitmap>(key, bitmap));
                size += SizeOf(bitmap);
                while (size > maxSize && order.Count > 1)
                {
                    size -= SizeOf(order.Last.Value.Value);
                    order.RemoveLast();
                }
            }
        }
    }

    public class Picasso : Java.Lang.Object
    {
        public interface IListener
        {
            void OnImageLoadFailed(Picasso p0, Android.Net.Uri p1, Java.Lang.Exception e);
        }

        readonly IDownloader downloader;
        readonly LruCache cache;
        readonly IListener listener;

        Picasso(IDownloader downloader, LruCache cache, IListener listener)
        {
            this.downloader = downloader;
            this.cache = cache;
            this.listener = listener;
        }

        public RequestCreator Load(string path) => new RequestCreator(this, path);

        /// <summary>
        /// Blocking: from the memory cache, else from the downloader. A failure is told to the
        /// listener and thrown as an IOException, as Picasso's Get does.
        /// </summary>
        internal Bitmap Fetch(string path)
        {
            Bitmap bitmap = cache?.Get(path);
            if (bitmap != null)
                return bitmap;
            Android.Net.Uri uri = Android.Net.Uri.Parse(path);
            Java.Lang.Exception error = null;
            try
            {
                bitmap = downloader?.Load(uri, 0)?.Bitmap;
            }
            catch (Java.Lang.Exception e)
            {
                error = e;
            }
            if (bitmap == null)
            {
                error = error ?? new Java.IO.IOException("no image for " + path);
                listener?.OnImageLoadFailed(this, uri, error);
                throw error;
            }
            cache?.Set(path, bitmap);
            return bitmap;
        }

        public class Builder : Java.Lang.Object
        {
            IDownloader downloader;
            LruCache cache;
            IListener listener;

            public Builder(Context context) { }

            /// <summary>
            /// Indicators and logging are ignored in this stub.
            /// </summary>
            public Builder IndicatorsEnabled(bool enabled) => this;
            public Builder LoggingEnabled(bool enabled) => this;
            public Builder MemoryCache(LruCache memoryCache) { cache = memoryCache; return this; }
            public Builder Downloader(IDownloader value) { downloader = value; return this; }
            public Builder Listener(IListener value) { listener = value; return this; }
            /// <summary>
            /// With no cache or downloader set, this stub uses none. Picasso's Build supplies a
            /// default memory cache and downloader.
            /// </summary>
            public Picasso Build() => new Picasso(downloader, cache, listener);
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly Picasso picasso;
        readonly string path;

        internal RequestCreator(Picasso picasso, string path)
        {
            this.picasso = picasso;
            this.path = path;
        }

        public Bitmap Get() => picasso.Fetch(path);
    }
}
