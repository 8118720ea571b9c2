/*
 * Shows the speakers of one event. OnCreate inflates the layout into the base activity's content
 * area, shows the loading dialog and asks the service for the speakers of the event id given in
 * the "idEvent" extra, or -1 when that extra is missing. The callback hides the dialog, stops on a
 * network error and otherwise fills the list through an EventSpeakersAdapter.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core;
using Core.Lang;
using Core.ViewModels;

namespace Droid
{
	[Activity(Label = "EventSpeakersActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class EventSpeakersActivity : BaseActivity
	{
        private ListView listView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.LayoutInflater.Inflate(Resource.Layout.EventSpeakersLayout, mainContent, true);

            var tvTitle = FindViewById<TextView>(Resource.Id.TitleText);
            listView = FindViewById<ListView>(Resource.Id.listView);

            tvTitle.Text = Core.Lang.Screens.TEventSpeakers.Title;
            tvTitle.Typeface = Font.HelveticaBdCn;

            this.ShowLoadingView();
            MainApp.Instance.EventAndSpeakersService.GetEventSpeakers(Intent.GetIntExtra("idEvent", -1), OnCallBack);
        }

        void OnCallBack(EventSpeakerModel[] speakers, Core.Net.NetError error)
        {
            this.HideLoadingView();

            if (this.HasNetError(error))
                return;

            // The array is copied into a new list because the adapter takes a List.
            listView.Adapter = new EventSpeakersAdapter(new List<EventSpeakerModel>(speakers), this);
        }

        /// <summary>
        /// The adapter shows the loading dialog before it opens a survey, so hiding it here clears
        /// the dialog when the user comes back to this screen.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            this.HideLoadingView();
        }
	}
}
