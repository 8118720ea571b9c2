// Stand-in for Android.Telephony.TelephonyManager: this machine has no phone, so no device id.
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => string.Empty;
    }
}
