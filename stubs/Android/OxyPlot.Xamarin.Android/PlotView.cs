// Stand-in for OxyPlot.Xamarin.Android's PlotView: an Android view that holds a plot model (and draws nothing).
using Android.Content;

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : global::Android.Views.View
    {
        public PlotView(Context context) : base(context)
        {
        }

        public PlotModel Model { get; set; }
    }
}
