using System;
using System.IO;

namespace bellavel
{
    /// <summary>
    /// Downloaded files kept by key under the app's cache directory (set by MainActivity.OnCreate),
    /// so images are not fetched from the device again.
    /// </summary>
    public static class DiskCache
    {
        public static Java.IO.File CacheDir { get; set; }

        static readonly object sync = new object();

        static string PathOf(string key)
        {
            return CacheDir == null ? null : Path.Combine(CacheDir.AbsolutePath, "images", key);
        }

        /// <summary>
        /// Null when the key is not cached or the file cannot be read.
        /// </summary>
        public static byte[] Get(string key)
        {
            string path = PathOf(key);
            lock (sync)
            {
                try
                {
                    return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
                }
                catch (IOException)
                {
                    return null;
                }
            }
        }

        public static void Add(string key, byte[] data)
        {
            string path = PathOf(key);
            if (path == null || data == null)
                return;
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, data);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
