/*
 * Shows one dark, rounded popup with a line of text below an anchor view, as wide as the anchor
 * and at least as tall as its measured height. The single window field is shared by all members.
 * Show first dismisses any popup still showing, then builds a new one that closes when its body is
 * tapped. Dismiss and IsShowing act on the popup shown last, and before the first Show they do
 * nothing or return false.
 */
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Graphics.Drawables;
namespace Droid
{
    public class DropDownInfoView
    {
        readonly Activity context;

        public DropDownInfoView(Activity context)
        {
            this.context = context;

        }

        PopupWindow window;
        public void Show(View anchor, string info, bool overlap = false)
        {

            if (window != null && window.IsShowing)
                window.Dismiss();

            var body = new LinearLayout(context);
            body.SetGravity(GravityFlags.Center);
            body.SetBackgroundResource(Resource.Drawable.my_dark_round);
            body.SetPadding(10, 10, 10, 10);
            body.SetMinimumHeight(anchor.MeasuredHeight);
            body.Click += (sender, e) =>
            {
                window.Dismiss();
            };
            var textInfo = new TextView(context);
            textInfo.Text = info;
            body.AddView(textInfo);
            textInfo.Typeface = Font.HelveticaCn;


            window = new PopupWindow(body, anchor.Width, ViewGroup.LayoutParams.WrapContent);
            window.OutsideTouchable = true;
            window.SetBackgroundDrawable(new BitmapDrawable());
            // With overlap, the popup is moved up by the anchor's measured height, so its top
            // lines up with the anchor's top instead of its bottom.
            if (overlap)
                window.ShowAsDropDown(anchor, 0, -anchor.MeasuredHeight);
            else window.ShowAsDropDown(anchor, 0, 0);
        }

        public void Dismiss()
        {
            if (window != null && window.IsShowing)
                window.Dismiss();
        }

        public bool IsShowing { get { if (window == null) return false; else return window.IsShowing; } }

    }

}
