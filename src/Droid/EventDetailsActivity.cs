/*
 * Shows one event's details and leads to its related pages. OnCreate pops the event stored by the
 * previous page and fills in the texts, fonts, colour strip and image slider, plus the optional
 * note, credits and partner parts, then wires the controls. Link, address and subscribe taps open
 * external views, while speakers and survey open pages keyed by the event. Chat first asks the
 * chat service for this event's chat: an existing chat opens at once, otherwise a category dialog
 * completes the chat model before it opens. Models reach other pages through StorageHelper keys or
 * intent extras.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;

using Core;
using Core.Helper;
using Core.Lang.Screens;
using Core.Net;

using Core.ViewModels;
using Core.Services;
using Square.Picasso;
using System.Net.Http;
using Ralrarex.Droid.Extensions;
namespace Droid
{
	[Activity(Label = "EventDetailsActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class EventDetailsActivity : BaseActivity
	{
		#region Constantes

		/// <summary>
		/// Key under which the previous page stores the event for this page.
		/// </summary>
		public static string STORAGEKEY = "EventDetailsActivity";
		/// <summary>
		/// Corner radius in dp for the partner logo; it is converted to pixels where it is used.
		/// </summary>
		public const int ROUND_CORNERS_LOGO = 10;
		#endregion
		#region Variables
		EventModel item;
		static Dictionary<string, Tuple<int, int>> ImgsSize = new Dictionary<string, Tuple<int, int>>();
		#endregion

		#region load content

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			this.LayoutInflater.Inflate(Resource.Layout.EventDetailsLayout, mainContent, true);

			// Popped, since StorageHelper.Add keeps an older event stored under the same key.
			item = (EventModel)StorageHelper.Pop(STORAGEKEY);

			var tvTitle      = FindViewById<TextView>(Resource.Id.TitleText);
			var txtTitle     = FindViewById<TextView>(Resource.Id.txtEventTitle);
			var txtDate      = FindViewById<TextView>(Resource.Id.txtEventDate);
			var txtLocation  = FindViewById<TextView>(Resource.Id.txtEventLocation);
			var txtAddress   = FindViewById<TextView>(Resource.Id.txtEventAddress);
			var txtLink      = FindViewById<TextView>(Resource.Id.txtEventLink);
			var imgNote      = FindViewById<ImageButton>(Resource.Id.imgBtnInfo);
			var butSubscribe = FindViewById<Button>(Resource.Id.btnEventSubscribe);
			var butSpeakers  = FindViewById<Button>(Resource.Id.btnEventSpeakers);
			var butSurvey    = FindViewById<Button>(Resource.Id.btnEventSurvey);
			var butChat      = FindViewById<Button>(Resource.Id.btnEventChat);
			var txtBodyTitle = FindViewById<TextView>(Resource.Id.txtEventBodyTitle);
			var txtBodyText  = FindViewById<TextView>(Resource.Id.txtEventBodyText);
			var txtCredits   = FindViewById<TextView>(Resource.Id.txtEventCredits);
			var lyPartner    = FindViewById<LinearLayout>(Resource.Id.lyEventPartner);
			var txtPartner   = FindViewById<TextView>(Resource.Id.txtEventPartner);
			var imgPartner   = FindViewById<ImageView>(Resource.Id.imgEventPartner);

			tvTitle.Text      = TEventDetails.Title;
			txtTitle.Text     = item.Title;
			// Start and end use the invariant culture, day/month/year with 24-hour time and no
			// zero padding on day or month; the end, when present, follows " - ".
			txtDate.Text      = (item.StartDate != null ? item.StartDate.Date.ToString("d/M/yyyy HH:mm", CultureInfo.InvariantCulture) : string.Empty) + (item.EndDate != null ? " - " + item.EndDate.Date.ToString("d/M/yyyy HH:mm", CultureInfo.InvariantCulture) : string.Empty);
			txtLocation.Text  = item.Location;
			// Street and number come first, then a comma and the city.
			txtAddress.Text   = item.Street + " " + item.Number + ", " + item.City;
			// A mask, when set, is only the text shown; tapping the link still opens UrlLink.
			txtLink.Text      = string.IsNullOrEmpty(item.UrlMask) ? item.UrlLink : item.UrlMask;
			butSubscribe.Text = TEventDetails.Subscribe;
			butSpeakers.Text  = TEventDetails.Speakers;
			butSurvey.Text    = TEventDetails.Survey;
			butChat.Text      = TEventDetails.Chat;
			txtBodyTitle.Text = item.BodyTitle;
			txtBodyText.Text  = item.BodyText;
			txtCredits.Text   = TEventDetails.Credits + ": " + item.NrCredits;

			tvTitle.Typeface      = Font.HelveticaBdCn;
			txtTitle.Typeface     = Font.HelveticaBdCn;
			txtDate.Typeface      = Font.HelveticaCn;
			txtLocation.Typeface  = Font.HelveticaCn;
			txtAddress.Typeface   = Font.HelveticaCn;
			txtLink.Typeface      = Font.HelveticaCn;
			butSubscribe.Typeface = Font.HelveticaBdCn;
			butSpeakers.Typeface  = Font.HelveticaBdCn;
			butSurvey.Typeface    = Font.HelveticaBdCn;
			butChat.Typeface      = Font.HelveticaBdCn;
			txtBodyTitle.Typeface = Font.HelveticaBdCn;
			txtBodyText.Typeface  = Font.HelveticaCn;
			txtCredits.Typeface   = Font.HelveticaCn;
			txtPartner.Typeface   = Font.HelveticaCn;

			// The list has already put the '#' in front of the category colour.
			FindViewById<LinearLayout>(Resource.Id.lyColor).SetBackgroundColor(Color.ParseColor(item.EventCategory.Color));
			// The slider manager is created with the pager and the page-dot layout and is not
			// stored.
			new ImgSliderManager(SupportFragmentManager, this, item.ImageList, FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewPagerImgs), FindViewById<LinearLayout>(Resource.Id.lyEventPages));

			// The note button shows only when there is a note.
			imgNote.Visibility = string.IsNullOrEmpty(item.Note) ? ViewStates.Gone : ViewStates.Visible;
			// Credits and partner show only when the event has them.
			txtCredits.Visibility = item.NrCredits > 0 ? ViewStates.Visible : ViewStates.Gone;
			lyPartner.Visibility  = item.EventPartener != null ? ViewStates.Visible : ViewStates.Gone;
			// The partner logo loads only when the partner has at least one image.
			if (item.EventPartener != null)
			{
				txtPartner.Text = TEventDetails.Collaboration + " " + item.EventPartener.Description;
				if (item.EventPartener.ImageList.Count > 0)
					imgPartner.LoadWithPicassoRounded(item.EventPartener.ImageList[0], IntExtenstion.DpToPixel(ROUND_CORNERS_LOGO));
			}

			txtLink.OnTouch(LinkOnClick);
			txtAddress.OnTouch(AddressOnClick);
			imgNote.OnTouch(NoteOnClick);
			// Subscribe is wired with a plain Click, while the other controls go through OnTouch.
			butSubscribe.Click += SubscribeOnClick;
			butSpeakers.OnTouch(SpeakersOnClick);
			butSurvey.OnTouch(GoToSurvey);
			butChat.OnTouch(ChatOnTouch);
		}

		#endregion

		#region Events
		void GoToLink(string link)
		{
			if (!(link.StartsWith("http://") || link.StartsWith("https://")))
			{
				link = "http://" + link;
			}

			var uri    = Android.Net.Uri.Parse(link);
			var intent = new Intent(Intent.ActionView, uri);
			this.StartActivity(intent);
		}

		/// <summary>
		/// A missing survey shows an error toast instead of opening; otherwise the survey is handed
		/// over under the SurveyActivity key.
		/// </summary>
		void GoDetailScreen(SurveyModel survey)
		{
			if (survey == null)
			{
				Toast.MakeText(this, Core.Lang.Screens.TGeneral.Error, ToastLength.Short).Show();
				return;
			}

			StorageHelper.Add("SurveyActivity", survey);
			StartActivity(typeof(SurveyActivity));
		}

		/// <summary>
		/// Hides the loader and leaves network errors to HasNetError; a false result shows an error
		/// toast and a true result shows the confirmation message.
		/// </summary>
		void OnSubscribeCallback(bool result, NetError error)
		{
			LoadingView.HideLoadingView(this);
			if (this.HasNetError(error))
			return;

			if (!result)
			{
			   Toast.MakeText(this, Core.Lang.Screens.TGeneral.Error, ToastLength.Short).Show();
               return;
			}
			Toast.MakeText(this, TEventDetails.SubscribeMessage, ToastLength.Short).Show();

		}

		#endregion

		#region OnClicks

		void SubscribeOnClick (object sender, System.EventArgs e)
		{
			GoToLink (item.SubscribeUrl);
		}

		void LinkOnClick ()
		{
			GoToLink(item.UrlLink);
		}

		void SpeakersOnClick ()
		{
			Intent it = new Intent(this, typeof(EventSpeakersActivity));
			// The speakers page receives the event's id in the idEvent extra.
			it.PutExtra ("idEvent", item.Id);
			StartActivity (it);
		}

		void NoteOnClick ()
		{
			AlertDialog.NewInstance(this, item.Note, TGeneral.Close, null, null, null, null, false).Show();
		}

		void GoToSurvey()
		{
			GoDetailScreen(item.EventSurvey);
		}

		void ChatOnTouch()
		{
			// Requests this event's chat; the reply arrives in OnCallBack.
			MainApp.Instance.ChatService.GetChats(item.Id,-1, OnCallBack);
		}

		void AddressOnClick()
		{
			// Street, city and region are joined into one map query, escaped as a whole.
			string url = "http://maps.google.co.in/maps?q=" + Uri.EscapeDataString(item.Street + ", " + item.City + ", " + item.Region);
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
			this.StartActivity(intent);
		}

		void GoToChat(ChatModel chat)
		{
			// The chat model is handed to ChatDetailsActivity under this key, whereas the chat
			// list sends only an id extra.
			StorageHelper.Add("chat_details_activity_model", chat);
			Intent intent = new Intent(this, typeof(ChatDetailsActivity));
			intent.SetFlags(ActivityFlags.ReorderToFront);
			StartActivity(intent);
		}

		void OnCallBack(ChatModel result, NetError error)
		{
			LoadingView.HideLoadingView(this);
			if (this.HasNetError(error))
			return;

			// A RequestId other than -1 opens that chat directly; -1 sends the user to the
			// category picker first.
			if (result.RequestId != -1)
			{
				GoToChat(result);
				return;
			}

			ShowDialogSubject(result);
		}

		void ShowDialogSubject(ChatModel result)
		{
			var alertDialog          = new Dialog(this);
			View view = LayoutInflater.Inflate(Resource.Layout.DropDown, null);

			TextView            txtTitle    = view.FindViewById<TextView>(Resource.Id.txtTitle);
			ListView            listView    = view.FindViewById<ListView>(Resource.Id.listView);
			Button              butLeft     = view.FindViewById<Button>(Resource.Id.butLeft);
			Button              butRight    = view.FindViewById<Button>(Resource.Id.butRigth);

			txtTitle.Text = Core.Lang.Screens.TChat.PickCategory;
			butLeft.Text  = TGeneral.Ok;
			butRight.Text = TGeneral.Close;

			// The list grows with the number of categories up to six rows and no further.
			int HEIGHT_ROWS = 6;
			var categories = ChatManager.RequestCategorys.Select(e => e.Description).ToList();
			var cAdapter = new DropDownAdapter(categories);

			listView.Adapter = cAdapter;

			int heightRows          = (int)this.Resources.GetDimension(Resource.Dimension.dropdown_canre_height);
			// Each row counts as the row dimension plus one pixel: a 40 px row with 3 categories
			// gives 41 × 3 = 123 px, and with 10 categories 41 × 6 = 246 px.
			listView.LayoutParameters.Height = (heightRows + 1) * (categories.Count < HEIGHT_ROWS ? categories.Count : HEIGHT_ROWS);

			// selected stays -1 until a row is tapped, and OK stays disabled until then.
			int selected = -1;
			butLeft.Enabled = false;
			cAdapter.OnClick += (position) =>
			{
				selected = position;
				butLeft.Enabled = true;
			};

			butLeft.OnTouch(() =>
			{
				if (selected == -1)
				return;

				var category = cAdapter.GetItemAt(selected);

				if (string.IsNullOrEmpty(category))
				{
					
					Toast.MakeText(this, Core.Lang.Screens.TGeneral.Error, ToastLength.Long).Show();
					return;

				}

				alertDialog.Dismiss();
				// The picked description is mapped back to its category, and SingleOrDefault
				// expects exactly one category with that description; ContentId then ties the chat
				// to this event.
				result.CategoryId = ChatManager.RequestCategorys.SingleOrDefault(e => e.Description == category).Id.ToString();
				result.ContentId = item.Id;
				GoToChat(result);
			});

			butRight.OnTouch(() => 
			{
				alertDialog.Dismiss();
			});

			alertDialog.SetContentView(view);
			alertDialog.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);
			// The dialog cannot be cancelled and ignores outside touches, so only its two buttons
			// close it.
			alertDialog.SetCanceledOnTouchOutside(false);
			alertDialog.SetCancelable(false);
			alertDialog.Window.SetTitleColor(Android.Graphics.Color.Transparent);

			// The platform's title divider is hidden when the dialog has one.
			int dividerId = this.Resources.GetIdentifier("android:id/titleDivider", null, null);
			View divider = alertDialog.FindViewById(dividerId);

			if(divider != null)
				divider.Visibility = ViewStates.Gone;

			// Set the width and Height
			Window window = alertDialog.Window;
			window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			alertDialog.Show();
		}
		#endregion
	}
}
