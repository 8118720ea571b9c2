// Stand-in for Android.Support.V4.App (Xamarin.Android.Support.v4): fragment activities, fragments, fragment pager adapters.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragmentManager;

        public virtual FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        internal FragmentActivity Activity { get; }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Android.Views.View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>Makes the fragment of a page when the pager shows it (or its neighbour) and destroys it when it is far.</summary>
    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager _fragmentManager;
        readonly Dictionary<Android.Views.View, Fragment> _fragments = new Dictionary<Android.Views.View, Fragment>();

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            _fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override Android.Views.View InstantiatePage(ViewPager pager, int position)
        {
            var fragment = GetItem(position);
            fragment.Activity = _fragmentManager?.Activity ?? pager.Context as FragmentActivity;
            // Only OnCreate and OnCreateView run here, always with a null bundle; Android also
            // attaches, starts and resumes the fragment.
            fragment.OnCreate(null);
            var context = (Context)fragment.Activity ?? pager.Context;
            var view = fragment.OnCreateView((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService), pager, null);
            if (view == null) throw new System.InvalidOperationException($"{fragment.GetType().Name}.OnCreateView returned no view");
            fragment.View = view;
            _fragments[view] = fragment;
            return view;
        }

        internal override void DestroyPage(ViewPager pager, int position, Android.Views.View view)
        {
            // The fragment's state is dropped here; Android's FragmentStatePagerAdapter saves it
            // and hands it back when the page is built again.
            if (!_fragments.TryGetValue(view, out var fragment)) return;
            _fragments.Remove(view);
            fragment.OnDestroyView();
            fragment.OnDestroy();
            fragment.View = null;
        }
    }
}
