using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.Facade;
using Core.Lang;
using Core.ViewModels;

namespace Droid
{
	[Activity(Label = "EventSpeakersActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class EventSpeakersActivity : BaseActivity
	{
        private ListView listView;

        void OnCallBack(EventSpeakerModel[] eventList, Core.Net.NetError error)
        {
            // The loader is hidden before the error check so it closes on failure too.
            this.HideLoadingView();

            if (this.HasNetError(error))
                return;

            listView.Adapter = new EventSpeakersAdapter(new List<EventSpeakerModel>(eventList), this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Hides any loader left from opening a survey once this screen returns to the front.
            this.HideLoadingView();
        }
	}
}
