/*
 * Shows a list of strings in a popup under an anchor view, as wide as the anchor. Tapping a row
 * reports its text and closes the popup, and every closing reports whether a row was tapped. Each
 * instance holds one popup, so showing again first closes the one before.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;

namespace Droid
{
    /// <summary>
    /// A PopupWindow list like DropDownViewClasic that reports the chosen text, and on closing
    /// whether a value was chosen (false when it closes otherwise, e.g. on a touch outside).
    /// </summary>
    public class DropDownView
    {

        private readonly Android.App.Activity context;
        private PopupWindow window;

        public DropDownView(Android.App.Activity context)
        {
            this.context = context;
        }

        public void Show(View anchor, List<string> list, Action<string> selected, Action<bool> stateChanged)
        {
            Dismiss();
            // The row callback and the dismiss handler share this flag, so the closing reports
            // true only after a tap.
            bool chosen = false;
            View childlayout = context.LayoutInflater.Inflate(Resource.Layout.dropDown, null);
            childlayout.FindViewById<ListView>(Resource.Id.lvFilters).Adapter = new DropDownAdapterClasic(list, (Position) =>
            {
                // Set before Dismiss, so the DismissEvent it raises reads true.
                chosen = true;
                selected?.Invoke(list[Position]);
                Dismiss();
            });
            window = new PopupWindow(childlayout, anchor.Width, ViewGroup.LayoutParams.WrapContent)
            {
                OutsideTouchable = true,
            };
            window.DismissEvent += (sender, e) => stateChanged?.Invoke(chosen);
            window.SetBackgroundDrawable(new Android.Graphics.Drawables.BitmapDrawable());
            window.ShowAsDropDown(anchor, 0, 0);
        }

        public void Dismiss()
        {
            // Before the first Show there is no window, and after closing it no longer shows, so
            // these calls do nothing.
            if (window != null && window.IsShowing)
            {
                window.Dismiss();
            }
        }
    }
}
