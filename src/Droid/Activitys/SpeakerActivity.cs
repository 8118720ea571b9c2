/*
 * Shows one speaker's details on a portrait screen. OnCreate inflates the speaker layout into the
 * base activity's content area and takes the speaker model out of StorageHelper under STORAGEKEY.
 * It then fills the title, name, HTML-formatted description and photo, using the shared fonts.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.ViewModels;
using Android.Support.V7.App;
using Android.Views;

namespace Droid.Activitys
{
    [Activity(Label = "SpeakerActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpeakerActivity : BaseActivity
    {
        /// <summary>
        /// Key the speaker is read from. Whatever opens this screen must first store a SpeakerModel
        /// under it, because OnCreate casts the popped value and reads its fields directly.
        /// </summary>
        public const string STORAGEKEY = "SpeakerActivity";

        private SpeakerModel item;

        ImageView imgSpeaker;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LayoutInflater.Inflate(Resource.Layout.SpeakerLayout, mainContent, true);

            // Popped, since StorageHelper.Add keeps an older speaker stored under the same key.
            item = (SpeakerModel)Core.Helper.StorageHelper.Pop(STORAGEKEY);

            TextView title      = FindViewById<TextView>(Resource.Id.TitleText);
            TextView txtName    = FindViewById<TextView>(Resource.Id.text_name);
            TextView txtDetails = FindViewById<TextView>(Resource.Id.text_details);
            imgSpeaker          = FindViewById<ImageView>(Resource.Id.image_speaker);

            title.Text      = Core.Lang.Screens.TSpeakers.Title;
            txtName.Text    = item.Name;
            txtDetails.TextFormatted = item.Description.Formatted();

            title.Typeface      = Font.HelveticaBdCn;
            txtName.Typeface    = Font.HelveticaBdCn;
            txtDetails.Typeface = Font.HelveticaCn;

            // Only the first image is used, drawn as a circle; with no images the placeholder
            // drawable is shown instead.
            if (item.Images.Count > 0)
                imgSpeaker.LoadWithPicasso(item.Images[0], circle: true);
            else
                imgSpeaker.SetImageResource(Resource.Drawable.nopic);
        }
    }
}
