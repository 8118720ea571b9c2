/*
 * Builds a custom dialog from the AlertDialog layout. NewInstance only stores the settings, and
 * each Show call inflates a fresh view and a new Dialog from them. The button handlers dismiss the
 * Dialog held in alertDialog.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Droid
{
    /// <summary>
    /// A message dialog with one or two buttons, shown like ChartDialog; each button closes it
    /// before its handler runs.
    /// </summary>
    public class AlertDialog
    {
        private Activity _context;
        private string _message;
        private string _butLeftText;
        private string _butRightText;
        private string _txtTitle;
        private bool _cancelable;

        private EventHandler _onButLeftClick;
        private EventHandler _onButRightClick;

        private Dialog alertDialog;

        /// <summary>
        /// The private constructor leaves NewInstance as the only way to make one.
        /// </summary>
        private AlertDialog() { }

        /// <summary>
        /// A dialog that is not cancelable closes only through its buttons.
        /// </summary>
        public static AlertDialog NewInstance(Activity context, string message, string butLeftOrCenter, string butRight = null, EventHandler onClickLeft = null, EventHandler onClickRight = null, string title = null, bool cancelable = true)
        {
            return new AlertDialog
            {
                _context = context,
                _message = message,
                _butLeftText = butLeftOrCenter,
                _butRightText = butRight,
                _onButLeftClick = onClickLeft,
                _onButRightClick = onClickRight,
                _txtTitle = title,
                _cancelable = cancelable
            };
        }

        public void Show()
        {
            // A new Dialog and view are made on every Show, so the handlers attached here never
            // pile up on an old view.
            alertDialog = new Dialog(_context);
            View view = _context.LayoutInflater.Inflate(Resource.Layout.AlertDialog, null);
            alertDialog.SetContentView(view);
            // A transparent window background means only the layout's own background shows.
            alertDialog.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);
            // The single cancelable flag controls both the back key and a touch outside the
            // dialog.
            alertDialog.SetCancelable(_cancelable);
            alertDialog.SetCanceledOnTouchOutside(_cancelable);

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
            TextView messageAlert = view.FindViewById<TextView>(Resource.Id.MessageAlert);
            Button butLeft = view.FindViewById<Button>(Resource.Id.leftButton);
            Button butRight = view.FindViewById<Button>(Resource.Id.rightButton);

            txtTitle.Typeface = Font.HelveticaBdCn;
            messageAlert.Typeface = Font.HelveticaCn;
            butLeft.Typeface = Font.HelveticaBdCn;
            butRight.Typeface = Font.HelveticaBdCn;

            // The title row stays hidden without a title.
            if (!string.IsNullOrEmpty(_txtTitle))
            {
                view.FindViewById<LinearLayout>(Resource.Id.LinearLayout1).Visibility = ViewStates.Visible;
                txtTitle.Text = _txtTitle;
            }
            messageAlert.Text = _message;

            butLeft.Text = _butLeftText;
            butLeft.Click += delegate { alertDialog.Dismiss(); };
            // The caller's handler gets the Button as sender, along with the Click event's
            // EventArgs.
            if (_onButLeftClick != null) { butLeft.Click += _onButLeftClick; }

            // Without right text the left button stands alone.
            if (string.IsNullOrEmpty(_butRightText))
            {
                // With no right text, a right handler that was passed in is never attached.
                butRight.Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.linearLayout3).Visibility = ViewStates.Gone;
            }
            else
            {
                butRight.Text = _butRightText;
                butRight.Click += delegate { alertDialog.Dismiss(); };
                if (_onButRightClick != null) { butRight.Click += _onButRightClick; }
            }

            // The dialog takes the full width, and its height wraps the content.
            alertDialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            alertDialog.Show();
        }
    }
}
