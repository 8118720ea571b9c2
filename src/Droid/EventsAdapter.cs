/*
 * Renders the event rows of a list. Each row shows the category colour strip and logo, the event
 * type's banner framed in the category colour, the start day and month with the year below, and
 * the city, title and location. GetView inflates a row once and caches its views in a ViewHolder
 * kept on the row's Tag. The category colour is made to start with "#" and written back into the
 * model, which the details page parses without adding the prefix again.
 */
using System;
using System.Collections.Generic;

using Droid.Extensions;
using Core.ViewModels;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

namespace Droid
{

	public class EventsAdapter : BaseAdapter
	{
		#region Variables

		/// <summary>
		/// Held as given, without a copy; Count treats a null list as empty.
		/// </summary>
		List<EventModel> list;
		Context          context;
		#endregion


		#region Constructor

		public EventsAdapter(List<EventModel> list, Context context)
		{
			this.list    = list;
			this.context = context;

		}

		#endregion


		#region Base Methods

		public override int Count
		{
			get 
			{
				if (list == null)
					return 0;
				
				return list.Count;
			}
		}

		/// <summary>
		/// Rows are not exposed as Java objects, so GetItem always returns null.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			ViewHolder holder;

			if (view == null)
			{
				// The inflater comes from the parent's context, not from the context field.
				LayoutInflater inflater = parent.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;

				view = inflater.Inflate(Resource.Layout.EventsLine, null);

				holder = new ViewHolder();
				holder.LyColor    = view.FindViewById<LinearLayout> (Resource.Id.lyColor);
				holder.ImgBanner  = view.FindViewById<ImageView>    (Resource.Id.imgBanner);
				holder.ImgLogo    = view.FindViewById<ImageView>    (Resource.Id.imgLogo);
				holder.LyBanner   = view.FindViewById<LinearLayout> (Resource.Id.lyBanner);
				holder.LyLogo     = view.FindViewById<LinearLayout> (Resource.Id.lyLogo);
				holder.TxtDate    = view.FindViewById<TextView>     (Resource.Id.txtDate);
				holder.TxtYear    = view.FindViewById<TextView>     (Resource.Id.txtYear);
				holder.ImgLocation= view.FindViewById<ImageView>    (Resource.Id.imgLocation);
				holder.TxtLocation= view.FindViewById<TextView>     (Resource.Id.txtLocation);
				holder.TxtTitle   = view.FindViewById<TextView>     (Resource.Id.txtPageTitleNameToolbar);
				holder.TxtAddress = view.FindViewById<TextView>     (Resource.Id.txtCityAndCountry);

				holder.TxtDate.Typeface=Droid.Font.HelveticaCn;
				holder.TxtYear.Typeface=Droid.Font.HelveticaCn;
				holder.TxtLocation.Typeface=Droid.Font.HelveticaCn;
				holder.TxtTitle.Typeface   =Droid.Font.HelveticaBdCn;
				holder.TxtAddress.Typeface =Droid.Font.HelveticaCn;


				view.Tag = holder;
			}
			else
			{
				holder = (ViewHolder)view.Tag;
			}

			// Set on each bind, so a recycled holder records the row it now shows.
			holder.Position = position;

			EventModel item = list[position]; 

			// A colour may arrive without "#"; the prefix is added once and kept in the model, so
			// "FF0000" becomes "#FF0000" before it is parsed.
			if (!item.EventCategory.Color.Contains ("#")) {
				item.EventCategory.Color = "#" + item.EventCategory.Color;
			}
			Color categoryColor = Color.ParseColor (item.EventCategory.Color);
			// Exceptions thrown while setting the strip colour are swallowed, so the rest of the
			// row still binds.
			try 
			{
				if (!item.EventCategory.Color.Contains ("#")) {
					item.EventCategory.Color = "#" + item.EventCategory.Color;
				}
				holder.LyColor.SetBackgroundColor (categoryColor);
			}
			catch 
			{
				
			}
						
			// Shown as day / month with no zero padding, e.g. 5 / 3; the year goes on its own
			// line. An event without a start date shows neither.
			holder.TxtDate.Text = item.StartDate != null ? item.StartDate.Date.Day.ToString() + " / " + item.StartDate.Date.Month.ToString() : string.Empty;
			holder.TxtYear.Text = item.StartDate != null ? item.StartDate.Date.Year.ToString() : string.Empty;
			holder.TxtLocation.Text = item.City;
			holder.TxtTitle.Text    = item.Title;
			holder.TxtAddress.Text  = item.Location;

			// The logo comes from the event's category and the banner from its event type, both
			// loaded rounded with sizes converted from dp.
			holder.ImgLogo.LoadWithPicassoRounded(item.EventCategory.Logo, Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(7), Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(0));
			holder.ImgBanner.LoadWithPicassoRounded(item.EventType.Banner, Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(10), Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(2));

			if (!item.EventCategory.Color.Contains ("#")) {
				item.EventCategory.Color = "#" + item.EventCategory.Color;
			}
			// The banner's frame uses the same category colour as the strip.
			holder.LyBanner.AddRoundBackground (Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(7), Ralrarex.Droid.Extensions.IntExtenstion.DpToPixel(1), Color.ParseColor (item.EventCategory.Color));


			return view;
		}

		#endregion


		#region Classes

		class ViewHolder : Java.Lang.Object
		{
			/// <summary>
			/// Updated on every bind to the row's current position.
			/// </summary>
			public int      Position          { get; set; }

			public LinearLayout LyColor  { get; set; }
			public ImageView ImgBanner { get; set; }
			public ImageView ImgLogo  { get; set; }

			public LinearLayout LyBanner  { get; set; }
			public LinearLayout LyLogo  { get; set; }
			public TextView TxtDate    { get; set; }
			public TextView TxtYear  { get; set; }

			public ImageView ImgLocation  { get; set; }
			public TextView TxtLocation    { get; set; }

			public TextView TxtTitle  { get; set; }
			public TextView TxtAddress    { get; set; }

			public ImageView ImgNext { get; set; }
		}

		#endregion
	}
}
