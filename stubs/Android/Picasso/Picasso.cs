// Stand-in for Square.Picasso: loads HTTP or file images on a pool thread into stand-in bitmaps set on the ImageView.
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;

namespace Square.Picasso
{
    public interface ITransformation
    {
        Bitmap Transform(Bitmap source);

        string Key { get; }
    }

    public class Picasso : Java.Lang.Object
    {
        static readonly Picasso Singleton = new Picasso();

        public static Picasso With(Context context) => Singleton;

        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0) throw new ArgumentException("Path must not be empty.");
            return new RequestCreator(path);
        }

        public RequestCreator Load(Android.Net.Uri uri) => new RequestCreator(uri?.ToString());

        public RequestCreator Load(Java.IO.File file) => new RequestCreator(file == null ? null : new Uri(file.AbsolutePath).AbsoluteUri);
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string _source;
        readonly List<ITransformation> _transformations = new List<ITransformation>();
        int _placeholder;
        int _error;

        internal RequestCreator(string source)
        {
            _source = source;
        }

        /// <summary>Stand-in only: the source while it loads, then null.</summary>
        internal string Loading { get; private set; }

        public RequestCreator Placeholder(int placeholderResId)
        {
            _placeholder = placeholderResId;
            return this;
        }

        public RequestCreator Error(int errorResId)
        {
            _error = errorResId;
            return this;
        }

        public RequestCreator Transform(ITransformation transformation)
        {
            _transformations.Add(transformation);
            return this;
        }

        /// <summary>
        /// The config is ignored here; Picasso decodes the bitmap with the config it is given.
        /// </summary>
        public RequestCreator Config(Bitmap.Config config) => this;

        /// <summary>Stand-in: there is no memory cache to skip.</summary>
        public RequestCreator SkipMemoryCache() => this;

        public void Into(ImageView target)
        {
            if (!Looper.MainLooper.IsCurrentThread) throw new InvalidOperationException("Method call should happen from the main thread.");
            if (target == null) throw new ArgumentNullException(nameof(target), "Target must not be null.");
            target.PicassoRequest = this;
            target.PicassoFailed = null;
            // The placeholder (or nothing) shows while the picture loads.
            if (_placeholder != 0) target.SetImageResource(_placeholder);
            else target.SetImageDrawable(null);
            // Nothing is cached here, so every Into fetches its source again; Picasso first looks
            // in its memory and disk caches.
            if (_source == null) return;
            Loading = _source;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Bitmap bitmap = null;
                Exception failure = null;
                try
                {
                    bitmap = Decode(Fetch(_source), _source);
                    foreach (var transformation in _transformations)
                    {
                        var result = transformation.Transform(bitmap);
                        if (result == null) throw new InvalidOperationException($"Transformation {transformation.Key} returned null");
                        bitmap = result;
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
                Looper.MainLooper.Post(() =>
                {
                    Loading = null;
                    if (target.PicassoRequest != this) return; // a later request owns the view
                    target.PicassoRequest = null;
                    if (failure == null)
                    {
                        target.SetImageBitmap(bitmap);
                        return;
                    }
                    Console.Error.WriteLine($"[picasso] {_source}: {failure.Message}");
                    if (_error != 0) target.SetImageResource(_error);
                    target.PicassoFailed = _source;
                });
            });
        }

        static byte[] Fetch(string source)
        {
            if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var request = WebRequest.CreateHttp(source);
                request.Timeout = 15000;
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            if (source.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return File.ReadAllBytes(new Uri(source).LocalPath);
            if (source.Contains("://")) throw new IOException("Unsupported scheme: " + source);
            return File.ReadAllBytes(source);
        }

        /// <summary>A stand-in bitmap of the picture's size, read from its PNG, GIF or JPEG header.</summary>
        static Bitmap Decode(byte[] data, string source)
        {
            int width = 0, height = 0;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data.Length > 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                width = data[6] | (data[7] << 8);
                height = data[8] | (data[9] << 8);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (var i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    var marker = data[i + 1];
                    var length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            // Other formats, such as WebP or BMP, fail here, though Android's decoder reads them.
            if (width <= 0 || height <= 0) throw new IOException("Failed to decode stream (not a PNG, GIF or JPEG picture)");
            return new Bitmap(width, height, Bitmap.Config.Argb8888, source);
        }
    }
}
