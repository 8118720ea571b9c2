using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Core;
using Core.Helper;
using Core.Lang.Screens;
using Core.Net;

namespace Droid
{
	/// <summary>
	/// Base of every screen with the side menu. Its layout holds the menu button, the menu and the
	/// mainContent frame, into which each screen inflates its own layout.
	/// </summary>
	public class BaseActivity : Android.Support.V4.App.FragmentActivity
	{
		public enum MenuEnum
		{
			Home,
			Events,
			Speakers,
			Survey,
			Chat,
			News,
			Download,
			Notifications,
			User
		}

		/// <summary>
		/// NewsActivity.TYPE: the extra that tells NewsActivity which list to show.
		/// </summary>
		const string TypeExtra = "type";

		/// <summary>
		/// The menu: for each entry its view, the screen it opens, the "type" extra (NewsActivity's
		/// news, downloads or notifications, else null) and its text. Only the entries listed here
		/// show.
		/// </summary>
		static readonly Dictionary<MenuEnum, MenuEntry> Menu = new Dictionary<MenuEnum, MenuEntry>
		{
			{ MenuEnum.Home, new MenuEntry(Resource.Id.menuHome, typeof(HomeActivity), null, () => THome.Title) },
			{ MenuEnum.User, new MenuEntry(Resource.Id.menuUser, typeof(UserActivity), null, () => TUser.Title) },
			{ MenuEnum.Events, new MenuEntry(Resource.Id.menuEvents, typeof(EventsActivity), null, () => TEvents.Title) },
			{ MenuEnum.Speakers, new MenuEntry(Resource.Id.menuSpeakers, typeof(Activitys.SpeakersActivity), null, () => TSpeakers.Title) },
			{ MenuEnum.Survey, new MenuEntry(Resource.Id.menuSurvey, typeof(SurveysActivity), null, () => TSurveys.Title) },
			{ MenuEnum.Chat, new MenuEntry(Resource.Id.menuChat, typeof(ChatActivity), null, () => TChat.Title) },
			{ MenuEnum.News, new MenuEntry(Resource.Id.menuNews, typeof(NewsActivity), NewsActivity.Type.NEWS, () => TNews.Title) },
			{ MenuEnum.Download, new MenuEntry(Resource.Id.menuDownload, typeof(NewsActivity), NewsActivity.Type.DOWNLOADS, () => TDownload.Title) },
			{ MenuEnum.Notifications, new MenuEntry(Resource.Id.menuNotifications, typeof(NewsActivity), NewsActivity.Type.NOTIFICATIONS, () => TNotification.Title) },
		};

		protected ViewGroup mainContent;

		LinearLayout lyMenu;
		TextView txtBadge;
		MenuEnum? selectedItem;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.BaseLayout);

			mainContent = FindViewById<LinearLayout>(Resource.Id.mainContent);
			lyMenu = FindViewById<LinearLayout>(Resource.Id.lyMenu);
			txtBadge = FindViewById<TextView>(Resource.Id.txtBadge);

			FindViewById<ImageButton>(Resource.Id.btnMenu).Click += (sender, e) =>
			{
				lyMenu.Visibility = lyMenu.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
			};

			foreach (var pair in Menu)
			{
				MenuEnum item = pair.Key;
				TextView view = FindViewById<TextView>(pair.Value.ViewId);
				view.Text = pair.Value.Text();
				view.Typeface = Font.HelveticaBdCn;
				view.Visibility = ViewStates.Visible;
				MarkItem(item, false);
				view.Click += (sender, e) => OnMenuClick(item);
			}

			Badge.Changed += ShowBadge;
			ShowBadge();
		}

		protected override void OnResume()
		{
			base.OnResume();
			MainApp.Instance.NotificationManager.OnNotification += OnNotification;
			MainApp.Instance.NewsService.GetNotificationsNr((count, error) => Badge.Count = count);
		}

		/// <summary>
		/// A screen brought back to the front (by the menu, from a screen above it) reloads as if it
		/// had been left through the menu itself.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			OnLeaveActivity();
		}

		protected override void OnPause()
		{
			MainApp.Instance.NotificationManager.OnNotification -= OnNotification;
			base.OnPause();
		}

		protected override void OnDestroy()
		{
			Badge.Changed -= ShowBadge;
			base.OnDestroy();
		}

		/// <summary>
		/// Called when the user leaves this screen through the menu; a screen clears its list here
		/// so that it reloads when it comes back to the front.
		/// </summary>
		protected virtual void OnLeaveActivity()
		{
		}

		/// <summary>
		/// Marks the entry of the current screen, unmarking the one marked before.
		/// </summary>
		public void ColorSelectedItem(MenuEnum item)
		{
			if (selectedItem.HasValue)
				MarkItem(selectedItem.Value, false);
			selectedItem = item;
			MarkItem(item, true);
		}

		/// <summary>
		/// Unmarks the entry, for a screen below a menu screen (a chat under the chat list): its
		/// entry then opens the menu screen again.
		/// </summary>
		public void ClearSelectedItem(MenuEnum item)
		{
			MarkItem(item, false);
			if (selectedItem == item)
				selectedItem = null;
		}

		/// <summary>
		/// Shows the error, if there is one, and tells whether there was one.
		/// </summary>
		public bool HasNetError(NetError error)
		{
			return ShowNetError(this, error);
		}

		/// <summary>
		/// HasNetError for screens without the menu.
		/// </summary>
		public static bool ShowNetError(Context context, NetError error)
		{
			if (error == null)
				return false;

			string message = TGeneral.Error;
			if (!string.IsNullOrEmpty(error.Exception?.Message))
				message += ": " + error.Exception.Message;
			Toast.MakeText(context, message, ToastLength.Long).Show();
			return true;
		}

		void OnMenuClick(MenuEnum item)
		{
			lyMenu.Visibility = ViewStates.Gone;
			// The entry of this very screen only closes the menu.
			if (item == selectedItem)
				return;

			OnLeaveActivity();

			MenuEntry entry = Menu[item];
			var intent = new Intent(this, entry.Screen);
			if (entry.Extra != null)
				intent.PutExtra(TypeExtra, entry.Extra);
			intent.SetFlags(ActivityFlags.ReorderToFront);
			StartActivity(intent);
		}

		/// <summary>
		/// A push has arrived (a chat push on a pool thread): the badge counts it and the screen in
		/// front opens what it points to.
		/// </summary>
		void OnNotification(object sender, NotificationEventArgs e)
		{
			RunOnUiThread(() =>
			{
				MainApp.Instance.NewsService.GetNotificationsNr((count, error) => Badge.Count = count);
				// An unknown module comes as null, an event or news no longer in the content with a
				// null Model: nothing opens.
				if (e == null || (e.Model == null && e.ForScreen != ScreenType.Home))
					return;

				switch (e.ForScreen)
				{
					case ScreenType.Home:
						OnMenuClick(MenuEnum.Home);
						break;
					case ScreenType.News:
						StorageHelper.Add(NewDetailsActivity.STORAGEKEY, e.Model);
						var intent = new Intent(this, typeof(NewDetailsActivity));
						intent.PutExtra(TypeExtra, NewsActivity.Type.NEWS);
						StartActivity(intent);
						break;
					case ScreenType.Event:
						StorageHelper.Add(EventDetailsActivity.STORAGEKEY, e.Model);
						StartActivity(typeof(EventDetailsActivity));
						break;
					case ScreenType.Chat:
						StorageHelper.Add(ChatDetailsActivity.ChatModel, e.Model);
						var chat = new Intent(this, typeof(ChatDetailsActivity));
						chat.SetFlags(ActivityFlags.ReorderToFront);
						StartActivity(chat);
						break;
				}
			});
		}

		void MarkItem(MenuEnum item, bool selected)
		{
			MenuEntry entry;
			if (!Menu.TryGetValue(item, out entry))
				return;

			TextView view = FindViewById<TextView>(entry.ViewId);
			view.SetBackgroundColor(GetMenuColor(selected ? Resource.Color.menu_selected : Resource.Color.menu_background));
			view.SetTextColor(GetMenuColor(selected ? Resource.Color.menu_selected_text : Resource.Color.menu_text));
		}

		Color GetMenuColor(int colorId)
		{
			return new Color(ContextCompat.GetColor(this, colorId));
		}

		void ShowBadge()
		{
			txtBadge.Text = Badge.Count.ToString();
			txtBadge.Visibility = Badge.Count > 0 && Menu.ContainsKey(MenuEnum.Notifications) ? ViewStates.Visible : ViewStates.Gone;
		}

		class MenuEntry
		{
			public MenuEntry(int viewId, Type screen, string extra, Func<string> text)
			{
				ViewId = viewId;
				Screen = screen;
				Extra = extra;
				Text = text;
			}

			public int ViewId { get; }
			public Type Screen { get; }
			public string Extra { get; }
			public Func<string> Text { get; }
		}
	}

	/// <summary>
	/// The number of unread notifications, shown on the Notifications entry of the menu.
	/// </summary>
	public static class Badge
	{
		static int _count;

		internal static event Action Changed;

		/// <summary>
		/// Never below zero.
		/// </summary>
		public static int Count
		{
			get { return _count; }
			set
			{
				_count = Math.Max(0, value);
				Changed?.Invoke();
			}
		}
	}
}
