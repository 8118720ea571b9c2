/*
 * Supplies chat rows to an Android list view, showing a subset of one source list chosen by each
 * chat's Active flag. The constructor starts with the active chats, which matches the initial
 * state 0. Update swaps in a different subset and asks the view to redraw on the UI thread.
 * GetView inflates a ChatRow layout only when no recycled row is given and caches its child views
 * in a ViewHolder kept in the row's Tag, so recycled rows are only refilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Core.Models;
using Core.ViewModels;

namespace Droid.Adapter
{
	[Activity(Label = "ChatAdapter")]
	public class ChatAdapter : BaseAdapter<ChatModel>
	{   
		/// <summary>
		/// Current filter: 0 shows active chats, 1 inactive chats and 2 all chats.
		/// </summary>
		private int state = 0;

		readonly Activity activity;

		List<ChatModel> fullList;
		List<ChatModel> list;

		public ChatAdapter(Activity _activity ,List<ChatModel> _list)
		{
			fullList = _list;
			list = fullList.Where (chat => chat.Active).ToList();
			activity = _activity;
		}

		public void Update(int _state)
		{
			// Returning on an unchanged state avoids rebuilding the list and a needless redraw.
			if (state == _state)
				return;

			if (_state == 0)
				list = fullList.Where (chat => chat.Active).ToList();

			if (_state == 1)
				list = fullList.Where (chat => !chat.Active).ToList();

			// State 2 shows the source list object itself, not a filtered copy.
			if (_state == 2)
				list = fullList;

			// Any other value leaves the list as it was, but the value is still recorded and a
			// redraw is still requested.
			state = _state;
			// The notification goes through RunOnUiThread, so the list view redraws on the UI
			// thread whichever thread calls Update.
			activity.RunOnUiThread (() => {
				NotifyDataSetChanged();
		    });
		}

		public override long GetItemId(int position)
		{
			// Ids are positions in the current subset, so the same chat gets a different id after
			// the filter changes.
			return position;
		}

		public override int Count
		{
			get { return list.Count; }
		}

		public override ChatModel this[int position]
		{
			get { return list [position]; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = list [position];

			ViewHolder holder;
			View view = convertView; // re-use an existing view, if one is available
					
			if (view == null)
			{
				view = activity.LayoutInflater.Inflate(Resource.Layout.ChatRow, null);

				holder = new ViewHolder()
				{
					Image = view.FindViewById<ImageView>(Resource.Id.ImageView),
					Title = view.FindViewById<TextView>(Resource.Id.ImageTextView),
					DateDayMonth = view.FindViewById<TextView>(Resource.Id.dateDayMonth),
					DateYear = view.FindViewById<TextView>(Resource.Id.dateYear),
					Details = view.FindViewById<TextView>(Resource.Id.msgTextView),
					Active = view.FindViewById<ImageView>(Resource.Id.chatTypeImgView)
				};

				view.Tag = holder;
			}
			else
			{
				// A recycled row carries the holder that was stored in its Tag when it was first
				// inflated.
				holder = (ViewHolder)view.Tag;
			}

			holder.Title.Text = item.Title;
			holder.Image.LoadWithPicasso (item.ImgChat);

			holder.DateDayMonth.Text = item.Date.Date.ToString("dd/MM");
			holder.DateYear.Text = item.Date.Date.ToString("yyyy");

			holder.Details.Text = item.Details;
			// A full balloon marks an active chat and an empty balloon an inactive one.
			holder.Active.SetImageResource(item.Active ? Resource.Drawable.baloonFull : Resource.Drawable.baloonEmpty);

			return view;
		}

		class ViewHolder : Java.Lang.Object
		{
			public  TextView DateDayMonth { get; set; }
			public TextView DateYear { get; set; }
			public  TextView Title { get; set; }
			public  TextView Details { get; set; }
			public ImageView Image { get; set; }
			public ImageView Active { get; set; }
		}
	}
}
