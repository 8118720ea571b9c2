/*
 * Loads images into ImageViews through Picasso, with optional resizing, circle or rounded-corner
 * cropping, and a dimensions callback. Each public overload packs its arguments into a
 * LoadWithPicassoArgs, and LoadWidthPicasso turns those into one Picasso request. The
 * transformations are added to that request in a fixed order: resize, circle, rounded, then the
 * dimensions callback. Each transformation returns a new bitmap and recycles its source, as
 * Picasso requires, and gives a key that makes differently set requests cache apart.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Widget;
using Square.Picasso;
using Math = System.Math;

namespace Droid
{
    public static class ImageViewExtensions
    {
        /// <summary>
        /// The circle option here uses CircleTransform, and the max sizes use -1 to mean no limit.
        /// </summary>
        public static void LoadWithPicasso(this ImageView imgView, Android.Net.Uri imgUri, int maxW = -1, int maxH = -1, bool circle = false, bool forceLoad = false)
        {
            LoadWidthPicasso(new LoadWithPicassoArgs(imgView, imgUri){ MaxWidth = maxW, MaxHeight = maxH, Circle = circle, ForceLoad = forceLoad });
        }

        public static void LoadWithPicasso(this ImageView imgView, string imgFullPath, int maxW = -1, int maxH = -1, bool circle = false, bool forceLoad = false)
        {
            LoadWidthPicasso(new LoadWithPicassoArgs(imgView, imgFullPath) { MaxWidth = maxW, MaxHeight = maxH, Circle = circle, ForceLoad = forceLoad });
        }

        /// <summary>
        /// The Rounded overloads set no max size and no circle, and a default Color is used for the
        /// border when none is given.
        /// </summary>
        public static void LoadWithPicassoRounded(this ImageView imgView, Android.Net.Uri imgUri, int radius = 0, int margin = 0, Color color = new Color()) {
            LoadWidthPicasso(new LoadWithPicassoArgs(imgView, imgUri) { Rounded = true, RoundedRadius = radius, RoundedMargin = margin, RoundedColor = color });
        }

        public static void LoadWithPicassoRounded(this ImageView imgView, string imgFullPath, int radius = 0, int margin = 0, Color color = new Color()){
            LoadWidthPicasso(new LoadWithPicassoArgs(imgView, imgFullPath) { Rounded = true, RoundedRadius = radius, RoundedMargin = margin, RoundedColor = color });
		}

        /// <summary>
        /// The source is chosen in order: a Uri when one is set, then the path as a local file when
        /// that file exists, otherwise the path string as Picasso reads it, such as a URL.
        /// </summary>
        public static void LoadWidthPicasso(LoadWithPicassoArgs args)
        {
            // Picasso is taken from the application context, not from the view's activity.
            var p = Picasso.With(global::Android.App.Application.Context);

            RequestCreator rc;
            if (args.ImageUri != null)
                rc = p.Load(args.ImageUri);
            else if(File.Exists(args.ImagePath))
            {
                var file = new Java.IO.File(args.ImagePath);
                rc = p.Load(file);
            }
            else
                rc = p.Load(args.ImagePath);
            
            // A value of -1 means no error or placeholder drawable.
            if(args.ErrorResource != -1)
                rc.Error(args.ErrorResource);
            if (args.PlaceholderResource != -1)
                rc.Placeholder(args.PlaceholderResource);
            // A picture that changes under the same path (the profile photo) is read again, not
            // taken from the memory cache.
            if (args.ForceLoad)
                rc.SkipMemoryCache();
            // Resizing runs when a max width or a max height is given.
            if (args.MaxWidth > 0 || args.MaxHeight > 0)
                rc.Transform(new ResizeTransformation(args.MaxWidth, args.MaxHeight));
            // Circle and Rounded can both be set, and then the rounded frame is drawn over the
            // circle's output.
            if(args.Circle)
                rc.Transform(new CircleTransform());
            if (args.Rounded)
                rc.Transform(new RoundedTransformation(args.RoundedRadius, args.RoundedMargin, args.RoundedColor));

            // The dimensions callback is added last, so it reports the size after any resize or
            // crop.
            if(args.DimensionsCallBack != null)
                rc.Transform(new NoTransformation(args.DimensionsCallBack));

            // Picasso is asked to decode as ARGB_8888, which keeps an alpha channel for the
            // transparent areas the circle and rounded shapes leave.
            rc.Config(Bitmap.Config.Argb8888);
            rc.Into(args.ImageView);
            
        }

        /// <summary>
        /// The Uri and the path come only from the constructors; the other settings are optional.
        /// Defaults of -1 stand for no limit or no resource.
        /// </summary>
        public class LoadWithPicassoArgs
        {
            public LoadWithPicassoArgs(ImageView imageView, Android.Net.Uri imageUri)
            {
                this.ImageView = imageView;
                this.ImageUri = imageUri;
            }

            public LoadWithPicassoArgs(ImageView imageView, string imagePath)
            {
                this.ImageView = imageView;
                this.ImagePath = imagePath;
            }
            
            public ImageView ImageView { get; private set; }
            public Android.Net.Uri ImageUri { get; private set; }
            public string ImagePath { get; private set; }
            public bool Circle { get; set; }
            public bool ForceLoad { get; set; }
            public bool Rounded { get; set; }
            public int RoundedRadius { get; set; }
            public int RoundedMargin { get; set; }
            public Color RoundedColor { get; set; }
            /// <summary>
            /// This is a field, and none of the public overloads set it, so it works only when the
            /// args are built by hand and passed to LoadWidthPicasso.
            /// </summary>
            public Action<int, int> DimensionsCallBack;
            public int MaxWidth { get; set; } = -1;
            public int MaxHeight { get; set; } = -1;
            public int ErrorResource { get; set; } = -1;
            public int PlaceholderResource { get; set; } = -1;

        }
        
        /// <summary>
        /// It leaves the bitmap unchanged and only reports its width and height to the callback.
        /// </summary>
        private class NoTransformation : Java.Lang.Object, ITransformation
        {
            private Action<int, int> callBack;

            public NoTransformation(Action<int, int> callBack)
            {
                this.callBack = callBack;
            }

            public Bitmap Transform(Bitmap source)
            {
                if (callBack == null)
                    return source;
                callBack(source.Width, source.Height);
                return source;
            }

            /// <summary>
            /// A fixed key means every request with a callback caches under the same transformation
            /// key, whatever callback it carries.
            /// </summary>
            public string Key
            {
                get { return "no"; }
            }
        }

        /// <summary>
        /// Scales a bitmap down to fit the given max width and height and keeps its aspect ratio.
        /// It never scales up.
        /// </summary>
        private class ResizeTransformation : Java.Lang.Object, ITransformation
        {
            private int maxW;
            private int maxH;

            public ResizeTransformation(int maxW, int maxH)
            {
                this.maxW = maxW;
                this.maxH = maxH;
            }

            public Bitmap Transform(Bitmap source)
            {
                var newWidth = 0;
                var newHeight = 0;

                // Width is limited first. For example, 1000x500 with maxW 400 becomes 400x200 by
                // integer division.
                if (maxW > 0 && source.Width > maxW)
                {
                    newWidth = maxW;
                    newHeight = maxW * source.Height / source.Width;
                }

                // Height is then checked against the width-limited height when there is one.
                // Continuing with maxH 100, 200 exceeds 100, so the size becomes 100*1000/500 =
                // 200 wide by 100 high.
                if (maxH > 0 && (newHeight != 0 ? newHeight : source.Height) > maxH)
                {
                    newWidth  = maxH * source.Width / source.Height;
                    newHeight = maxH;
                }

                Bitmap result;
                // When neither limit was exceeded, both stay 0 and the source goes back untouched.
                if (newWidth != 0 && newHeight != 0)
                    result = Bitmap.CreateScaledBitmap(source, newWidth, newHeight, false);
                else
                    result = source;

                // Picasso requires a transformation that returns a new bitmap to recycle the
                // source.
                if (result != source)
                    source.Recycle();

                return result;
            }

            /// <summary>
            /// The limits are part of the key, so different sizes of the same image cache apart.
            /// </summary>
            public string Key { get { return "Resize" + maxW + "x" + maxH; } }
        }

        /// <summary>
        /// Crops the centre square of the bitmap and paints it as a circle on a new bitmap of the
        /// same size.
        /// </summary>
        private class CircleTransform : Java.Lang.Object, ITransformation
        {
            public CircleTransform()
            {
            }

            public Bitmap Transform(Bitmap source)
            {
                var width = source.Width;
                var height = source.Height;

                // The square side is 10 px smaller than the shorter edge, trimming a 5 px border;
                // e.g. 200x300 gives a 190 px square at (5, 55). It is at least 1 px.
                var size = Math.Max(Math.Min(width, height) - 10, 1);
                // The offsets centre the square, half of the spare width and height on each side.
                var x = (width - size) / 2;
                var y = (height - size) / 2;

                var squaredBitmap = Bitmap.CreateBitmap(source, x, y, size, size);
                // CreateBitmap can hand back the source itself when the square covers the whole
                // bitmap, such as a 1x1 image. The source is recycled only when a new bitmap was
                // made.
                if (squaredBitmap != source)
                {
                    source.Recycle();
                }

                // Reads the config from the squared bitmap, which is not recycled yet.
                var bitmap = Bitmap.CreateBitmap(size, size, squaredBitmap.GetConfig());
                var canvas = new Canvas(bitmap);
                var paint = new Paint();
                var shader = new BitmapShader(squaredBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp); paint.SetShader(shader);
                paint.AntiAlias = true;

                // The circle is centred in the square with a radius of half its side, and the area
                // outside it is left unpainted.
                var r = size / 2f;
                canvas.DrawCircle(r, r, r, paint);

                squaredBitmap.Recycle();
                return bitmap;
            }

            public string Key { get { return "circle"; } }
        }

        /// <summary>
        /// Paints the bitmap clipped to a rounded rectangle inset by the margin, then strokes a
        /// border of the given colour and width over that edge.
        /// </summary>
        private class RoundedTransformation : Java.Lang.Object, ITransformation
        {
            private int radius;
            private int margin;
            private Color color;

            public RoundedTransformation(int radius, int margin, Color color)
            {
                this.radius = radius;
                this.margin = margin;
                this.color = color;
            }

            /// <summary>
            /// Radius, margin and colour all go into the key, so each combination caches as its own
            /// image.
            /// </summary>
            public string Key { get { return "rounded" + radius + "_" + margin + "_" + color.ToArgb(); } }

            public Bitmap Transform(Bitmap source)
            {
                var paint = new Paint();
                paint.AntiAlias = true;
                paint.SetShader(new BitmapShader(source, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
                Bitmap output = Bitmap.CreateBitmap(source.Width, source.Height, Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(output);
                // The rectangle is inset by margin on every side. A 100x80 bitmap with margin 4
                // gives the rect (4, 4, 96, 76).
                canvas.DrawRoundRect(new RectF(margin, margin, source.Width - margin, source.Height - margin), radius, radius, paint);
                // The source is recycled here, so the border below takes its size from the output.
                if (source != output)
                    source.Recycle();
                var paint2 = new Paint();
                paint2.Color = color;
                paint2.SetStyle(Paint.Style.Stroke);
                paint2.AntiAlias = true;
                // The stroke is as wide as the margin and centred on the rectangle's edge, so half
                // of it covers the margin and half lies over the image.
                paint2.StrokeWidth = margin;
                canvas.DrawRoundRect(new RectF(margin, margin, output.Width - margin, output.Height - margin), radius, radius, paint2);
                return output;
            }
        }
    }
}
