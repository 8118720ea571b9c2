/*
 * Shows the event list and opens an event's details on tap. The list is fetched from the events
 * service on resume, but only while the list view has no adapter. OnLeaveActivity drops the list
 * and the adapter, so the next resume fetches again. The tapped event reaches the details screen
 * through StorageHelper, under that screen's key.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.Lang;
using Core.Lang.Screens;
using Core.Net;
using Core.ViewModels;
using Core.Services;
using Core;
using Core.Helper;
using Java.Util;

namespace Droid
{
[Activity(Label = "EventListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
public class EventsActivity : BaseActivity{
    ListView listView;
    List<EventModel> eventList;

    #region load content

    protected override void OnCreate (Bundle savedInstanceState)
    {
        base.OnCreate (savedInstanceState);
        ColorSelectedItem (MenuEnum.Events);

        this.LayoutInflater.Inflate (Resource.Layout.EventsLayout, mainContent, true);

        var tvTitle = FindViewById<TextView>(Resource.Id.TitleText);
        listView = FindViewById<ListView> (Resource.Id.listView);

        tvTitle.Text = TEvents.Title;

        tvTitle.Typeface = Font.HelveticaBdCn;

        listView.ItemClick += OnItemClick;
    }

    protected override void OnLeaveActivity() {
        System.Console.Out.WriteLine("#####:events:#####");

        this.eventList = null;
        listView.Adapter = null;
    }

    protected override void OnNewIntent(Intent intent) {
        base.OnNewIntent(intent);
        this.Intent = intent;
    }

    protected override void OnResume() {
        base.OnResume();

        // An adapter that is still set means the content is loaded, so the reload is skipped.
        if (listView.Adapter != null) return;

        LoadContent();

    }

    void LoadContent(){

        LoadingView.ShowLoadingView (this);
        MainApp.Instance.EventAndSpeakersService.GetEvents (OnCallBack);
    }
    #endregion

    void OnCallBack(EventModel[] eventArray, NetError error)
    {
        LoadingView.HideLoadingView(this);

        // On a network error or a null array no adapter is set, so a later resume tries again.
        if (this.HasNetError(error))
            return;

        if (eventArray == null)
            return;

        eventList = new List<EventModel>(eventArray);
        listView.Adapter = new EventsAdapter(eventList,  this);
    }

    void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
        // eventList is the same list the adapter shows, so the click position indexes it directly.
        StorageHelper.Add<EventModel>(EventDetailsActivity.STORAGEKEY, eventList[e.Position]);
        StartActivity (typeof (EventDetailsActivity));
    }
}
}
