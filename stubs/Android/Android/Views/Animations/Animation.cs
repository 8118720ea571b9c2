// Stand-in for Android.Views.Animations (Mono.Android): animations that the project subclasses; nothing runs them.
namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        protected Animation()
        {
        }

        public long Duration { get; set; }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }
    }

    public class Transformation : Java.Lang.Object
    {
    }
}
