/*
 * Shows an OxyPlot chart inside a custom Android dialog with an optional title and up to two
 * buttons. NewInstance only records the settings, turning null or empty texts into empty strings.
 * Nothing is built until Show inflates the layout, sizes the plot's fonts and padding to screen
 * density, adds a PlotView and wires the buttons. IsShow and Dissmis then act on the dialog that
 * the latest Show created.
 */
using System;
using OxyPlot.Xamarin.Android;
using OxyPlot;
using Android.App;
using Android.Views;
using OxyPlot.Series;
using Android.OS;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics;

namespace Droid
{
    public class ChartDialog 
    {
        private Android.App.Activity _context;
        private PlotModel _model;
        private string _butLeftText;
        private string _butRightText;
        private string _txtTitle;

        private EventHandler _onButLeftClick;
        private EventHandler _onButRightClick;

        private Dialog alertDialog;

        private ChartDialog() { }

        /// <summary>
        /// The private constructor forces creation through here. An empty left text together with
        /// an empty right text later hides the whole button row; an empty right text alone hides
        /// just the right button.
        /// </summary>
        public  static ChartDialog NewInstance(Android.App.Activity context, PlotModel model, string  butLeftOrCenter,string butRight = null,EventHandler onClickLeft= null, EventHandler onClickRight = null, string title = null)
        {
            ChartDialog @this = new ChartDialog();
            @this._context = context;
            @this._model = model;
            if (!string.IsNullOrEmpty(butLeftOrCenter))
                @this._butLeftText = butLeftOrCenter;
            else
                @this._butLeftText = string.Empty;
            if (!string.IsNullOrEmpty(butRight))
                @this._butRightText = butRight;
            else
                @this._butRightText = string.Empty;
            if(!string.IsNullOrEmpty(title))
                @this._txtTitle = title;
            else
                @this._txtTitle = string.Empty;

            @this._onButLeftClick = onClickLeft;
            @this._onButRightClick = onClickRight;
            return @this;
        }

        public void Show()
        {
            // Equal weights of 1 leave both button widths exactly as the layout defines them.
            Show(1, 1);
        }

        public void Show(float weightLeft, float weightRight)
        {
            float density = _context.Resources.DisplayMetrics.Density;
            // The passed PlotModel is changed in place. With density 2 the font size is 14 and the
            // padding 10; with density 3 the font size is 21 and the padding is capped at 15.
            this._model.DefaultFontSize = density * 7;
            _model.Padding = new OxyThickness(density * 5 < 15 ? density * 5 : 15);

            alertDialog = new Dialog(_context);
            View view = _context.LayoutInflater.Inflate(Resource.Layout.ChartDialol, null);

            // Weights are applied only when one of them differs from 1. Each button then gets
            // width 0, so the row splits its width by weight; for example, weights 2 and 1 give
            // the left button two thirds.
            if (weightLeft != 1 || weightRight  != 1)
            {
                Button butLeft = view.FindViewById<Button>(Resource.Id.leftButton);
                butLeft.LayoutParameters = new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, weightLeft);
                Button butRight = view.FindViewById<Button>(Resource.Id.rightButton);
                butRight.LayoutParameters = new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, weightRight);
            }

            alertDialog.SetContentView(view);

            // A transparent window background lets the layout's own drawing show in place of the
            // dialog's default background.
            alertDialog.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);


            LinearLayout rootView = view.FindViewById<LinearLayout>(Resource.Id.LinearLayout14);
            TextView MessageAlert = view.FindViewById<TextView>(Resource.Id.MessageAlert);
            LinearLayout titleView = view.FindViewById<LinearLayout>(Resource.Id.LinearLayout1);
            LinearLayout ButtonsLayot = view.FindViewById<LinearLayout>(Resource.Id.LinearLayout5);



            PlotView base_view = new PlotView(_context);
            base_view.Model = _model;
            ViewGroup.LayoutParams  lparams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                        ViewGroup.LayoutParams.WrapContent);
            rootView.AddView(base_view, lparams);


            MessageAlert.Typeface = Font.HelveticaBdCn;

            // Without a title, the title row keeps whatever visibility the layout gives it.
            if (!string.IsNullOrEmpty(_txtTitle))
            {
                titleView.Visibility = ViewStates.Visible;
                MessageAlert.Text = _txtTitle;
            }


            if (string.IsNullOrEmpty(_butRightText) && string.IsNullOrEmpty(_butLeftText))
            {
                ButtonsLayot.Visibility = ViewStates.Gone;
            }
            else
            {
                Button butPositive = view.FindViewById<Button>(Resource.Id.leftButton);
                Button butNegative = view.FindViewById<Button>(Resource.Id.rightButton);

                butPositive.Typeface = Font.HelveticaBdCn;
                butNegative.Typeface = Font.HelveticaBdCn;

                butPositive.Text = _butLeftText;

                // The dismiss handler is added before the caller's handler, so on click the dialog
                // closes first and the caller's handler runs after it.
                butPositive.Click += delegate
                {
                    alertDialog.Dismiss();
                };
                if (_onButLeftClick != null) { butPositive.Click += _onButLeftClick; }

                // With only a left text, the right button and the linearLayout3 view are both
                // hidden, leaving the left button alone in the row.
                if (string.IsNullOrEmpty(_butRightText))
                {
                    butNegative.Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.linearLayout3).Visibility = ViewStates.Gone;
                }
                else
                {

                    butNegative.Text = _butRightText;
                    butNegative.Click += delegate
                    {
                        alertDialog.Dismiss();
                    };
                    if (_onButRightClick != null) { butNegative.Click += _onButRightClick; }
                }
            }


            // Looks up the platform title divider by name and hides it when the dialog has one, so
            // no line shows above the content.
            var titleDivider = _context.Resources.GetIdentifier("android:id/titleDivider", null, null);
            View ViewTitle = alertDialog.FindViewById(titleDivider);

            if (ViewTitle != null)
            {
                ViewTitle.Visibility = ViewStates.Gone;
            }

            Window window = this.alertDialog.Window;
            // A full-width, content-height window lets the chart span the screen width.
            window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            alertDialog.Show();
        }

        /// <summary>
        /// Returns false before any Show call; after that it reflects the dialog from the latest
        /// Show.
        /// </summary>
        public bool IsShow()
        {
            if (alertDialog != null)
            {
                return alertDialog.IsShowing;
            }
            return false;
        }

        public void Dissmis()
        {
            if (alertDialog != null)
                alertDialog.Dismiss();
        }

    }






}
