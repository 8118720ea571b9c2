/*
 * Adapts a speaker list for a ListView and filters it by name. The constructor keeps the given
 * list both as fullList and as the shown List. Update picks the matching rows, then swaps List on
 * the UI thread and notifies the view. GetView and the indexer both read List, so a position
 * always refers to the filtered rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Extensions;

using Core.ViewModels;

namespace Droid.Adapter
{
    [Activity(Label = "SpeakersAdapter")]
    public class SpeakersAdapter : BaseAdapter
    {
        Activity activity;
        /// <summary>
        /// The unfiltered rows; each query filters this list, never the previous result.
        /// </summary>
        List<SpeakerModel> fullList;

        public SpeakersAdapter(Activity _activity, List<SpeakerModel> _list)
        {
            // List and fullList start as the same list object; no copy is made.
            List = _list;
            fullList = _list;
            activity = _activity;
        }

        public List<SpeakerModel> List { get; private set; }

        /// <summary>
        /// Matching is a case-insensitive substring test on Name: the query "an" keeps Ana and Juan
        /// but drops Bob.
        /// </summary>
        public void Update(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                // May be called from a pool thread, so the rows change on the UI thread, together
                // with the change notice.
                activity.RunOnUiThread(() =>
                {
                    List = fullList;
                    this.NotifyDataSetChanged();
                });
                return;
            }


            // The filter itself runs on the calling thread; only the swap of List happens on the
            // UI thread.
            List<SpeakerModel> found = fullList.Where((SpeakerModel speaker) =>
                         speaker.Name.ToLower().Contains(query.ToLower())).ToList();

            activity.RunOnUiThread(() =>
            {
                List = found;
                this.NotifyDataSetChanged();
            });
        }

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Reads the shown List, so a position from the list view maps to the visible, possibly
		/// filtered, row.
		/// </summary>
		public SpeakerModel this[int indx]
		{
			get
			{
				return List[indx];
			}
		}

        public override int Count
        {
            // An adapter without a list reports zero rows.
            get { return List != null ? List.Count : 0; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            SpeakerModel item = List [position];

            View view = convertView;
            ViewHolder holder;

            // A row is inflated once and its views are cached in a ViewHolder on the row's Tag;
            // recycled rows reuse that holder.
            if (view == null)
            {
                view = activity.LayoutInflater.Inflate(Resource.Layout.SpeakersLine, null);
                holder      = new ViewHolder();
                holder.Name = view.FindViewById<TextView> (Resource.Id.txtspeakerName);
                holder.Image = view.FindViewById<ImageView>(Resource.Id.image);

                holder.Name.Typeface = Droid.Font.HelveticaCn;

                view.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)view.Tag;
            }

            holder.Name.Text = item.Name;

            // The first image is shown when there is one; otherwise a fixed placeholder drawable
            // is shown.
            if (item.Images.Count > 0)
            {
                holder.Image.LoadWithPicasso(item.Images[0], -1, -1, true);
            }
            else
            {
                holder.Image.SetImageResource(Resource.Drawable.nopic);
            }

            return view;
        }

        class ViewHolder : Java.Lang.Object
		{
			public TextView Name { get; set; }

			public ImageView Image { get; set; }
		}
	}
}
