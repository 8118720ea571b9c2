/*
 * Animates a view's layout width and height together, from start sizes to end sizes, over 300 ms.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Droid
{
    public class ResizeAnimation : Animation
    {
        private View mView;
        private float mToHeight;
        private float mFromHeight;

        private float mToWidth;
        private float mFromWidth;

        public ResizeAnimation(View v, float fromWidth, float fromHeight, float toWidth, float toHeight)
        {
            
            mToHeight = toHeight;
            mToWidth = toWidth;
            mFromHeight = fromHeight;
            mFromWidth = fromWidth;
            mView = v;
            Duration = 300;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Steps linearly between the start and end sizes by interpolatedTime; for example, a
            // height going from 100 to 300 is 200 at 0.5. The int casts below drop any fraction.
            float height = (mToHeight - mFromHeight) * interpolatedTime + mFromHeight;
            float width = (mToWidth - mFromWidth) * interpolatedTime + mFromWidth;
            ViewGroup.LayoutParams p = mView.LayoutParameters;
            p.Height = (int) height;
            p.Width  = (int) width;

            // A change to LayoutParameters takes effect only after a new layout pass, which
            // RequestLayout asks for on each frame.
            mView.RequestLayout();
        }
    }
}
