using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core;
using Core.Lang.Screens;
using Core.Net;
using Core.ViewModels;
using PushNotification.Plugin;

namespace Droid
{
	/// <summary>
	/// The start: loads the fonts, readies the push plugin, signs the user in (which also downloads
	/// the content), listens for push notifications and opens home.
	/// </summary>
	[Activity(Label = "Droid", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
	public class LoginActivity : Activity
	{
		/// <summary>
		/// The push service's sender id of the app.
		/// </summary>
		const string PushSenderId = "YOUR_SENDER_ID_HERE";

		EditText editEmail;
		EditText editPassword;
		CheckBox checkRemember;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Font.Init(this);
			// The push plugin delivers to the app's listener.
			CrossPushNotification.Initialize(AppConfig.NotificationCenter, PushSenderId);
			SetContentView(Resource.Layout.LoginLayout);

			editEmail = FindViewById<EditText>(Resource.Id.editEmail);
			editPassword = FindViewById<EditText>(Resource.Id.editPassword);
			checkRemember = FindViewById<CheckBox>(Resource.Id.checkRemember);
			Button btnLogin = FindViewById<Button>(Resource.Id.btnLogin);

			editEmail.Hint = TUser.Email;
			editPassword.Hint = TUser.Password;
			editEmail.Typeface = Font.HelveticaCn;
			editPassword.Typeface = Font.HelveticaCn;
			btnLogin.Typeface = Font.HelveticaBdCn;

			// A remembered user comes back from the last run with email and password.
			UserModel user = MainApp.Instance.UserService.CurrentUser;
			if (user != null)
			{
				editEmail.Text = user.Email;
				editPassword.Text = user.Password;
				checkRemember.Checked = true;
			}

			btnLogin.Click += (sender, e) => Login();
		}

		void Login()
		{
			string email = editEmail.Text?.Trim();
			string password = editPassword.Text;
			if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
			{
				Toast.MakeText(this, TGeneral.EmptyField, ToastLength.Short).Show();
				return;
			}

			this.ShowLoadingView();
			var user = new UserModel { Email = email, Password = password };
			MainApp.Instance.UserService.Login(user, checkRemember.Checked, (result, error) => RunOnUiThread(() => OnLogin(result, error)));
		}

		void OnLogin(bool result, NetError error)
		{
			this.HideLoadingView();

			if (BaseActivity.ShowNetError(this, error))
				return;
			if (!result)
			{
				Toast.MakeText(this, TGeneral.Error, ToastLength.Long).Show();
				return;
			}

			// Signed in: the device registers for push notifications with this user.
			MainApp.Instance.NotificationManager.StartLisening();
			StartActivity(typeof(HomeActivity));
			Finish();
		}
	}
}
