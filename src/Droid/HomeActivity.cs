/*
 * Shows the home screen from ContentService.HomeModel. The screen is filled on the first resume
 * and filled again only after OnLeaveActivity clears the loaded flag, so a return by the back key
 * keeps what is shown, while a return through the menu or a new intent reloads it. OnCreate
 * inflates HomeLayout into the base frame and sets the fixed labels and typefaces. ShowHome fills
 * in the title, the description, the images, and either the featured event or its expired notice.
 */
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.Lang.Screens;
using Core.ViewModels;

namespace Droid
{
	/// <summary>
	/// Home: the content's title and description in their colours, its images and the featured
	/// event.
	/// </summary>
	[Activity(Label = "HomeActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class HomeActivity : BaseActivity
	{
		TextView txtHomeTitle;
		TextView txtHomeDescription;
		LinearLayout lyHomeImages;
		LinearLayout lyEvent;
		TextView txtEventTitle;
		TextView txtEventDate;
		TextView txtEventLocation;
		TextView txtEventExpired;
		bool loaded;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// This runs after base.OnCreate, because the menu views it colours are found in
			// BaseLayout, which base.OnCreate sets.
			ColorSelectedItem(MenuEnum.Home);

			// The layout is attached to mainContent, so its views can be reached with FindViewById
			// on the activity.
			LayoutInflater.Inflate(Resource.Layout.HomeLayout, mainContent, true);

			TextView tvTitle = FindViewById<TextView>(Resource.Id.TitleText);
			TextView txtEventLabel = FindViewById<TextView>(Resource.Id.txtEventLabel);
			txtHomeTitle = FindViewById<TextView>(Resource.Id.txtHomeTitle);
			txtHomeDescription = FindViewById<TextView>(Resource.Id.txtHomeDescription);
			lyHomeImages = FindViewById<LinearLayout>(Resource.Id.lyHomeImages);
			lyEvent = FindViewById<LinearLayout>(Resource.Id.lyEvent);
			txtEventTitle = FindViewById<TextView>(Resource.Id.txtEventTitle);
			txtEventDate = FindViewById<TextView>(Resource.Id.txtEventDate);
			txtEventLocation = FindViewById<TextView>(Resource.Id.txtEventLocation);
			txtEventExpired = FindViewById<TextView>(Resource.Id.txtEventExpired);

			tvTitle.Text = THome.Title;
			txtEventLabel.Text = THome.Event;
			txtEventExpired.Text = THome.EventExpiredOrDeleted;

			tvTitle.Typeface = Font.HelveticaBdCn;
			txtHomeTitle.Typeface = Font.HelveticaBdCn;
			txtHomeDescription.Typeface = Font.HelveticaCn;
			txtEventLabel.Typeface = Font.HelveticaBdCn;
			txtEventTitle.Typeface = Font.HelveticaBdCn;
			txtEventDate.Typeface = Font.HelveticaCn;
			txtEventLocation.Typeface = Font.HelveticaCn;
			txtEventExpired.Typeface = Font.HelveticaCn;
		}

		protected override void OnLeaveActivity()
		{
			// The next OnResume then calls ShowHome again. BaseActivity calls this both when the
			// menu leaves this screen and when a new intent brings it back.
			loaded = false;
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			// Later reads of Intent see the intent that brought the screen back, not the one that
			// created it.
			this.Intent = intent;
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Resumes after a back press, or after a dialog or picker closes, keep the content
			// already shown.
			if (loaded)
				return;
			loaded = true;
			ShowHome(MainApp.Instance.ContentService.HomeModel);
		}

		void ShowHome(HomeViewModel home)
		{
			txtHomeTitle.Text = home.Title;
			SetTextColor(txtHomeTitle, home.TitleColorHex);
			txtHomeDescription.TextFormatted = home.Description.Formatted();
			SetTextColor(txtHomeDescription, home.DescriptionColorHex);

			// The images are cleared first, so a reload does not add its images after the old
			// ones.
			lyHomeImages.RemoveAllViews();
			foreach (string url in home.Images)
			{
				var img = new ImageView(this);
				// Each image takes the full width, and its height wraps the loaded picture.
				lyHomeImages.AddView(img, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
				img.LoadWithPicasso(url);
			}

			// The featured event is gone when the content no longer holds it.
			EventModel item = home.Event;
			lyEvent.Visibility = item != null ? ViewStates.Visible : ViewStates.Gone;
			txtEventExpired.Visibility = item == null ? ViewStates.Visible : ViewStates.Gone;
			if (item == null)
				return;

			txtEventTitle.Text = item.Title;
			// No leading zeros are used: day 5 of month 3 shows as 5/3/ followed by the year. The
			// invariant culture keeps the slashes on every device locale.
			txtEventDate.Text = item.StartDate != null ? item.StartDate.Date.ToString("d/M/yyyy", CultureInfo.InvariantCulture) : string.Empty;
			// Only the non-empty parts are joined, so a Location of Hall with a null City gives
			// Hall, and both set give Hall, followed by the city.
			txtEventLocation.Text = string.Join(", ", new[] { item.Location, item.City }.Where(s => !string.IsNullOrEmpty(s)));
		}

		/// <summary>
		/// The content's colours may come without the leading '#', as EventsAdapter finds too.
		/// </summary>
		static void SetTextColor(TextView view, string hex)
		{
			// With no colour in the content, the view keeps the colour from the layout.
			if (string.IsNullOrEmpty(hex))
				return;
			// A value such as FF0000 becomes #FF0000 before it is parsed.
			if (!hex.StartsWith("#"))
				hex = "#" + hex;
			view.SetTextColor(Color.ParseColor(hex));
		}
	}
}
