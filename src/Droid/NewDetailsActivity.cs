using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.Helper;
using Core.Lang.Screens;
using Core.ViewModels;
using Java.Net;

namespace Droid
{
	[Activity(Label = "NewDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class NewDetailsActivity : BaseActivity
    {
        /// <summary>
        /// The sending screen stores the item in StorageHelper under this key before it starts this
        /// activity.
        /// </summary>
        public const string STORAGEKEY = "NewDetailsActivity";
		private NewsModel item;

        /// <summary>
        /// Shows the item that NewsActivity stored under STORAGEKEY, as news or as a download by
        /// the "type" extra, with its link.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.NewDetailsLayout, mainContent, true);

            // An item must be stored under this key, or the lines that read item below fail on
            // null.
            item = (NewsModel)StorageHelper.Pop(STORAGEKEY);
            bool download = Intent.GetStringExtra(NewsActivity.TYPE) == NewsActivity.Type.DOWNLOADS;

            TextView txtTitle = FindViewById<TextView>(Resource.Id.TitleText);
            TextView txtItemTitle = FindViewById<TextView>(Resource.Id.text_title);
            TextView txtDate = FindViewById<TextView>(Resource.Id.txtDate);
            LinearLayout lyImg = FindViewById<LinearLayout>(Resource.Id.lyImg);
            TextView txtDetails = FindViewById<TextView>(Resource.Id.tvDesc);
            Button btnLink = FindViewById<Button>(Resource.Id.btnLink);

            txtTitle.Typeface = Font.HelveticaBdCn;
            txtItemTitle.Typeface = Font.HelveticaBdCn;
            txtDate.Typeface = Font.HelveticaCn;
            txtDetails.Typeface = Font.HelveticaCn;
            btnLink.Typeface = Font.HelveticaBdCn;

            txtTitle.Text = download ? TDownload.Title : TNewsDetails.Title;
            txtItemTitle.Text = item.Title;
            // The invariant culture keeps '/' as the separator in every locale, giving a
            // day/month/year form such as 05/03 followed by the year.
            txtDate.Text = item.StartDate.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            txtDetails.TextFormatted = item.Details.Formatted();

            // The main image comes first, then the extra images, and null or empty URLs are
            // skipped. Each image is a full-width view added to lyImg.
            foreach (string url in item.Images.Prepend(item.ImgUrl).Where(u => !string.IsNullOrEmpty(u)))
            {
                var img = new ImageView(this);
                lyImg.AddView(img, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                img.LoadWithPicasso(url);
            }

            // Without a link there is nothing to open.
            btnLink.Visibility = string.IsNullOrEmpty(item.LinkUrl) ? ViewStates.Gone : ViewStates.Visible;
            // Downloads show a fixed label. News shows MaskUrl, or LinkUrl when MaskUrl is null,
            // because ?? binds tighter than ?:.
            btnLink.Text = download ? TDownload.DownloadLabel : item.MaskUrl ?? item.LinkUrl;
            btnLink.Click += (sender, e) => OnClickUrl();
        }

        void OnClickUrl()
        {
            if (!item.LinkUrl.StartsWith("http://") && !item.LinkUrl.StartsWith("https://"))
                item.LinkUrl = "http://" + item.LinkUrl;
            Android.Net.Uri uri = Android.Net.Uri.Parse(item.LinkUrl);
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
   }
}
