/*
 * Binds a list of news items to rows inflated from item_news, reusing recycled rows through a
 * holder kept in each row's Tag. GetView looks the item up by position, then finds the child views
 * and sets fonts only when it has to inflate a new row. After that it refills title, image, date
 * and details on every call, so a reused row never shows another item's data. The position also
 * serves as the item id, and GetItem returns null, so callers read items from the list they passed
 * in.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Core.ViewModels;
using Java.Lang;

namespace Droid.Adapter
{
    [Activity(Label = "NewsAdapter")]            
    public class NewsAdapter : BaseAdapter
    {
        /// <summary>
        /// The activity's LayoutInflater inflates new rows.
        /// </summary>
        private Activity activity;
        /// <summary>
        /// The list is kept as passed in, not copied, so changes the caller makes show up on the
        /// next GetView.
        /// </summary>
        private List<NewsModel> list;

        public NewsAdapter(Activity _activity, List<NewsModel> _list)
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
            return null;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A position outside the list throws here, before any row is inflated.
            var item = list[position];
            View view = convertView;
            ViewHolder viewholder;
            // A null convertView means there is no recycled row, so one is inflated and its holder
            // is built once. Later binds reuse the holder and skip the FindViewById lookups.
            if (view == null)
            {
                view = activity.LayoutInflater.Inflate(Resource.Layout.item_news, null);
                viewholder = new ViewHolder();
                viewholder.LyImg = view.FindViewById<LinearLayout>(Resource.Id.lyImg);
                viewholder.Image = view.FindViewById<ImageView>(Resource.Id.imageNews);
                viewholder.DateDayMonth = view.FindViewById<TextView>(Resource.Id.txt_day_month);
                viewholder.DateYear = view.FindViewById<TextView>(Resource.Id.txt_year);
                viewholder.Title = view.FindViewById<TextView>(Resource.Id.text_title);
                viewholder.Details = view.FindViewById<TextView>(Resource.Id.tvDesc);

                viewholder.DateDayMonth.Typeface = Font.HelveticaCn;
                viewholder.DateYear.Typeface = Font.HelveticaCn;
                viewholder.Title.Typeface = Font.HelveticaBdCn;
                viewholder.Details.Typeface = Font.HelveticaCn;

                // The holder rides on the row's Tag, and the else branch reads it back when the
                // row is recycled.
                view.Tag = viewholder;
            }
            else
                viewholder = (ViewHolder)view.Tag;

            viewholder.Title.Text = item.Title;
            // A row is hidden or shown on every bind. Without the Visible branch, a recycled row
            // that once hid its image would stay hidden.
            if (string.IsNullOrEmpty(item.ImgUrl))
            {
                viewholder.LyImg.Visibility = ViewStates.Gone;
            }
            else
            {
                viewholder.LyImg.Visibility = ViewStates.Visible;
                viewholder.Image.LoadWithPicasso(item.ImgUrl, circle: true);
            }

            // "dd/MM" gives a two-digit day and month. The '/' is the current culture's date
            // separator, and the year goes into a separate view.
            viewholder.DateDayMonth.Text = item.StartDate.Date.ToString("dd/MM");
            viewholder.DateYear.Text = item.StartDate.Date.ToString("yyyy");
            viewholder.Details.Text = item.Details;

            return view;

        }

        /// <summary>
        /// It derives from Java.Lang.Object because View.Tag holds Java objects.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public TextView DateDayMonth { get; set; }
            public TextView DateYear { get; set; }
            public TextView Title { get; set; }
            public TextView Details { get; set; }
            public ImageView Image { get; set; }
            public LinearLayout LyImg { get; set; }
        }
    }
}
