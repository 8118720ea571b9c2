/*
 * Shows a DatePicker in a popup under an anchor view and reports the choice through a callback. Ok
 * passes the picked date, Clear passes null, and both close the popup. Only the latest popup is
 * tracked, and Show closes an open one before building a new one. Dismiss and IsShowing act on
 * that popup and also work when none has been shown.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;

namespace Droid
{
	public class DropDownDatePieckerView
	{
		private readonly Android.App.Activity context;

		private PopupWindow window;

		public DropDownDatePieckerView (Activity context)
		{
			this.context = context;
		}

		public void Show(View anchor, DateTime? date,  Action<DateTime?> dateSelected, bool overlap = false)
		{
			if (window != null && window.IsShowing) 
			{
				window.Dismiss();
			}

			LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Activity.LayoutInflaterService) ;

			View popupView = inflater.Inflate(Resource.Layout.DropDownLayout, null);
	
			var datePicker =  popupView.FindViewById<DatePicker> (Resource.Id.default_date_picker);
			var btnOk = popupView.FindViewById<Button> (Resource.Id.btnOk);
			var btnClear = popupView.FindViewById<Button> (Resource.Id.btnClear);

			btnOk.Text = Core.Lang.Screens.TGeneral.Ok;
			btnClear.Text = Core.Lang.Screens.TGeneral.Clear;

			// With no date given, the picker keeps its own default date.
			if (date.HasValue)
			{
				datePicker.DateTime = date.Value;
			}

			btnOk.Click += (sender, e) => {
				dateSelected(datePicker.DateTime);
				window.Dismiss();
			};

			btnClear.Click += (sender, e) => {
				dateSelected(null);
				window.Dismiss();
			};

			// The popup is as wide as the anchor and as tall as its content.
			window = new PopupWindow (popupView, anchor.Width, WindowManagerLayoutParams.WrapContent);

			window.OutsideTouchable = true;
			// On older Android versions a PopupWindow reacts to outside touches only when it has a
			// background, so an empty BitmapDrawable is set.
			window.SetBackgroundDrawable (new BitmapDrawable ());

			// Overlap moves the popup up by the anchor's measured height, so it covers the anchor
			// instead of sitting below it.
			if (overlap)
				window.ShowAsDropDown (anchor, 0, -anchor.MeasuredHeight);
			else
				window.ShowAsDropDown (anchor, 0, 0);
		}

		public void Dismiss()
		{
			if (window != null && window.IsShowing) 
			{
				window.Dismiss();
			}
		}

		public bool IsShowing
		{
			get
			{
				return window == null ? false: window.IsShowing;
			}
		}
	}
}
