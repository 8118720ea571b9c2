// Stand-in for Android.Content.Intent and ContentResolver (Mono.Android): what to start with its extras; file content.
using System;
using System.IO;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ReorderToFront = 0x20000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>Stand-in only: the activity class this intent names.</summary>
        internal System.Type Component { get; set; }

        /// <summary>
        /// Android's Extras gives null when no extras are set and a copy otherwise; here it is the
        /// live bundle, never null.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// On Android SetType clears Data and SetData clears Type; here each keeps the other.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras.Put(name, value);
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name) is int value ? value : defaultValue;

        public string GetStringExtra(string name) => Extras.Get(name) as string;

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name) is bool value ? value : defaultValue;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Put(ExtraIntent, target);
            chooser.Extras.Put(ExtraTitle, title);
            return chooser;
        }

        public override string ToString() =>
            $"Intent {{ {(Action != null ? "act=" + Action + " " : "")}{(Data != null ? "dat=" + Data + " " : "")}{(Type != null ? "typ=" + Type + " " : "")}{(Component != null ? "cmp=" + Component.Name + " " : "")}}}";
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>Opens content by URI: here file URIs (what the host's picker hands out) and plain paths.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver App { get; } = new ContentResolver();

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var scheme = uri.Scheme;
            // A URI without a scheme is opened as a file path here. Android serves content URIs
            // through providers, which this stub rejects.
            if (scheme == null || scheme == "file") return File.OpenRead(uri.Path);
            throw new FileNotFoundException("No content provider: " + uri);
        }
    }
}
