// Stand-in for Android.Support.V4.View (Xamarin.Android.Support.v4): ViewPager building its current page and neighbours.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        internal event Action DataSetChanged;

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke();

        internal virtual Android.Views.View InstantiatePage(ViewPager pager, int position) =>
            throw new NotSupportedException($"{GetType().Name}: only fragment pager adapters are supported by the stand-in");

        internal virtual void DestroyPage(ViewPager pager, int position, Android.Views.View view)
        {
        }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _current;
        readonly SortedDictionary<int, Android.Views.View> _pages = new SortedDictionary<int, Android.Views.View>();

        public ViewPager(Context context) : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                CheckThread();
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnDataSetChanged;
                    foreach (var page in _pages.ToList()) DestroyPage(page.Key);
                }
                _adapter = value;
                _current = 0;
                if (_adapter != null) _adapter.DataSetChanged += OnDataSetChanged;
                NeedsPopulate = _adapter != null;
            }
        }

        /// <summary>
        /// Values below 1 are kept as they are here, so 0 builds only the current page; Android's
        /// ViewPager raises them to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored and the page changes at once here; Android animates the switch
        /// when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            var count = _adapter?.Count ?? 0;
            if (count <= 0) return;
            item = Math.Max(0, Math.Min(item, count - 1));
            if (item == _current) return;
            _current = item;
            NeedsPopulate = true;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        void OnDataSetChanged()
        {
            CheckThread();
            NeedsPopulate = true;
        }

        /// <summary>Stand-in only: the adapter, its data or the current page changed since the pages were last built.</summary>
        internal bool NeedsPopulate { get; private set; }

        internal Android.Views.View CurrentPageView => _pages.TryGetValue(_current, out var view) ? view : null;

        /// <summary>Stand-in only: builds the pages around the current one and destroys the others.</summary>
        internal void Populate()
        {
            NeedsPopulate = false;
            var count = _adapter?.Count ?? 0;
            if (count > 0 && _current >= count) _current = count - 1;
            var first = Math.Max(0, _current - OffscreenPageLimit);
            var last = Math.Min(count - 1, _current + OffscreenPageLimit);
            foreach (var position in _pages.Keys.Where(p => p < first || p > last).ToList()) DestroyPage(position);
            for (var position = first; position <= last; position++)
            {
                if (_pages.ContainsKey(position)) continue;
                var view = _adapter.InstantiatePage(this, position);
                _pages[position] = view;
                AddView(view, _pages.Keys.TakeWhile(p => p < position).Count());
            }
        }

        void DestroyPage(int position)
        {
            var view = _pages[position];
            _pages.Remove(position);
            RemoveView(view);
            _adapter.DestroyPage(this, position, view);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
