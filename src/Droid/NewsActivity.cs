/*
 * Shows one of three lists, news, downloads or notifications, chosen by the string extra stored
 * under TYPE. OnResume loads only when the list view has no adapter, and it reads the type from
 * the current Intent, which OnNewIntent replaces. LoadContent starts the matching service call,
 * highlights the menu entry and sets the title. News and downloads share OnCallBack and open a
 * details screen on tap. Notifications fill listNotificationModel, update the badge and are marked
 * read on tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.Helper;
using Core.Lang;
using Core.Lang.Screens;
using Core.Services;
using Core.ViewModels;
using Droid.Adapter;

namespace Droid {
    [Activity(Label = "NewsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewsActivity : BaseActivity {
        public const string TYPE = "type";

        ListView listNews;
        TextView txtTitle;

        List<NotificationModel> listNotificationModel;
        List<NewsModel> listModel;

        /// <summary>
        /// Inside this class, Type names these constants and hides System.Type.
        /// </summary>
        public static class Type {
            public const string NEWS = "news";
            public const string DOWNLOADS = "downloads";
            public const string NOTIFICATIONS = "notifications";
        }

        protected override void OnCreate (Bundle savedInstanceState) {
            base.OnCreate (savedInstanceState);
            this.LayoutInflater.Inflate (Resource.Layout.NewsLayout, mainContent, true);

            txtTitle = FindViewById<TextView>(Resource.Id.TitleText);
            listNews = FindViewById<ListView> (Resource.Id.listView);

            txtTitle.Typeface = Font.HelveticaBdCn;

            listNews.ItemClick += OnItemSelected;
        }

        protected override void OnLeaveActivity() {
            System.Console.Out.WriteLine("#####:news:#####");

            this.listModel = null;
            this.listNotificationModel = null;
            listNews.Adapter = null;
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            this.Intent = intent;
        }

        protected override void OnResume() {
            base.OnResume();

            if (listNews.Adapter != null) return;

            String type = Intent.GetStringExtra (TYPE);
            LoadContent (type);
        }

        void LoadContent(string type) {
            // A missing or unknown type matches no case: nothing loads, no loading view shows and
            // the title stays unset.
            switch (type) {
                case Type.NEWS:
                    LoadingView.ShowLoadingView (this);
                    MainApp.Instance.NewsService.GetNews (OnCallBack);
                    ColorSelectedItem (MenuEnum.News);
                    txtTitle.Text = TNews.Title;
                    break;
                case Type.DOWNLOADS:
                    LoadingView.ShowLoadingView (this);
                    // Downloads arrive as NewsModel items through the same callback as news.
                    MainApp.Instance.NewsService.GetDownloads (OnCallBack);
                    ColorSelectedItem (MenuEnum.Download);
                    txtTitle.Text = TDownload.Title;
                    break;
                case Type.NOTIFICATIONS:
                    LoadingView.ShowLoadingView (this);
                    MainApp.Instance.NewsService.GetNotifications (OnNotificationCallBack);
                    ColorSelectedItem (MenuEnum.Notifications);
                    txtTitle.Text = TNotification.Title;
                    break;
            }

        }

        /// <summary>
        /// Resets the unread badge to the number of unread notifications kept on the device.
        /// </summary>
        void OnNotificationCallBack(IList<NotificationModel> result, Core.Net.NetError error) {
            LoadingView.HideLoadingView(this);

            if (this.HasNetError(error))
                return;

            this.listNotificationModel = new List<NotificationModel> (result);

            // E.g. 5 notifications received, 2 of them read, gives a badge of 3.
            Badge.Count = listNotificationModel.Where (x => x.Read == false).Count ();

            listNews.Adapter = new Droid.Adapter.NotificationAdapter(this, listNotificationModel);
        }

        void OnCallBack(IList<NewsModel> result, Core.Net.NetError error)
        {
            LoadingView.HideLoadingView(this);

            if (this.HasNetError(error))
                return;

            // The copy becomes the adapter's data and the source the tap handler looks positions
            // up in.
            this.listModel = new List<NewsModel> (result);
            listNews.Adapter = new Droid.Adapter.NewsAdapter(this, listModel);
        }

        void OnItemSelected(object sender, AdapterView.ItemClickEventArgs e) {

            // The type is read again from the Intent, so it must still match the list currently
            // shown.
            string type = Intent.GetStringExtra (TYPE);

            switch (type) {
                case Type.NOTIFICATIONS:
                    Toast.MakeText(this, "Item selected : " + e.Position, ToastLength.Short).Show();
                    // The item is marked read here, in the stored notifications and on the server,
                    // and the badge counts the stored unread ones left, also those this list misses.
                    listNotificationModel [e.Position].Read = true;
                    // Only the Id is sent to the notification manager.
                    MainApp.Instance.NotificationManager.ReadNotification (new TalraFen.Api.Models.NotificationModel { Id = listNotificationModel [e.Position].Id });

                    // The error argument is ignored; the badge takes whatever count the callback
                    // passes.
                    MainApp.Instance.NewsService.GetNotificationsNr ((count, error) => Badge.Count = count);

                    ((NotificationAdapter)listNews.Adapter).NotifyDataSetChanged ();
                    break;
                default:

                    // News and downloads both store the tapped item under the details screen's key
                    // and forward the type extra to it.
                    StorageHelper.Add<NewsModel>("NewDetailsActivity", this.listModel[e.Position]);
                    var intent = new Intent (this, typeof(NewDetailsActivity));
                    intent.PutExtra (NewsActivity.TYPE, type);
                    this.StartActivity (intent);
                    break;
            }
        }
    }
}
