/*
 * Reports facts about the device and this app, read from Android system services, the package
 * manager entry for the app's own package and build constants. It also holds two process-wide
 * values: the push token, which the notification listener fills in when it registers, and a user
 * id.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using TalraFen.Api.WebService;

namespace TalraFen.Api
{
	public static class DeviceInfo
	{
        public static DeviceType Device
        {
            get
            {
                return DeviceType.Android;
            }
        }

        public static string DeviceID
        {
            get
            {
                var phone = Application.Context.GetSystemService(Context.TelephonyService) as TelephonyManager;

                // Falls back to an empty string when the telephony service is missing or reports
                // no id, so this never returns null.
                if (phone != null && !string.IsNullOrEmpty(phone.DeviceId))
                {
                    return phone.DeviceId;
                }

                return string.Empty;
            }
        }

        public static string InstallationDate
		{
			get
			{
				var currentVersion = Application.Context.PackageName;
				var packageInfo = Application.Context.PackageManager.GetPackageInfo (currentVersion, 0);
				var firstInstalled= packageInfo.FirstInstallTime;

				// FirstInstallTime counts milliseconds since the Unix epoch, so it is converted to
				// a UTC DateTime and formatted with invariant culture.
				return firstInstalled.FromMillisecondsSinceUnixEpoch().ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
		}

		public static string PhoneModel
		{
			get
			{
				var manufacturer = Build.Manufacturer;
				var model = Build.Model;

				// A model that already starts with the manufacturer is only capitalized; otherwise
				// the capitalized manufacturer is prefixed, so "abc" and "Z5" give "Abc Z5".
				return model.StartsWith (manufacturer, StringComparison.CurrentCulture) ? model.Capitalize () : manufacturer.Capitalize () + ' ' + model;
			}
		}

        public static string Version
		{
            get
            {
                var packageInfo = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);

                return packageInfo.VersionName;
            }
		}

        public static string NotificationToken
        {
            get;
            set;
        }

		public static int? UserId
		{
			get;
			set;
		}
	}
}
