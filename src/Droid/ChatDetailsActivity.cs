/*
 * Shows one chat's details and sends new messages to it. The chat is either a model handed over
 * through StorageHelper under the ChatModel key or, if none is waiting, fetched from ChatService
 * by the ContentId and ChatId intent extras, and InitializeChat then builds the screen.
 * OnNewIntent repeats this when the activity is reused. Images picked through an activity result
 * with request code 0 are collected in a view-pager adapter and sent with the message text through
 * chatManager.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.Models;
using Core.Net;
using Core.Services;
using Core.ViewModels;
using Droid.Adapter;

namespace Droid
{
	[Activity(Label = "ChatDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public partial class ChatDetailsActivity : BaseActivity
	{   
		public const string STORAGEKEY = "ChatDetailsActivity";

		public const string ChatModel = "chat_details_activity_model";

		public const int ALL = -99;

		LinearLayout lyCloseChat;
		LinearLayout lyAddChat;

		EditText editAddChat;

		string subjectChat = string.Empty;

		Android.Support.V4.View.ViewPager _viewPagerImgs;

		ChatViewPagerImgsAdapter _chatViewPagerImgsAdapter;

		ChatDetailsAdapter adapter;
		ChatModel item;

		View _headerLoad;

		int scrollTo = 0;

		/// <summary>
		/// Backing field for loadMore; set it through the property so the loading header's
		/// visibility stays in step.
		/// </summary>
		bool dontUseMeLoadMore = false;

		int conId;

		/// <summary>
		/// Setting the flag also shows or hides _headerLoad on the UI thread, so _headerLoad must
		/// be assigned before the first set. Invisible keeps the header's space in the layout.
		/// </summary>
		private bool loadMore
		{
			get
			{
				return dontUseMeLoadMore;
			}
			set
			{
				dontUseMeLoadMore = value;

				if (value) {
					RunOnUiThread (() => {
						_headerLoad.Visibility = ViewStates.Visible;
					});
				} 
				else {
					RunOnUiThread (() => {
						_headerLoad.Visibility = ViewStates.Invisible;
					});
				}
			}
		}

		TextView txtTitle;
		ChatManager chatManager;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			LayoutInflater.Inflate (Resource.Layout.ChatDetailsActions, mainContent, true);


			txtTitle = FindViewById<TextView> (Resource.Id.ImageTextView);
			editAddChat = FindViewById<EditText> (Resource.Id.chatMsgEditView);
			_viewPagerImgs = FindViewById<Android.Support.V4.View.ViewPager> (Resource.Id.viewPagerImgs);

			lyCloseChat = FindViewById<LinearLayout> (Resource.Id.closeChatLayout);
			lyAddChat = FindViewById<LinearLayout> (Resource.Id.parentLyNewChat);
			// A value of -1 means no ContentId was passed; AddItem then falls back to the loaded
			// chat's own ContentId.
			conId =  Intent.GetIntExtra ("ContentId",-1);

			int chatId = Intent.GetIntExtra ("ChatId",-1);

			// Here ChatModel is the string key constant, while the "as ChatModel" cast names the
			// model type. When a model is found, the service call is skipped.
			item = Core.Helper.StorageHelper.Pop (ChatModel) as ChatModel;

			if (item == null) {
				LoadContent (conId, chatId);
			} else {
				InitializeChat ();
			}
		}

		protected override void OnActivityResult (int requestCode, [Android.Runtime.GeneratedEnum] global::Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// An OK result for request code 0 carries the picked image's URI in data.Data. The
			// pager adapter is created on the first image and refreshed after each addition.
			if (requestCode == 0 && resultCode == Result.Ok) {

				if (_chatViewPagerImgsAdapter == null) {
					_chatViewPagerImgsAdapter = new ChatViewPagerImgsAdapter (SupportFragmentManager, this, _viewPagerImgs);
				}

				_chatViewPagerImgsAdapter.Images.Add (data.Data); 
				_chatViewPagerImgsAdapter.Refresh ();
			}
		}

		private void LoadContent(int id, int requestId)
		{
			LoadingView.ShowLoadingView (this);

			ClearSelectedItem(BaseActivity.MenuEnum.Chat);

			// GetChats reports back through OnCallBack, which hides the loading view shown above.
			MainApp.Instance.ChatService.GetChats(id,requestId, OnCallBack);
		}

		private void OnCallBack(ChatModel result, NetError error)
		{
			LoadingView.HideLoadingView (this);

			// On a network error the screen is not initialized, and item keeps its previous value.
			if (this.HasNetError(error))
				return;

			item = result;

			InitializeChat ();
		}

		protected override void OnNewIntent (Intent intent)
		{
			base.OnNewIntent (intent);

			// Replacing Intent makes later reads see the newest extras; OnCreate does not run
			// again for it, so the chat the new intent names is shown here.
			Intent = intent;

			conId = Intent.GetIntExtra ("ContentId",-1);
			item = Core.Helper.StorageHelper.Pop (ChatModel) as ChatModel;

			if (item == null) {
				LoadContent (conId, Intent.GetIntExtra ("ChatId",-1));
			} else {
				InitializeChat ();
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			chatManager.List.Clear ();

			adapter = null;
		}

		private void AddItem()
		{
			// This local item is the outgoing message; this.item, used below, is the chat being
			// viewed.
			var item = new MessageToSend ()
			{
				Text = editAddChat.Text 
			};

			// The image list starts empty, so a message without attachments is still sent with a
			// non-null list.
			item.Images = new List<TalraFen.ContentManager.Models.ImageInfo> ();

			if (_chatViewPagerImgsAdapter != null && _chatViewPagerImgsAdapter.Images != null) {
				// A failing conversion ends the loop. Images converted before it stay attached, a
				// toast is shown on the UI thread, the exception is logged, and the message is
				// still sent.
				try {
					foreach (var i in _chatViewPagerImgsAdapter.Images) {

						item.Images.Add (this.GetImageInfo (i));
					}
				} catch (Exception e) {

					RunOnUiThread (() => {

						Toast.MakeText (this, Core.Lang.Screens.TChat.ImageError, ToastLength.Short).Show ();

					});

					Core.Helper.Utils.writeToDeviceLog (e);
				}
			}

			// Example: opened with ContentId 7, the message goes to content 7; opened without that
			// extra (-1), it goes to the loaded chat's ContentId.
			int currentConId = conId != -1 ? conId : this.item.ContentId;

			chatManager.SendRequestMsg (item ,this.item.RequestId, currentConId);
		}

		/// <summary>
		/// Sends the message, then on the UI thread clears the text box, hides the image pager and
		/// drops its adapter, so the next message starts without images.
		/// </summary>
		void AddItem(object state)
		{
			AddItem ();

			RunOnUiThread (() => {

				editAddChat.Text = string.Empty;
				_viewPagerImgs.Visibility = ViewStates.Gone;
				_chatViewPagerImgsAdapter = null;
			});
		}
	}
}
