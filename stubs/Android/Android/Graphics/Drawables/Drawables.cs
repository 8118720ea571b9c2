// Stand-in for Android.Graphics.Drawables (Mono.Android): drawables that remember what they show.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>Stand-in only: what the drawable shows ("drawable/name", an URL, a file, a colour).</summary>
        internal virtual string Source { get; set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable()
        {
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        internal override string Source
        {
            get => base.Source ?? Bitmap?.Source;
            set => base.Source = value;
        }
    }

    public class GradientDrawable : Drawable
    {
        public void SetCornerRadius(float radius)
        {
        }

        public void SetStroke(int width, Color color)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
            Source = color.ToString();
        }

        public Color Color { get; }
    }
}
