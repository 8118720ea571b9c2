using Android.App;

namespace Ralrarex.Droid.Extensions
{
	public static class IntExtenstion
	{
		/// <summary>
		/// Density-independent pixels to screen pixels, e.g. 7 dp on a density-2 screen gives 14 px.
		/// </summary>
		public static int DpToPixel(int dp)
		{
			return (int)(dp * Application.Context.Resources.DisplayMetrics.Density);
		}
	}
}
