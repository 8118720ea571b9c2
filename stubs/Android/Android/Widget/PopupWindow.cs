// Stand-in for Android.Widget.PopupWindow and Toast (Mono.Android): shown ones are listed on the screen until dismissed.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.Widget
{
    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
        }

        public View ContentView { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool OutsideTouchable { get; set; }

        public bool Focusable { get; set; }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        /// <summary>Stand-in only: the view the popup hangs from.</summary>
        internal View Anchor { get; private set; }

        /// <summary>
        /// The background is ignored here; Android keeps it and draws it behind the content.
        /// </summary>
        public void SetBackgroundDrawable(Drawable background)
        {
        }

        public void ShowAsDropDown(View anchor) => ShowAsDropDown(anchor, 0, 0);

        /// <summary>
        /// The offsets are ignored here; Android moves the popup by them.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff)
        {
            if (IsShowing || ContentView == null) return;
            if (!anchor.IsAttachedToWindow) throw new WindowManagerBadTokenException("Unable to add window -- the anchor view is not shown");
            Anchor = anchor;
            IsShowing = true;
            ContentView.IsWindowRoot = true;
            ContentView.WindowShown = true;
            Device.Shown(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            ContentView.WindowShown = false;
            Device.Dismissed(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        internal string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            if (!Looper.MainLooper.IsCurrentThread)
                throw new Android.Util.AndroidRuntimeException("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(text ?? string.Empty, duration);
        }

        /// <summary>
        /// The toast stays listed until Cancel here; Android hides it by itself after its duration.
        /// </summary>
        public void Show() => Device.Shown(this);

        public void Cancel() => Device.Dismissed(this);
    }
}
