/*
 * Binds event speakers to rows inflated from item_event_speakers, with a survey link on rows whose
 * speaker has a survey. Each new row gets its holder and one touch handler on the survey area.
 * Every bind writes the current position into the holder, so the handler always opens the survey
 * of the item the row shows now. Opening a survey shows the loading dialog, puts the survey into
 * StorageHelper and starts SurveyActivity; a missing survey gives an error toast instead.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Core.Helper;
using Core.Lang;
using Core.ViewModels;
using Droid.Adapter;
using Java.Lang;
using Newtonsoft.Json;
using String = System.String;

namespace Droid
{
    public class EventSpeakersAdapter : BaseAdapter
	{
        private List<EventSpeakerModel> list;
		private Activity activity;

        public EventSpeakersAdapter (List<EventSpeakerModel> list, Activity activity)
		{
			this.list = list;
			this.activity = activity;
		}

		public override int Count
		{
			get
			{
                // A null list counts as empty, so the list shows no rows instead of throwing.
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

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			var item = list[position];

			ViewHolder viewholder;
			if (view == null)
			{
				// The inflater comes from the parent's context, not from the stored activity.
				var inflater = parent.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
				view = inflater.Inflate(Resource.Layout.item_event_speakers, null);

				viewholder = new ViewHolder();
                viewholder.ImgSpeaker = view.FindViewById<ImageView>(Resource.Id.image_speaker);

                viewholder.TxtName = view.FindViewById<TextView>(Resource.Id.text_name);
                viewholder.TxtEventTitle = view.FindViewById<TextView>(Resource.Id.txt_event_title);
                viewholder.TxtInterventionTitle = view.FindViewById<TextView>(Resource.Id.txt_intervention_title);
                viewholder.TxtDetails = view.FindViewById<TextView>(Resource.Id.text_details);
                viewholder.TxtHourStart = view.FindViewById<TextView>(Resource.Id.text_hour_start);
                viewholder.TxtHourStop = view.FindViewById<TextView>(Resource.Id.text_hour_stop);

				viewholder.LySurvey = view.FindViewById<LinearLayout>(Resource.Id.ly_survey);

                var txtSurvey = view.FindViewById<TextView>(Resource.Id.txt_survey);
                txtSurvey.Text = Core.Lang.Screens.TEventDetails.Survey;

                viewholder.TxtName.Typeface = Font.HelveticaBdCn;
                viewholder.TxtEventTitle.Typeface = Font.HelveticaBdCn;
                viewholder.TxtInterventionTitle.Typeface = Font.HelveticaCn;
                viewholder.TxtHourStart.Typeface = Font.HelveticaCn;
                viewholder.TxtHourStop.Typeface = Font.HelveticaCn;
                viewholder.TxtDetails.Typeface = Font.HelveticaCn;
                txtSurvey.Typeface = Font.HelveticaCn;

                // The lambda captures this row's holder, not the position. The touch handler is
                // attached only when the row is created, yet a reused row serves many positions,
                // so it reads holder.Position at touch time.
                var holder = viewholder;
                viewholder.LySurvey.OnTouch(() =>
                    {
                        activity.ShowLoadingView();
                        // The dialog shown here is hidden by the activity's OnResume when the user
                        // returns.
                        GoNextScreen(list[holder.Position].Survey);
                    });

				view.Tag = viewholder;
			}
			else
			{
				viewholder = (ViewHolder)view.Tag;
			}

			// This must run on every bind, including reused rows, or the survey handler would open
			// the survey of an earlier item.
			viewholder.Position = position;
			
			viewholder.TxtName.Text = item.NameSpeaker;
			viewholder.TxtEventTitle.Text = item.TitleEvent;
			viewholder.TxtInterventionTitle.Text = item.TitleSpeech;
            // Shows start time as HH:mm with leading zeros, e.g. 9:05; none for a speech without a date.
            viewholder.TxtHourStart.Text = item.StartDate != null ? item.StartDate.Date.Hour.ToString("00") + ":" + item.StartDate.Date.Minute.ToString("00") : string.Empty;
            // Both fields are cleared on every bind so a reused row drops text from its earlier
            // item. Details are then filled only when the item has a description.
            viewholder.TxtHourStop.Text = string.Empty;
            viewholder.TxtDetails.Text = string.Empty;
            
            if (!string.IsNullOrEmpty(item.DescriptionSpeech))
            {
                // URLs in the description are formatted into the styled text, and
                // LinkMovementMethod below makes those links clickable.
                viewholder.TxtDetails.TextFormatted = StringExtensions.Formatted(StringExtension.FormatUrl(item.DescriptionSpeech));
            }
			viewholder.TxtDetails.MovementMethod = LinkMovementMethod.Instance;
			
			// A null image falls back to a placeholder drawable, which also replaces a picture
			// left over in a reused row.
			if (item.ImageSpeaker != null)
			{
                viewholder.ImgSpeaker.LoadWithPicasso(item.ImageSpeaker,circle: true);
			}
			else
			{
                viewholder.ImgSpeaker.SetImageResource(Resource.Drawable.empty_speaker_details);
			}

            // The survey area is set on every bind, hidden when the item has no survey.
            viewholder.LySurvey.Visibility = item.Survey == null ? ViewStates.Gone : ViewStates.Visible;
			
			return view;
		}

        /// <summary>
        /// A null survey shows a short error toast and goes no further. Otherwise the survey goes
        /// to the next screen through StorageHelper under the key "SurveyActivity" rather than
        /// through the intent.
        /// </summary>
        void GoNextScreen(SurveyModel survey)
        {
            if (survey == null)
            {
                Toast.MakeText(activity, Core.Lang.Screens.TGeneral.Error, ToastLength.Short).Show();
                return;
            }
            StorageHelper.Add("SurveyActivity", survey);
            activity.StartActivity(typeof(SurveyActivity));
        }

		/// <summary>
		/// Position is the item index this row shows at the moment, and the survey touch handler
		/// reads it.
		/// </summary>
		private class ViewHolder : Java.Lang.Object
		{
			public int Position { get; set; }
            public ImageView ImgSpeaker { get; set; }
            public TextView TxtName { get; set; }
            public TextView TxtEventTitle { get; set; }
            public TextView TxtInterventionTitle { get; set; }
			public TextView TxtDetails { get; set; }
			public TextView TxtHourStart { get; set; }
			public TextView TxtHourStop { get; set; }
			public LinearLayout LySurvey { get; set; }
		}
	}
}
