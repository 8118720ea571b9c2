using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.Facade;
using Core.Helper;
using Core.ViewModels;
using Java.Net;

namespace Droid
{
	[Activity(Label = "NewDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class NewDetailsActivity : BaseActivity
    {
        public const string STORAGEKEY = "NewDetailsActivity";
		private NewsModel item;
      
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
