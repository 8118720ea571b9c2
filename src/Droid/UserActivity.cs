/*
 * Edits the current user's profile: names, email, registration number, membership, notification
 * preference, password and profile picture. OnCreate fills the form from UserService.CurrentUser
 * and hides the membership and registration parts for guests. It also wires a membership
 * drop-down, an info pop-up and a Save button. Save validates the form, copies the fields back
 * into that user object and calls UserService.Update. The picture is picked through a system
 * chooser, shown at once, remembered in the static img and saved as bytes. OnResume reloads the
 * picture only when the image view is empty, which OnLeaveActivity arranges by clearing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.Helper;
using Core.Lang;
using Core.Lang.Screens;
using Core.Net;
using Core.ViewModels;
using Java.Lang;
using System.IO;
using Square.Picasso;

namespace Droid {
    [Activity(Label = "UserActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserActivity : BaseActivity {
        /// <summary>
        /// Its drawable doubles as the loaded flag that OnResume checks.
        /// </summary>
        ImageView imgSpeaker;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            ColorSelectedItem(MenuEnum.User);

            this.LayoutInflater.Inflate(Resource.Layout.UserActivityLayout, mainContent, true);

            TextView tvTitle = FindViewById<TextView>(Resource.Id.TitleText);

            EditText editName = FindViewById<EditText>(Resource.Id.editName);
            EditText editLastName = FindViewById<EditText>(Resource.Id.editLastName);
            EditText editEmail = FindViewById<EditText>(Resource.Id.editEmail);
            EditText editNrRegistration = FindViewById<EditText>(Resource.Id.editNrRegistration);
            EditText editPassword = FindViewById<EditText>(Resource.Id.editPassword);
            EditText editConfPass = FindViewById<EditText>(Resource.Id.editConfPass);
            TextView editMembership = FindViewById<TextView>(Resource.Id.editMembership);

            RelativeLayout rlMembership = FindViewById<RelativeLayout>(Resource.Id.rlMembership);

            LinearLayout lyCheckBox = FindViewById<LinearLayout>(Resource.Id.lyCheckBoxMb);
            CheckBox checkMembership = FindViewById<CheckBox>(Resource.Id.checkMembership);

            RelativeLayout rlNotification = FindViewById<RelativeLayout>(Resource.Id.rlNotification);
            TextView txtNotification = FindViewById<TextView>(Resource.Id.txtNotification);
            LinearLayout lyNotification = FindViewById<LinearLayout>(Resource.Id.lyNotification);

            Switch switchNotification = FindViewById<Switch>(Resource.Id.switchNotification);
            ImageButton imgBtnInfo = FindViewById<ImageButton>(Resource.Id.imgBtnInfo);
            Button btnSave = FindViewById<Button>(Resource.Id.btnSave);
            TextView txtChangeProfile = FindViewById<TextView>(Resource.Id.txtEditImgProfile);
            imgSpeaker = FindViewById<ImageView>(Resource.Id.imgsSpeaker);
            LinearLayout lyInfoConsent = FindViewById<LinearLayout>(Resource.Id.lyInfoConsent);
            LinearLayout lyLine = FindViewById<LinearLayout>(Resource.Id.lyLine);


            tvTitle.Text = TUser.Title;
            editName.Hint = TUser.Firstname;
            editLastName.Hint = TUser.Lastname;
            editEmail.Hint = TUser.Email;
            editNrRegistration.Hint = TUser.OrderNumber;
            editMembership.Hint = TUser.ODCECMember;
            txtNotification.Text = TUser.Notification;
            txtChangeProfile.Text = TUser.ChangeProfile;
            editPassword.Hint = TUser.Password;
            editConfPass.Hint = TUser.ConfirmPassword;
            btnSave.Text = TGeneral.Save;

            tvTitle.Typeface = Font.HelveticaBdCn;
            txtChangeProfile.Typeface = Font.HelveticaCn;
            editName.Typeface = Font.HelveticaCn;
            editLastName.Typeface = Font.HelveticaCn;
            editEmail.Typeface = Font.HelveticaCn;
            editNrRegistration.Typeface = Font.HelveticaCn;
            editMembership.Typeface = Font.HelveticaCn;
            btnSave.Typeface = Font.HelveticaBdCn;
            editPassword.Typeface = Font.HelveticaBdCn;
            editConfPass.Typeface = Font.HelveticaBdCn;

            // Choices offered by the membership drop-down.
            var list = new List<string>(TUser.OCDECOptions);
            UserModel user = MainApp.Instance.UserService.CurrentUser;

            editName.Text = user.FirstName;
            editLastName.Text = user.LastName;
            editEmail.Text = user.Email;
            editNrRegistration.Text = user.OrderNumber;
            editMembership.Text = user.TELBERELMember;
            switchNotification.Checked = user.ShowNotification;

            // Guests skip these fields, and Validate skips their checks for guests too.
            if (user.IsGuest) {
                editNrRegistration.Visibility = ViewStates.Gone;
                lyInfoConsent.Visibility = ViewStates.Gone;
                rlMembership.Visibility = ViewStates.Gone;
                lyLine.Visibility = ViewStates.Gone;
            }

            // Tapping the membership text or its row toggles the checkbox, which opens the
            // drop-down when it becomes checked.
            editMembership.Click += (s, e) => { checkMembership.Checked = !checkMembership.Checked; };
            lyCheckBox.Click += (s, e) => { checkMembership.Checked = !checkMembership.Checked; };

            switchNotification.CheckedChange += SwitchNotification_CheckedChange;
            var dropInfo = new DropDownInfoView(this);

            imgBtnInfo.Click += (sender, e) => {
                dropInfo.Show(rlNotification, TUser.NotificationInfo, true);
            };

            txtChangeProfile.OnTouch(OnGetPictureClicked);

            var dropDown = new DropDownView(this);

            // Only checking opens the drop-down; unchecking leaves the chosen membership text in
            // place.
            checkMembership.CheckedChange += (sender, e) => {
                if (!checkMembership.Checked)
                    return;

                // Picking a value fills the text, closes the drop-down and keeps the box checked.
                // The second callback sets the box to whatever value the drop-down passes it.
                dropDown.Show(rlMembership, list, value => {
                    
                    editMembership.Text = value;
                    dropDown.Dismiss();
                    checkMembership.Checked = true;

                }, value => {
                    checkMembership.Checked = value;
                });
            };
            // The lookup runs when the user leaves the field, not on each keystroke.
            editNrRegistration.FocusChange += (sender, e) =>
            {
                // lost focus
                if(!e.HasFocus)
                    OrderNumberHelper.TryToFinddOrderNumber(editNrRegistration.Text);
            };

            // Returns false on the first rule that fails. Name, last name and email must be
            // non-empty. Password and confirmation must match exactly when either is filled, so
            // both empty passes. For non-guests, the registration number and membership must also
            // be non-empty.
            Func<bool> Validate = () => {
            
                if(string.IsNullOrEmpty(editName.Text))
                    return false;

                if(string.IsNullOrEmpty(editLastName.Text))
                    return false;

                if(string.IsNullOrEmpty(editEmail.Text))
                    return false;

                if(!string.IsNullOrEmpty(editPassword.Text) || !string.IsNullOrEmpty(editConfPass.Text)) {
                    if(editPassword.Text.Equals(editConfPass.Text) == false)
                        return false;

                }

                if(user.IsGuest)
                    return true;

                if(string.IsNullOrEmpty(editNrRegistration.Text))
                    return false;

                if(string.IsNullOrEmpty(editMembership.Text))
                    return false;

                return true;
            };

            btnSave.Click += (s, e) => {

                // Every failure shows the same empty-field message, mismatched passwords included.
                if(Validate() == false) {
                    Toast.MakeText(this, TGeneral.EmptyField, ToastLength.Short).Show();
                    return;
                }

                // The fields are written into the object returned by CurrentUser before the
                // request. Password takes the field's text even when it is empty.
                user.FirstName = editName.Text;
                user.LastName = editLastName.Text;
                user.Email = editEmail.Text;
                user.Password = editPassword.Text;
                user.OrderNumber = editNrRegistration.Text;
                user.TELBERELMember = editMembership.Text;
                user.ShowNotification = switchNotification.Checked;

                LoadingView.ShowLoadingView(this);
                // OnCallBack hides the loading view shown here.
                MainApp.Instance.UserService.Update(OnCallBack);
            };
        }

        protected override void OnLeaveActivity() {
            System.Console.Out.WriteLine("#####:user:#####");
            imgSpeaker.SetImageDrawable(null);
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            this.Intent = intent;
        }

        protected override void OnResume() {
            base.OnResume();

            // A drawable that is still set means the picture is already shown.
            if (imgSpeaker.Drawable != null) return;

            LoadContent();
        }

        void LoadContent() {
            // Sources in order: a picture picked since the process started, then the user's stored
            // ProfileImage, then the default person drawable. Both image loads pass forceLoad.
            if(img != null){
                imgSpeaker.LoadWithPicasso(img, forceLoad:true);
            }else if (MainApp.Instance.UserService.CurrentUser.ProfileImage != null) {
                imgSpeaker.LoadWithPicasso(
                    MainApp.Instance.UserService.CurrentUser.ProfileImage, forceLoad: true);
            } else {
                imgSpeaker.SetImageResource(Resource.Drawable.DefaultPhotoPerson);
            }
        }

        private void SwitchNotification_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) {
            Switch switcgButton = (Switch) sender;
        }
        
        void OnCallBack(bool result, NetError error)
        {
            LoadingView.HideLoadingView(this);
            
            // Network errors are handled by HasNetError; a false result is a failed update and
            // gets its own message.
            if(this.HasNetError(error))
                return;

            if (!result)
            {
                Toast.MakeText(this, TUser.FailedToUpdate, ToastLength.Short).Show();
                return;
            }

            Toast.MakeText(this, TUser.SuccefullyUpdated, ToastLength.Short).Show();
        }

        void OnGetPictureClicked() {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            // Any image type is offered through a chooser; request code 0 is matched in
            // OnActivityResult.
            Intent photoPickerIntent = Intent.CreateChooser(intent, "Select photo");
            StartActivityForResult(photoPickerIntent, 0);
        }

        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult (requestCode, resultCode, data);

            // Only a successful pick with request code 0 and a non-null data intent changes the
            // picture; a cancel leaves it as it was.
            if (requestCode == 0 && resultCode == Result.Ok)
            {
                if (data != null)
                {
                    img = data.Data;
                    imgSpeaker.LoadWithPicasso(data.Data, forceLoad:true);
 
	                // The image is saved from the picked Uri's bytes, read through the content
	                // resolver.
	                UserModel.SaveImage(LoadByteArrayFromUri(img));
                }
            }
        }

        /// <summary>
        /// Static, so the last picked picture outlives this activity instance and LoadContent
        /// prefers it over ProfileImage; null until a pick.
        /// </summary>
        private static Android.Net.Uri img = null;

        /// <summary>
        /// Reads the whole content stream into memory and returns its bytes, so a large image is
        /// held in full.
        /// </summary>
        public byte[] LoadByteArrayFromUri (Android.Net.Uri item) 
        {
            byte[] bytes = null;
            using (var stream = ContentResolver.OpenInputStream(item))
            {
                using(var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    stream.Dispose();

                    bytes = ms.ToArray();
                    ms.Dispose();
                }
            }

            return bytes;
        }
    }
}
