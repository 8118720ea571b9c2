using Android.Content;
using Android.Widget;

namespace Droid
{
	/// <summary>
	/// A text view for short texts in a box of fixed size, such as one letter of the speakers'
	/// A–Z index.
	/// </summary>
	public class AutoResizeTextView : TextView
	{
		public AutoResizeTextView(Context context) : base(context)
		{
		}
	}
}
