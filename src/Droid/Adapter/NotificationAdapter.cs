/*
 * Binds each NotificationModel of the given list to a recycled row, with the title in the bold
 * face, the details in the regular face, and the unread dot shown only while Read is false. The
 * adapter keeps the caller's list by reference, so the caller must call NotifyDataSetChanged after
 * changing it for the rows to follow.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.ViewModels;

namespace Droid.Adapter
{
    /// <summary>
    /// The notification list: title and message, with a dot on the unread ones.
    /// </summary>
    public class NotificationAdapter : BaseAdapter
    {
        private Activity activity;
        private List<NotificationModel> list;

        public NotificationAdapter(Activity _activity, List<NotificationModel> _list)
        {
            list = _list;
            activity = _activity;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns null; GetView reads the list directly by position.
            return null;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = list[position];
            View view = convertView;
            ViewHolder viewholder;
            if (view == null)
            {
                view = activity.LayoutInflater.Inflate(Resource.Layout.item_notification, null);
                viewholder = new ViewHolder();
                viewholder.Title = view.FindViewById<TextView>(Resource.Id.text_title);
                viewholder.Details = view.FindViewById<TextView>(Resource.Id.tvDesc);
                viewholder.Unread = view.FindViewById<ImageView>(Resource.Id.imgUnread);

                // Typefaces are set only when a row is inflated; a recycled row keeps the
                // typefaces it already has.
                viewholder.Title.Typeface = Font.HelveticaBdCn;
                viewholder.Details.Typeface = Font.HelveticaCn;

                view.Tag = viewholder;
            }
            else
                viewholder = (ViewHolder)view.Tag;

            viewholder.Title.Text = item.Title;
            viewholder.Details.Text = item.Details;
            // Visibility is set in both cases, so a recycled row that showed an unread item does
            // not keep its dot for a read one.
            viewholder.Unread.Visibility = item.Read ? ViewStates.Gone : ViewStates.Visible;

            return view;
        }

        /// <summary>
        /// It derives from Java.Lang.Object so that it can be stored in View.Tag.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public TextView Details { get; set; }
            public ImageView Unread { get; set; }
        }
    }
}
