// Stand-in for Android.Widget's ListView and adapters (Mono.Android): rows come from the adapter in the layout pass.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        internal event Action DataSetChanged;

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke();

        public virtual void NotifyDataSetInvalidated() => DataSetChanged?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>Stand-in only: whether anything listens for row taps.</summary>
        internal bool HasItemClickListeners => ItemClick != null;

        public bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            if (handler == null) return false;
            handler(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height, float weight) => new LayoutParams(width, height);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ListView : AbsListView
    {
        IListAdapter _adapter;
        readonly List<View> _rows = new List<View>();

        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                CheckThread();
                if (_adapter is BaseAdapter old) old.DataSetChanged -= OnDataSetChanged;
                _adapter = value;
                if (_adapter is BaseAdapter adapter) adapter.DataSetChanged += OnDataSetChanged;
                foreach (var row in _rows) row.ParentGroup = null;
                _rows.Clear();
                SelectedPosition = -1;
                NeedsLayout = true;
            }
        }

        void OnDataSetChanged()
        {
            CheckThread();
            NeedsLayout = true;
        }

        /// <summary>
        /// SetSelection only records the position here; Android's ListView also scrolls that row
        /// into view.
        /// </summary>
        public void SetSelection(int position) => SelectedPosition = position;

        /// <summary>Stand-in only: the row scrolled to with SetSelection, or -1.</summary>
        internal int SelectedPosition { get; private set; } = -1;

        /// <summary>Stand-in only: the adapter or its data changed since the rows were last built.</summary>
        internal bool NeedsLayout { get; private set; }

        /// <summary>Stand-in only: the row views as last built.</summary>
        internal IReadOnlyList<View> Rows => _rows;

        /// <summary>Stand-in only: the layout pass asks the adapter for every row, handing back the row's old view to reuse.</summary>
        internal void LayoutRows()
        {
            NeedsLayout = false;
            var count = _adapter?.Count ?? 0;
            // Every row is built here, however many there are; Android's ListView asks the adapter
            // only for the rows that fit on screen.
            for (var i = 0; i < count; i++)
            {
                var old = i < _rows.Count ? _rows[i] : null;
                if (old != null) old.ParentGroup = null;
                var view = _adapter.GetView(i, old, this);
                if (view == null) throw new InvalidOperationException($"{_adapter.GetType().Name}.GetView({i}) returned null");
                view.ParentGroup = this;
                if (i < _rows.Count) _rows[i] = view;
                else _rows.Add(view);
            }
            for (var i = _rows.Count - 1; i >= count; i--)
            {
                _rows[i].ParentGroup = null;
                _rows.RemoveAt(i);
            }
        }
    }
}
