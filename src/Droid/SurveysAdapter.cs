/*
 * Lists surveys from surveys_item rows and filters them by a text query and a calendar day. The
 * adapter keeps the full list it was given and a current list that is either that same list or a
 * filtered copy. Count, the indexer and GetView all read the current list. The two public Update
 * overloads store a new filter value and rebuild the current list only when the value changes. The
 * rebuild then notifies the list on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Core.Helper;
using Core.Lang;
using Core.ViewModels;
using Java.Lang;
using Newtonsoft.Json;
using String = System.String;

namespace Droid
{
	public class SurveysAdapter : BaseAdapter
	{
        private List<SurveyModel> list;
		/// <summary>
		/// This is the unfiltered source, and every filter starts again from it.
		/// </summary>
		private List<SurveyModel> fullList;
		private Activity context;
		private string _query;
		private DateTime? _date;

        public SurveysAdapter (List<SurveyModel> list, Activity context)
		{
			this.fullList = list;
			this.list = list;
			this.context = context;
		}

		public void Update(DateTime? date)
		{
			// Nullable equality treats two nulls as equal, and it compares full DateTime values,
			// so the same day at a different time still refilters.
			if (!date.Equals(_date))
			{
				_date = date;
				Update();
			}
		}
		public void Update(string query)
		{
			// A refilter runs whenever no query is stored yet or the new query differs from the
			// stored one.
			if (string.IsNullOrEmpty(_query) || !_query.Equals(query))
			{
				_query = query;
				Update();
			}
		}

		private void Update()
		{
			// With no query and no date, the full list is restored without copying.
			if (string.IsNullOrEmpty(_query) && _date == null)
			{
				this.list = this.fullList;
				context.RunOnUiThread(() => NotifyDataSetChanged());
				return;
			}

			// The query matches a title in any case; "ann" matches a title containing "Annual".
			// The date matches when year, month and day agree, whatever the time. An empty query
			// string passes the text test for every survey, since every string contains "".
			this.list = this.fullList.Where(survey =>
				(_query == null || survey.SurveyOwner.Title.ToLower().Contains(_query.ToLower())) &&
                (!_date.HasValue || (survey.Date.Year == _date.Value.Year && survey.Date.Month == _date.Value.Month && survey.Date.Day == _date.Value.Day))).ToList();
			// The notify is posted to the UI thread, so Update may be called from another thread.
			context.RunOnUiThread(()=> NotifyDataSetChanged());
		}

		/// <summary>
		/// The indexer reads the filtered list, so an index matches the row the user sees.
		/// </summary>
		public SurveyModel this[int indx]
		{
			get { return this.list[indx]; }
		}

		public override int Count
		{
			get
			{
                if (list == null)
                    return 0;
				return list.Count;
			}
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Views are found and fonts set only for a newly inflated row. The texts are refilled on
		/// every bind.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			ViewHolder viewholder;
			if (view == null)
			{
				var inflater = parent.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                view = inflater.Inflate(Resource.Layout.surveys_item, null);

				viewholder = new ViewHolder();
                viewholder.TxtTitle = view.FindViewById<TextView>(Resource.Id.txt_title);
                viewholder.TxtSubTitle = view.FindViewById<TextView>(Resource.Id.txt_sub_title);
                viewholder.TxtDetails = view.FindViewById<TextView>(Resource.Id.text_details); 
                viewholder.TxtDayMonth = view.FindViewById<TextView>(Resource.Id.txt_day_month);
                viewholder.TxtYear = view.FindViewById<TextView>(Resource.Id.txt_year);
                viewholder.TxtTitle = view.FindViewById<TextView>(Resource.Id.txt_title);

                viewholder.TxtTitle.Typeface = Font.HelveticaBdCn;
                viewholder.TxtSubTitle.Typeface = Font.HelveticaCn;
                viewholder.TxtDayMonth.Typeface = Font.HelveticaCn;
                viewholder.TxtYear.Typeface = Font.HelveticaCn;
                viewholder.TxtDetails.Typeface = Font.HelveticaCn;

				view.Tag = viewholder;
			}
			else
			{
				viewholder = (ViewHolder)view.Tag;
			}

			viewholder.Position = position;
            var item = list[position];

            viewholder.TxtTitle.Text = item.SurveyOwner.Title;
            viewholder.TxtSubTitle.Text = item.SurveyOwner.SubTitle;

            // Details are cleared first, so a reused row shows nothing when the item has no
            // description.
            viewholder.TxtDetails.Text = string.Empty;
            if (!string.IsNullOrEmpty(item.Description))
            {
                viewholder.TxtDetails.TextFormatted = StringExtensions.Formatted(StringExtension.FormatUrl(item.Description));
            }

            // Day and month are not zero-padded, giving for example "5 / 3".
            viewholder.TxtDayMonth.Text = item.Date.Day + " / " + item.Date.Month;
            viewholder.TxtYear.Text = item.Date.Year.ToString();
			
			return view;
		}

		private class ViewHolder : Java.Lang.Object
		{
			public int Position { get; set; }
            public TextView TxtTitle { get; set; }
            public TextView TxtSubTitle { get; set; }
            public TextView TxtDetails { get; set; }
            public TextView TxtDayMonth { get; set; }
			public TextView TxtYear { get; set; }
			public ImageView ImgNext { get; set; }
		}
	}
}
