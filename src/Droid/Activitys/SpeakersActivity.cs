/*
 * Shows the speakers as a name-sorted, searchable list with an A–Z letter column beside it.
 * OnCreate builds the page, the letter column and the handlers. OnResume requests the speakers
 * only while the list has no adapter. OnCallBack sorts the speakers, creates the SpeakersAdapter,
 * applies the current search text and rebuilds mapIndex. Typing filters the adapter and rebuilds
 * mapIndex from the filtered rows, and tapping a letter scrolls to the first row under it, so any
 * change to adapter.List needs a matching GetIndexList call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;

using Core;
using Core.Lang.Screens;
using Core.ViewModels;
using Core.Helper;
using Droid.Adapter;
using Core.Net;
using Core.Services;

namespace Droid.Activitys
{
	[Activity(Label = "SpeakersActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class SpeakersActivity: BaseActivity
	{
		#region Variables

		ListView     listSpeakers;
		SpeakersAdapter    adapter;
		/// <summary>
		/// Maps an upper-case first letter to the position of the first shown speaker starting with
		/// it; null until speakers load and after leaving the page.
		/// </summary>
		Dictionary<string, int> mapIndex;

		#endregion


		#region Constructor

		public SpeakersActivity ()
		{
		}

		#endregion


		#region Activity Methods

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			ColorSelectedItem(MenuEnum.Speakers);
			LayoutInflater.Inflate(Resource.Layout.Speakers, mainContent, true);
			listSpeakers = FindViewById<ListView>(Resource.Id.listSpeakers);

			EditText             editSearch = FindViewById<EditText>(Resource.Id.editSearch);
			TextView             title      = FindViewById<TextView>(Resource.Id.txtPageTitleNameToolbar);

			LinearLayout         lyIndex    = FindViewById<LinearLayout>(Resource.Id.lyIndex);

			editSearch.Hint  = TSpeakers.Speach;
			title.Text       = TSpeakers.Title;

			title.Typeface      = Font.HelveticaBdCn;
			editSearch.Typeface = Font.HelveticaCn;

			DisplayIndex();

			listSpeakers.ItemClick += OnItemClick_Speakers;
			editSearch.TextChanged += OnTextChanged_Search;

		}

		/// <summary>
		/// Dropping the list's adapter here means the next OnResume fetches the speakers again.
		/// </summary>
		protected override void OnLeaveActivity()
		{
			System.Console.WriteLine("#####:speakers:#####");
			adapter = null;
			mapIndex = null;
			listSpeakers.Adapter = null;
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			// Stored so later reads of Intent see the newest intent rather than the one that
			// started the activity.
			this.Intent = intent;
		}

		protected override void OnResume()
		{
			base.OnResume();

			// A set adapter means the speakers are already loaded, so the list and its filter are
			// kept and no new request is made.
			if (listSpeakers.Adapter != null)
			return;

			LoadContent();
		}

		#endregion


		#region Methods
		void LoadContent()
		{
			// The loading view stays up until OnCallBack hides it, whether the request failed or
			// not.
			LoadingView.ShowLoadingView(this);
			MainApp.Instance.EventAndSpeakersService.GetSpeakers(OnCallBack);
		}

		void OnCallBack(IList<SpeakerModel> result, NetError error)
		{
			LoadingView.HideLoadingView(this);
			if (this.HasNetError(error))
			return;

			// Sorted by name with leading spaces ignored; GetIndexList computes its positions in
			// this same order.
			List<SpeakerModel> afterOrder = new List<SpeakerModel> (result.OrderBy(x => x.Name.TrimStart()));

			adapter             = new SpeakersAdapter(this, afterOrder);
			listSpeakers.Adapter = adapter;
			// The search text typed before the speakers loaded, or kept from before a reload,
			// filters them now.
			adapter.Update(FindViewById<EditText>(Resource.Id.editSearch).Text);
			GetIndexList(adapter.List);
		}

		#endregion


		#region OnClick Methods

		void OnItemClick_Speakers(object sender, AdapterView.ItemClickEventArgs e)
		{
			// adapter[e.Position] reads the filtered list, so the stored speaker is the tapped
			// row; it is handed over under this key.
			StorageHelper.Add("SpeakerActivity", adapter[e.Position]);
			StartActivity(typeof(SpeakerActivity));
		}

		void OnTextChanged_Search(object sender, Android.Text.TextChangedEventArgs e)
		{
			EditText editSearch = (EditText)sender;
			UpDateLists(editSearch.Text);
		}

		void UpDateLists(string text)
		{
			// Filtering runs on the UI thread, where the list view reads the adapter and the index;
			// text typed before the speakers have loaded is applied by OnCallBack.
			RunOnUiThread(() =>  {
				if (adapter == null)
					return;

				adapter.Update(text);
				GetIndexList(adapter.List);
			});
		}

		#endregion
		/// <summary>
		/// Walks the rows in order and keeps only the first position for each upper-cased first
		/// letter, after trimming leading spaces. For the rows Ana, anton, Bob the map is A→0 and
		/// B→2.
		/// </summary>
		private void GetIndexList(List<SpeakerModel> speakers)
		{
			mapIndex = new Dictionary<String, int>();
			for (int i = 0; i < speakers.Count; i++)
			{
				String name = speakers[i].Name.TrimStart();
				String ch = name.FirstOrDefault().ToString();

				if (!mapIndex.ContainsKey(ch.ToUpper()))
					mapIndex.Add(ch.ToUpper(), i);
			}
		}

		private void DisplayIndex()
		{
			LinearLayout lyIndex = FindViewById<LinearLayout>(Resource.Id.lyIndex);
			lyIndex.RemoveAllViews();

			// The letters are fixed to A–Z, so a speaker whose name starts with any other
			// character cannot be reached from the letter column.
			var indexList = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

			foreach (var index in indexList)
			{
				// Each letter gets zero height and weight 1, so the 26 letters share the column's
				// height equally.
				var textView = new AutoResizeTextView(this)
				{
					LayoutParameters = new LinearLayout.LayoutParams(
                        LinearLayout.LayoutParams.MatchParent,
					    0,
						1.0f)
				};
				var lightGrayColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.light_grey_color));
				textView.SetTextColor(lightGrayColor);
				textView.Text = index;
				textView.Typeface = Font.HelveticaCn;
				textView.Click += onClick;
				textView.Gravity = GravityFlags.Center;
				lyIndex.AddView(textView);
			}
		}

		/// <summary>
		/// The tapped view's text is its letter, which serves as the key into mapIndex.
		/// </summary>
		public void onClick(object sender, EventArgs e)
		{
			var textviw = ((AutoResizeTextView)sender);
			// Letters absent from the map are ignored, and all of them while no speakers are loaded.
			if (mapIndex != null && mapIndex.ContainsKey(textviw.Text))
			{
				listSpeakers.SetSelection(mapIndex[textviw.Text]);
			}

		}
	}
}
