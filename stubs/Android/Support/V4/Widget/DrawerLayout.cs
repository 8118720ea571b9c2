// Stand-in for Android.Support.V4.Widget (Xamarin.Android.Support.v4): the project only imports the namespace.
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context)
        {
        }
    }
}
