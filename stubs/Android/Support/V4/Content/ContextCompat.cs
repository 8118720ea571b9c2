// Stand-in for Android.Support.V4.Content.ContextCompat (Xamarin.Android.Support.v4): colours from the app's resources.
using Android.Content;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => Android.Content.Res.ResourceTable.Color(id);
    }
}
