/*
 * Puts a list of image URLs into a ViewPager, one fragment per image, and can draw a row of page
 * dots in a given LinearLayout. The dots are built only for two or more images. Each dot
 * subscribes to a private PositionChanged event and tints itself when its index matches the
 * selected page, so one dot at a time carries the colour filter. The pager's PageSelected event
 * raises PositionChanged.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.OS;

namespace Droid
{
	public class ImgSliderManager
	{
		/// <summary>
		/// This grey tint marks the dot of the current page.
		/// </summary>
		private Color _filterColor;
		/// <summary>
		/// Every dot adds its own handler here, and PageSelected raises the event with the new page
		/// index.
		/// </summary>
		private event Action<int> PositionChanged;

		public ImgSliderManager(global::Android.Support.V4.App.FragmentManager fm, Context context, List<string> images, ViewPager viewPager, LinearLayout pageCount = null)
		{
			// The adapter is set before the early return below, so the images show even without
			// dots.
			viewPager.Adapter = new ImgSliderAdapter(fm, context, images);
            _filterColor = new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.greyish_four));

            var listImg = new List<ImageView>();
            var size = context.Resources.GetDimensionPixelSize(Resource.Dimension.event_details_item_width);
            var layoutParams = new ViewGroup.LayoutParams(size, size);
            // Spacers are a third of the dot size wide and as tall as a dot.
            var viewParams = new ViewGroup.LayoutParams(size / 3, size);

            // With one image or no dot container, no dots are drawn and no page listener is added.
            if (images.Count <= 1 || pageCount == null)
                return;

            for (int i = 0; i < images.Count; i++)
            {
                ImageView img = new ImageView(context);
                img.LayoutParameters = layoutParams;
                img.SetImageResource(Resource.Drawable.point);
                img.Tag = i;
				pageCount.AddView(img);
                listImg.Add(img);

                // A spacer goes between dots but not after the last one, so n images give n dots
                // and n-1 spacers.
                if (i < images.Count - 1)
                {
                    View view = new View(context);
                    view.LayoutParameters = viewParams;
					pageCount.AddView(view);
                }

                // Each handler captures its own img and compares the dot's Tag with the selected
                // page. The matching dot is tinted and every other dot has its tint cleared.
                this.PositionChanged += pos =>
                {
                    if ((int)img.Tag == pos)
                        img.SetColorFilter(_filterColor);
                    else
                        img.ClearColorFilter();
                };
            }

            // The first dot is tinted here so the starting page is marked before any page change.
            listImg[0].SetColorFilter(_filterColor);

            viewPager.PageSelected += (s, e) =>
            {
                PositionChanged(e.Position);
            };
		}

		/// <summary>
		/// Each page fragment is created fresh in GetItem and reads its URL from this adapter's
		/// images list.
		/// </summary>
		class ImgSliderAdapter : FragmentStatePagerAdapter
		{
			private readonly Context context;
			private readonly List<string> images;

			public ImgSliderAdapter(FragmentManager fm, Context context, List<string> images) : base(fm)
			{
				this.context = context;
				this.images = images;
			}

			public override int Count
			{
				get
				{
					if (images != null)
						return images.Count;
					return 0;
				}
			}

			public override global::Android.Support.V4.App.Fragment GetItem(int position)
			{
				return ImgSliderFragmentManager.NewInstance(position, this.context, this);
			}

			class ImgSliderFragmentManager : global::Android.Support.V4.App.Fragment
			{
				private int _page;
				private ImgSliderAdapter _adapter;

				private ImageView img;

				public ImgSliderFragmentManager()
				{
				}

				/// <summary>
				/// The page index and adapter are set as fields on the new fragment, not passed in
				/// an arguments bundle.
				/// </summary>
				public static ImgSliderFragmentManager NewInstance(int page, Context _context, ImgSliderAdapter adapter)
				{
					return new ImgSliderFragmentManager { _page = page, _adapter = adapter };
				}

				public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
				{
					// Each page is a single ImageView built in code that fits the picture inside
					// its bounds, with no layout file.
					img = new ImageView(this.Context);
					img.SetScaleType(ImageView.ScaleType.FitCenter);
					img.LoadWithPicasso(_adapter.images[_page]);
					return img;
				}

				/// <summary>
				/// The reference to the ImageView is dropped and a collection is requested so that
				/// the view and its bitmap can be freed after the page goes.
				/// </summary>
				public override void OnDestroy()
				{
                    base.OnDestroy();
					img = null;
					GC.Collect();
				}
			}
		}
	}
}
