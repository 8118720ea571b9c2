/*
 * Binds each chat message to a recycled row that shows its text, its send time and its pictures.
 * The row is aligned by who sent the message. Every call reads ChatManager.List and
 * ChatManager.Count directly rather than a copy.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Core;
using Request = TalraFen.ContentManager.Models.Request;

namespace Droid.Adapter
{
	/// <summary>
	/// The messages of one chat, read through its ChatManager, so a reload that replaces the list
	/// shows after NotifyDataSetChanged.
	/// </summary>
	public class ChatDetailsAdapter : BaseAdapter<Request>
	{
		readonly Activity activity;
		readonly ChatManager chatManager;

		public ChatDetailsAdapter(Activity _activity, ChatManager _chatManager)
		{
			activity = _activity;
			chatManager = _chatManager;
		}

		public override long GetItemId(int position)
		{
			// The position serves as the id, since messages carry no id used here.
			return position;
		}

		public override int Count
		{
			get { return chatManager.Count; }
		}

		public override Request this[int position]
		{
			get { return chatManager.List [position]; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// Returns null; rows are reached through the typed indexer instead.
			return null;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = chatManager.List [position];

			ViewHolder holder;
			View view = convertView;

			if (view == null)
			{
				view = activity.LayoutInflater.Inflate(Resource.Layout.ChatDetailsRow, null);

				holder = new ViewHolder()
				{
					Msg = view.FindViewById<TextView>(Resource.Id.msgTextView),
					Date = view.FindViewById<TextView>(Resource.Id.txtDate),
					Images = view.FindViewById<LinearLayout>(Resource.Id.lyImg)
				};

				// The holder travels in Tag, so a recycled row skips the FindViewById lookups.
				view.Tag = holder;
			}
			else
			{
				holder = (ViewHolder)view.Tag;
			}

			// The user's messages stand on the right, the operator's on the left.
			((LinearLayout)view).SetGravity(item.Sender == Request.SenderType.User ? GravityFlags.Right : GravityFlags.Left);

			holder.Msg.Text = item.Msg;
			// The format is day/month/year followed by 24-hour time, each part zero-padded.
			holder.Date.Text = item.DateAdded.Date.ToString("dd/MM/yyyy HH:mm");

			// A recycled row may still hold the pictures of the message it showed before, so they
			// are cleared before this message's pictures are added.
			holder.Images.RemoveAllViews();
			foreach (var url in item.Images)
			{
				var img = new ImageView(activity);
				img.LoadWithPicasso(url);
				holder.Images.AddView(img);
			}

			return view;
		}

		/// <summary>
		/// It derives from Java.Lang.Object so that it can be stored in View.Tag.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			public TextView Msg { get; set; }
			public TextView Date { get; set; }
			public LinearLayout Images { get; set; }
		}
	}
}
