// Stand-in for Android.Content.Context: the app's package and system services.
using Android.Content.PM;
using Android.Telephony;

namespace Android.Content
{
    public class Context
    {
        public const string TelephonyService = "phone";

        public virtual string PackageName => "com.example.events";

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual object GetSystemService(string name) => name == TelephonyService ? new TelephonyManager() : null;
    }
}
