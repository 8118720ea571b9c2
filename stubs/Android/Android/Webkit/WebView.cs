// Stand-in for Android.Webkit (Mono.Android): the project only imports the namespace.
namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }

    }
}
