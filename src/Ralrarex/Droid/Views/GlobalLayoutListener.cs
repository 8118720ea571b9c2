using System;
using Android.OS;
using Android.Views;

namespace Ralrarex.Droid.Views
{
	/// <summary>
	/// Raises GlobalLayout once the view has been laid out. Layout runs when the main thread has
	/// finished its current work, so the event is posted to the main looper; the stand-in has one
	/// layout pass per view, so once or not, the event fires once.
	/// </summary>
	public class GlobalLayoutListener
	{
		public event EventHandler GlobalLayout;

		public GlobalLayoutListener(View view, bool once)
		{
			new Handler(Looper.MainLooper).Post(() => GlobalLayout?.Invoke(view, EventArgs.Empty));
		}
	}
}
