/*
 * Backs a drop-down list of strings that can be filtered by a case-insensitive substring query and
 * that highlights one touched row. GetView reuses row views through a ViewHolder kept in each
 * view's Tag. Touching a row first raises NewSelected, so the row that was highlighted repaints
 * itself plain. It then stores the row's position in selected and raises OnClick. Update swaps
 * listItems for a filtered copy of fullList and moves selected to the touched string's new index,
 * and ColorViews repaints each row as it is bound.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Core.Lang;
using Java.IO;
using Java.Text;
using System.Linq;

namespace Droid
{
public class DropDownAdapter : BaseAdapter{
    public event Action<int> OnClick;
    /// <summary>
    /// Each row inflated by GetView subscribes a handler here. Raising it lets the row that still
    /// matches the old selected value drop its highlight before selected changes.
    /// </summary>
    private event Action NewSelected;
    /// <summary>
    /// Position of the highlighted row in the current filtered listItems; -1 means none.
    /// </summary>
    int selected = -1;
    /// <summary>
    /// Unfiltered source list, null until the first Update, which captures the list given to the
    /// constructor.
    /// </summary>
    private List<string> fullList;
    List<string> listItems;

    public DropDownAdapter(List<string> listItems)
    {
        // The reference is kept as given, not copied, and becomes the filter source on the first
        // Update.
        this.listItems = listItems;
    }

    public string GetItemAt(int position)
    {
        return listItems[position];
    }

    public int Update(String query)
    {
        if (fullList == null)
        {
            fullList = listItems;
        }

        string touched = selected >= 0 ? listItems[selected] : null;
        // An empty query keeps every entry. E.g. full list [Rome, Milan, Roma] with query "RO"
        // gives [Rome, Roma]; a touched Roma moves from 2 to 1, and IndexOf picks the first match
        // when strings repeat.
        listItems = fullList.Where((s) => s.ToLower().Contains(query.ToLower())).ToList();
        // The highlight follows the touched entry to its new row, or goes when the query hides it.
        selected = listItems.IndexOf(touched);

        this.NotifyDataSetChanged();

        return listItems.Count;
    }

    public override Java.Lang.Object GetItem(int position)
    {
        return listItems[position];
    }

    public override long GetItemId(int position)
    {
        // Ids are filtered positions, so the same string can get a different id after Update.
        return position;
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        View view = convertView;
        try
        {
            ViewHolder viewHolder;
            // A null convertView means there is no row to reuse: inflate one, wire its handlers
            // once, and keep the holder in Tag.
            if (view == null)
            {
                var inflater = parent.Context.GetSystemService(Android.Content.Context.LayoutInflaterService) as LayoutInflater;

                // The row is inflated without a parent, so its layout params are set here: full
                // width, with the height taken from the drop-down size dimension.
                view = inflater.Inflate(Resource.Layout.SurveyComboBoxItemLayout, null);
                view.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                                      (int)Android.App.Application
                                                                                                                  .Context.Resources
                                                                                                                  .GetDimension(Resource.Dimension.SurveyDropDownSize));

                viewHolder = new ViewHolder();
                viewHolder.TxtField = view.FindViewById<TextView>(Resource.Id.txtItem);
                viewHolder.ImgField = view.FindViewById<ImageView>(Resource.Id.ImageItem);
                viewHolder.LyLine = view.FindViewById<LinearLayout>(Resource.Id.ItemLine);

                viewHolder.TxtField.Typeface = Font.HelveticaCn;

                // The handlers read viewHolder.Position when they run, not when they are attached,
                // so they follow whatever position the reused row is bound to below.
                NewSelected += () =>
                {
                    if (selected == viewHolder.Position)
                    {
                        var bgColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.bgMediumGray));
                        var textColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.TextColor));

                        viewHolder.LyLine.SetBackgroundColor(bgColor);
                        viewHolder.TxtField.SetTextColor(textColor);
                        viewHolder.TxtField.Typeface = Font.HelveticaCn;
                    }
                };

                // Order matters: NewSelected fires while selected still holds the old position, so
                // only that row resets. Then this row takes the highlight, and OnClick reports its
                // filtered position.
                viewHolder.LyLine.OnTouch(() =>
                {
                    //Notify ThereIsNew selected
                    if (NewSelected != null)
                        NewSelected();

                    // This is a position in the filtered list; Update moves it with the touched
                    // string when a new query changes the list.
                    selected = viewHolder.Position;

                    var bgColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.bgLightGray));
                    var textColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.TextLightGray));

                    viewHolder.LyLine.SetBackgroundColor(bgColor);
                    viewHolder.TxtField.SetTextColor(textColor);
                    viewHolder.TxtField.Typeface = Font.HelveticaBdCn;

                    if (OnClick != null)
                        OnClick(viewHolder.Position);
                });

                view.Tag = viewHolder;
            }
            else
            {
                viewHolder = (ViewHolder)view.Tag;
            }

            // Rebinding on every call keeps Position, text and colours matching the item the row
            // now shows.
            viewHolder.Position = position;
            viewHolder.TxtField.Text = listItems[position];

            ColorViews(viewHolder);
        }catch(Exception ex){
            // Any failure while binding is logged, and the view is returned as it stands, which is
            // null if inflation failed.
            Core.Helper.Utils.writeToDeviceLog(ex);
        }

        return view;
    }

    /// <summary>
    /// Sets the colours and the typeface, so a recycled row shows the highlight of the position it
    /// shows now.
    /// </summary>
    void ColorViews(ViewHolder viewHolder)
    {
        Color bgColor;
        Color textColor;
        if (selected != viewHolder.Position)
        {
            bgColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.bgMediumGray));
            textColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.TextColor));
        }
        else
        {
            bgColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.bgLightGray));
            textColor = new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.TextLightGray));
        }

        viewHolder.LyLine.SetBackgroundColor(bgColor);
        viewHolder.TxtField.SetTextColor(textColor);
        viewHolder.TxtField.Typeface = selected != viewHolder.Position ? Font.HelveticaCn : Font.HelveticaBdCn;
    }

    public override int Count
    {
        get
        {
            return listItems.Count;
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
    /// </summary>
    private class ViewHolder : Java.Lang.Object
    {
        public int Position { get; set; }
        public LinearLayout LyLine { get; set; }
        public TextView TxtField { get; set; }
        public ImageView ImgField { get; set; }
    }

}
}
