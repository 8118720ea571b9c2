// Stand-in for Android.Content.Context (Mono.Android): the app's package, resources and system services.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.Telephony;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string TelephonyService = "phone";

        public const string LayoutInflaterService = "layout_inflater";

        /// <summary>
        /// Fixed here; Android returns the package name from the app's manifest.
        /// </summary>
        public virtual string PackageName => "com.example.events";

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Resources Resources => Resources.App;

        public virtual AssetManager Assets => AssetManager.App;

        public virtual ContentResolver ContentResolver => ContentResolver.App;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case TelephonyService: return new TelephonyManager();
                case LayoutInflaterService: return new LayoutInflater(this);
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => Device.StartActivity(null, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }
}
