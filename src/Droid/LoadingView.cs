/*
 * Keeps one progress dialog for the whole process in a static field and shows or hides it through
 * extension methods on Context. Showing does nothing while a dialog is already up, and hiding
 * dismisses it and clears the field. Because nested shows collapse into one dialog, a single hide
 * closes it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Droid
{
	public static class LoadingView
	{
		private static ProgressDialog _progressDialog;

		public static void ShowLoadingView(this Context context)
		{
            if (_progressDialog != null && _progressDialog.IsShowing)
                return;
			_progressDialog = ProgressDialog.Show(context, string.Empty, string.Empty, false);
            // After the dialog is shown, its content is replaced with the loader layout, so the
            // empty title and message passed to Show are never seen.
            _progressDialog.SetContentView(Resource.Layout.loader_loader);
		}

		public static void HideLoadingView(this Context context)
		{
            if (_progressDialog == null || !_progressDialog.IsShowing)
                return;
			_progressDialog.Dismiss();
            _progressDialog = null;
		}
	}
}
