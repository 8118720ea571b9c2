// Stand-in for Android.Views.View (placeholder until the UI part lands).
namespace Android.Views
{
    public class View
    {
    }
}
