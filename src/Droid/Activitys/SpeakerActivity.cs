using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.CacheClass;
using Core.Cache.DataModel;
using Core.ViewModels;
using static Core.Helper.DataTypes;
using Android.Support.V7.App;
using Android.Views;
using Core.Cache;

namespace Droid.Activitys
{
    /// <summary>
    /// Locked to portrait, so the activity is not recreated by rotation.
    /// </summary>
    [Activity(Label = "SpeakerActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpeakerActivity : BaseActivity
    {
        /// <summary>
        /// Key under which this screen's data is stored and looked up.
        /// </summary>
        public const string STORAGEKEY = "SpeakerActivity";

        private SpeakerModel item;

        ImageView imgSpeaker;
    }
}
