// Stand-in for Android.Support.V7.App (Xamarin.Android.Support.v7.AppCompat): the project only imports the namespace.
namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }
}
