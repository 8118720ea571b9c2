/*
 * Lists the user's chats with a state filter and opens a chat's details on tap. OnResume fetches
 * chats only while the list has no adapter. OnCallBack copies the result into a new ChatAdapter,
 * resets the filter label to the first state and shows the placeholder when no chats arrived. The
 * filter dropdown passes the chosen index to the adapter, and touching the placeholder opens the
 * events page.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Droid.Adapter;

using Core;
using Core.Lang.Screens;
using Core.ViewModels;

namespace Droid
{
	[Activity(Label = "ChatActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ChatActivity : BaseActivity
	{
		#region Variables

		List<ChatModel> listChatModel;
		ChatAdapter     adapter;

		ListView       listChat;
		TextView       txtPlaceholder;
		/// <summary>
		/// Shows the chosen filter state rather than typed text; touching it opens the state
		/// dropdown.
		/// </summary>
		TextView       editSearch;

		#endregion


		#region Activity Methods

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			ColorSelectedItem(MenuEnum.Chat);
			LayoutInflater.Inflate(Resource.Layout.Chat, mainContent, true);

			TextView title = FindViewById<TextView>(Resource.Id.txtPageTitleNameToolbar);
			listChat       = FindViewById<ListView>(Resource.Id.listSurvey);
			txtPlaceholder = FindViewById<TextView>(Resource.Id.txtPlaceholder);
			editSearch     = FindViewById<TextView>(Resource.Id.editSearch);

			title.Text           = TChat.Title;
			txtPlaceholder.Text  = TChat.Placeholder;

			title.Typeface           = Font.HelveticaBdCn;
			txtPlaceholder.Typeface  = Font.HelveticaCn;

			listChat.ItemClick += OnItemClick;

			txtPlaceholder.OnTouch(() => 
			{
				Intent intent = new Intent(this, typeof(EventsActivity));
				// ReorderToFront brings an existing events activity to the front instead of
				// stacking a new one.
				intent.SetFlags(ActivityFlags.ReorderToFront);
				StartActivity(intent);
			});
			editSearch.OnTouch(() =>
            {
				new DropDownViewClasic(this).Show(editSearch, new List<string>(TChat.DropDownState), (pos) => 
				{
				    // A pick made before the chats have loaded is ignored, and the label stays
				    // unchanged.
				    if (adapter == null)
					return;

				    adapter.Update(pos);
				    editSearch.Text = TChat.DropDownState[pos];
				});
            });
		}

		protected override void OnLeaveActivity()
		{
			System.Console.WriteLine("#####:chat:#####");
			listChatModel = null;
			adapter = null;
			// With no adapter left on the list, the next OnResume loads the chats again.
			listChat.Adapter = null;
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			this.Intent = intent;
		}

		protected override void OnResume()
		{
			base.OnResume();

			if (listChat.Adapter != null)
			return;

			LoadContent();
		}


		#endregion


		#region Methods

		void LoadContent()
		{
			LoadingView.ShowLoadingView(this);
			ColorSelectedItem(MenuEnum.Chat);
			MainApp.Instance.ChatService.GetChats(OnCallBack);
		}

		void OnCallBack(IList<ChatModel> result, Core.Net.NetError error)
		{
			LoadingView.HideLoadingView(this);
			if (this.HasNetError(error)) 
			return;
			// The placeholder is hidden only when chats arrived; it shows again on an empty
			// result.
			if (result != null && result.Count > 0)
				txtPlaceholder.Visibility = Android.Views.ViewStates.Gone;
			else
				txtPlaceholder.Visibility = Android.Views.ViewStates.Visible;
			// Each load resets the shown filter label to the first state.
			editSearch.Text  = TChat.DropDownState[0];

			// Copies the result so the adapter owns its own list; a null result gives an empty one.
			listChatModel         = new List<ChatModel>(result ?? new List<ChatModel>());
			adapter               = new ChatAdapter(this, listChatModel);
			listChat.Adapter      = adapter;
		}
		#endregion


		#region OnClick Methods

		void OnItemClick (object sender, AdapterView.ItemClickEventArgs e) 
		{
			Intent intent = new Intent(this, typeof(ChatDetailsActivity));
			// The chat's RequestId is passed to the details page as the ChatId extra.
			intent.PutExtra("ChatId", adapter[e.Position].RequestId);
			intent.SetFlags(ActivityFlags.ReorderToFront);
			StartActivity(intent);
		}

		#endregion
	}
}
