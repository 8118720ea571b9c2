using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Droid.Adapter
{
	/// <summary>
	/// The pictures picked for the next message, one page each, in the given pager.
	/// </summary>
	public class ChatViewPagerImgsAdapter : FragmentStatePagerAdapter
	{
		private readonly ViewPager viewPager;

		public ChatViewPagerImgsAdapter(FragmentManager fm, Context context, ViewPager viewPager) : base(fm)
		{
			this.viewPager = viewPager;
			Images = new List<Android.Net.Uri>();
			viewPager.Adapter = this;
		}

		public List<Android.Net.Uri> Images { get; }

		public override int Count
		{
			get { return Images.Count; }
		}

		/// <summary>
		/// Shows the pager with the last picked picture, or hides it when there is none.
		/// </summary>
		public void Refresh()
		{
			NotifyDataSetChanged();
			viewPager.Visibility = Images.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
			viewPager.SetCurrentItem(Images.Count - 1, true);
		}

		public override Fragment GetItem(int position)
		{
			return new ImgFragment { Uri = Images[position] };
		}

		class ImgFragment : Fragment
		{
			public Android.Net.Uri Uri { get; set; }

			public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			{
				var img = new ImageView(this.Context);
				img.SetScaleType(ImageView.ScaleType.FitCenter);
				img.LoadWithPicasso(Uri);
				return img;
			}
		}
	}
}
