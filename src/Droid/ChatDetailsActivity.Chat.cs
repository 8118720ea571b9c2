using System;
using System.IO;
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core;
using Core.Lang.Screens;
using Core.Net;
using Droid.Adapter;

namespace Droid
{
	public partial class ChatDetailsActivity
	{
		ListView listView;

		/// <summary>
		/// Shows the chat in item: its subject, its messages under the header that loads older
		/// ones, and the controls to write, or the closed-chat notice instead of them. The controls
		/// are joined once; a chat of a new intent gets its own manager and adapter.
		/// </summary>
		void InitializeChat ()
		{
			if (chatManager == null) {
				listView = FindViewById<ListView> (Resource.Id.listView);

				_headerLoad = FindViewById (Resource.Id.headerLoad);
				_headerLoad.OnTouch (LoadOlder);

				FindViewById<TextView> (Resource.Id.txtCloseChat).Text = TChat.CloseChat;
				editAddChat.Hint = TChat.AddText;
				txtTitle.Typeface = Font.HelveticaBdCn;

				FindViewById (Resource.Id.btnSend).OnTouch (() => {
					LoadingView.ShowLoadingView (this);
					ThreadPool.QueueUserWorkItem (AddItem);
				});
				FindViewById (Resource.Id.btnAddImage).OnTouch (PickImage);
			}

			chatManager = new ChatManager (item);
			chatManager.Load += OnLoad;
			chatManager.Sent += OnSent;
			chatManager.NetError += OnNetError;
			chatManager.MsgError += OnMsgError;

			// A chat from the list has its request's title; a new one has only its category.
			subjectChat = item.Title ?? chatManager.Category?.Description;
			txtTitle.Text = subjectChat;

			adapter = new ChatDetailsAdapter (this, chatManager);
			listView.Adapter = adapter;

			lyCloseChat.Visibility = item.Active ? ViewStates.Gone : ViewStates.Visible;
			lyAddChat.Visibility = item.Active ? ViewStates.Visible : ViewStates.Gone;

			LoadingView.ShowLoadingView (this);
			chatManager.GetRequestMsgs (false);
		}

		/// <summary>
		/// The header hides while the older page loads; scrollTo keeps the count before it, so the
		/// message that was first stays in view.
		/// </summary>
		void LoadOlder ()
		{
			loadMore = false;
			scrollTo = chatManager.Count;
			chatManager.GetRequestMsgs (true);
		}

		void OnLoad (bool canLoad, bool reset)
		{
			LoadingView.HideLoadingView (this);

			if (adapter == null)
				return;

			adapter.NotifyDataSetChanged ();
			// A fresh load shows the newest message at the bottom.
			listView.SetSelection (reset ? chatManager.Count - 1 : chatManager.Count - scrollTo);
			loadMore = canLoad;
		}

		void OnSent ()
		{
			LoadingView.HideLoadingView (this);
		}

		void OnNetError (NetError error)
		{
			LoadingView.HideLoadingView (this);
			this.HasNetError (error);
		}

		void OnMsgError (string message)
		{
			LoadingView.HideLoadingView (this);
			Toast.MakeText (this, message, ToastLength.Short).Show ();
		}

		void PickImage ()
		{
			Intent intent = new Intent ();
			intent.SetType ("image/*");
			intent.SetAction (Intent.ActionGetContent);
			// Request code 0 is the one OnActivityResult reads as a picked picture.
			StartActivityForResult (Intent.CreateChooser (intent, "Select photo"), 0);
		}

		/// <summary>
		/// The picture as ChatService sends it: its file name and its bytes in base 64.
		/// </summary>
		TalraFen.ContentManager.Models.ImageInfo GetImageInfo (Android.Net.Uri uri)
		{
			using (var stream = ContentResolver.OpenInputStream (uri))
			using (var ms = new MemoryStream ()) {
				stream.CopyTo (ms);

				return new TalraFen.ContentManager.Models.ImageInfo {
					ImageName = Path.GetFileName (uri.Path),
					ImageBase64 = Convert.ToBase64String (ms.ToArray ())
				};
			}
		}
	}
}
