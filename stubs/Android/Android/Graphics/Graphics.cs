// Stand-in for Android.Graphics (Mono.Android): colours, bitmaps keeping size and source, canvases drawing nothing.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static Color Transparent => new Color(0);

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        static readonly Dictionary<string, uint> Names = new Dictionary<string, uint>
        {
            ["black"] = 0xFF000000, ["darkgray"] = 0xFF444444, ["gray"] = 0xFF888888, ["lightgray"] = 0xFFCCCCCC,
            ["white"] = 0xFFFFFFFF, ["red"] = 0xFFFF0000, ["green"] = 0xFF00FF00, ["blue"] = 0xFF0000FF, ["yellow"] = 0xFFFFFF00,
            ["cyan"] = 0xFF00FFFF, ["magenta"] = 0xFFFF00FF, ["aqua"] = 0xFF00FFFF, ["fuchsia"] = 0xFFFF00FF,
            ["darkgrey"] = 0xFF444444, ["grey"] = 0xFF888888, ["lightgrey"] = 0xFFCCCCCC, ["lime"] = 0xFF00FF00,
            ["maroon"] = 0xFF800000, ["navy"] = 0xFF000080, ["olive"] = 0xFF808000, ["purple"] = 0xFF800080,
            ["silver"] = 0xFFC0C0C0, ["teal"] = 0xFF008080,
        };

        /// <summary>"#RRGGBB", "#AARRGGBB" or a colour name, as Android parses them; anything else throws.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#"))
            {
                var hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                    return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
                // Android's own resource compiler also takes #RGB and #ARGB.
                if ((hex.Length == 3 || hex.Length == 4) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                {
                    // Android's Color.ParseColor throws on #RGB and #ARGB, but this stub doubles
                    // each digit ("#F0A" becomes "#FF00AA") and parses that instead.
                    var wide = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
                    return ParseColor("#" + wide);
                }
            }
            else if (colorString != null && Names.TryGetValue(colorString.ToLowerInvariant(), out var named))
            {
                return new Color(unchecked((int)named));
            }
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public override string ToString() => "#" + ((uint)_argb).ToString("X8");
    }

    public class Bitmap : Java.Lang.Object
    {
        Config _config;

        internal Bitmap(int width, int height, Config config, string source)
        {
            Width = width;
            Height = height;
            _config = config;
            Source = source;
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        /// <summary>Stand-in only: what the pixels came from (an URL, a file, a drawable), carried through transformations.</summary>
        internal string Source { get; set; }

        /// <summary>
        /// This only sets the flag, whereas Android's Recycle also frees the bitmap's pixel memory.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        public Config GetConfig() => _config;

        /// <summary>
        /// Android throws when dstWidth or dstHeight is not above zero, but this stub checks
        /// neither and scales no pixels, keeping only the size, config and source.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(dstWidth, dstHeight, src._config, src.Source);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new ArgumentException($"Bitmap area {x},{y} {width}x{height} is outside the {source.Width}x{source.Height} source");
            // Android hands back the source itself only when it is immutable, but this stub has no
            // mutability and returns it for any full-area request.
            if (x == 0 && y == 0 && width == source.Width && height == source.Height) return source;
            return new Bitmap(width, height, source._config, source.Source);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height, config, null);
        }

        public sealed class Config : Java.Lang.Object
        {
            readonly string _name;

            Config(string name)
            {
                _name = name;
            }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            public static Config Rgb565 { get; } = new Config("RGB_565");

            public override string ToString() => _name;
        }
    }

    public class Shader : Java.Lang.Object
    {
        public sealed class TileMode : Java.Lang.Object
        {
            public static TileMode Clamp { get; } = new TileMode();

            public static TileMode Repeat { get; } = new TileMode();

            public static TileMode Mirror { get; } = new TileMode();
        }
    }

    public class BitmapShader : Shader
    {
        /// <summary>
        /// The tile modes are ignored here, whereas Android's shader uses them to fill beyond the
        /// bitmap's edges.
        /// </summary>
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        internal Shader Shader { get; private set; }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }

        /// <summary>
        /// The style is dropped here, whereas Android's Paint keeps it and uses it when drawing.
        /// </summary>
        public void SetStyle(Style style)
        {
        }

        public sealed class Style : Java.Lang.Object
        {
            public static Style Fill { get; } = new Style();

            public static Style Stroke { get; } = new Style();

            public static Style FillAndStroke { get; } = new Style();
        }
    }

    /// <summary>Draws nothing; a bitmap shader's picture becomes the target bitmap's source.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Paint(paint);

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Paint(paint);

        void Paint(Paint paint)
        {
            if (paint.Shader is BitmapShader shader && _bitmap.Source == null) _bitmap.Source = shader.Bitmap.Source;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    public class Typeface : Java.Lang.Object
    {
        internal Typeface(string name)
        {
            Name = name;
        }

        /// <summary>Stand-in only: the font's name (its asset file).</summary>
        internal string Name { get; }

        public static Typeface Default { get; } = new Typeface("default");

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            if (!System.IO.File.Exists(mgr.PathOf(path))) throw new Android.Util.AndroidRuntimeException("Font asset not found " + path);
            return new Typeface(path);
        }
    }
}
