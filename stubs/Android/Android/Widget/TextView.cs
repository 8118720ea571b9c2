// Stand-in for Android.Widget.TextView (placeholder until the UI part lands).
namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
    }
}
