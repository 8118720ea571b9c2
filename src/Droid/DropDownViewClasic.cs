/*
 * Shows a list of strings as a popup under an anchor view and reports the tapped index.
 * DropDownViewClasic keeps one PopupWindow and closes any open one before building a new one.
 * DropDownAdapterClasic binds the strings to recycled rows and calls back with the row's current
 * position. The popup's callback then passes that index on and closes the popup.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Core.Helper;

namespace Droid
{
    public class DropDownViewClasic
    {

        private readonly Android.App.Activity context;
        private PopupWindow window;

        public DropDownViewClasic(Android.App.Activity context)
        {
            this.context = context;
        }

        public void Show(View anchor, List<string> list, Action<int> selected)
        {
            try
            {
                // Only one dropdown per instance is open at a time; the old window is closed
                // before the field is replaced.
                if (window != null && window.IsShowing)
                {
                    window.Dismiss();
                }
                LayoutInflater inflater = this.context.GetSystemService(Android.App.Activity.LayoutInflaterService) as LayoutInflater;
                View childlayout = inflater.Inflate(Resource.Layout.dropDown, null);
                ListView listViewFilters = childlayout.FindViewById<ListView>(Resource.Id.lvFilters);
                // The selection callback runs before the popup is closed; a null callback just
                // closes it.
                DropDownAdapterClasic adapter = new DropDownAdapterClasic(list, (Position) =>
                {
                    selected?.Invoke(Position);
                    this.window.Dismiss();
                });
                listViewFilters.Adapter = adapter;
                // The popup is exactly as wide as the anchor and as tall as the list content. It
                // opens directly under the anchor's bottom-left corner with no offset.
                window = new PopupWindow(childlayout, anchor.Width, ViewGroup.LayoutParams.WrapContent)
                {
                    OutsideTouchable = true,

                };
                window.SetBackgroundDrawable(new Android.Graphics.Drawables.BitmapDrawable());
                window.ShowAsDropDown(anchor, 0, 0);
            }
            catch (System.Exception ex)
            {
                // Any failure while building or showing the popup is logged and swallowed, so the
                // call returns without a popup.
                Utils.writeToDeviceLog(ex);
            }

        }

        public void Dismiss()
        {
            if (window != null && window.IsShowing)
            {
                window.Dismiss();
            }
        }

        public bool IsShowing
        {
            get
            {
                if (window == null)
                    return false;
                return window.IsShowing;
            }
        }

    }

    public class DropDownAdapterClasic : BaseAdapter
    {
        private List<string> list;
        private Action<int> onClick;

        public DropDownAdapterClasic(List<string> listItems, Action<int> onClick)
        {
            list = listItems;
            this.onClick = onClick;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return (Java.Lang.Object)list[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;
            View view = convertView;
            try
            {
                if (view == null)
                {
                    LayoutInflater inflater = parent.Context.GetSystemService(Android.App.Activity.LayoutInflaterService) as LayoutInflater;
                    view = inflater.Inflate(Resource.Layout.dropDownItem, null);
                    holder = new ViewHolder { TxtField = view.FindViewById<TextView>(Resource.Id.txtDropDown) };
                    // The handler is attached once, when the row is created, and reads
                    // holder.Position at click time. A row first made for item 0 and then reused
                    // for item 7 therefore reports 7.
                    holder.TxtField.OnTouch(() =>
                    {
                        onClick?.Invoke(holder.Position);
                    });
                    view.Tag = holder;
                }
                else
                {
                    holder = (ViewHolder)view.Tag;
                }
                // Position is updated on every bind, whether the row is new or recycled, so the
                // click handler sees the item currently shown.
                holder.Position = position;
                holder.TxtField.Text = list[position];
            }
            catch (System.Exception ex)
            {
                Utils.writeToDeviceLog(ex);
            }
            return view;
        }

        public override int Count
        {
            get
            {
                // A null list gives zero rows instead of throwing.
                return list != null ? list.Count : 0;
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public int Position { get; set; }
            public TextView TxtField { get; set; }
        }
    }
}
