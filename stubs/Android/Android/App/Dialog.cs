// Stand-in for Android.App.Dialog and ProgressDialog (Mono.Android): shown ones are listed on the screen until dismissed.
using System;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            // Android throws only on a thread without a looper; this stub throws on any thread but
            // the main one.
            if (!Looper.MainLooper.IsCurrentThread)
                throw new Android.Util.AndroidRuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
            Context = context;
            Window = new Window(context);
        }

        /// <summary>
        /// The theme id is ignored here; Android applies it to the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        internal string Title { get; set; }

        public void SetTitle(string title) => Title = title;

        public void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
        }

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            new LayoutInflater(Context).Inflate(layoutResID, Window.Content, true);
        }

        /// <summary>
        /// Does nothing here; on Android this sets whether a touch outside the window cancels the
        /// dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => View.Cast<T>(FindViewById(id), id);

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!(Context is Activity activity))
                throw new WindowManagerBadTokenException("Unable to add window -- token null is not for an application");
            if (activity.IsDestroyed)
                throw new WindowManagerBadTokenException($"Unable to add window -- is your activity running? ({activity.GetType().Name} is destroyed)");
            IsShowing = true;
            Window.DecorView.WindowShown = true;
            Device.Shown(this);
        }

        /// <summary>From another thread, the dismissal is posted to the main thread (as Android does).</summary>
        public virtual void Dismiss()
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                Looper.MainLooper.Post(Dismiss);
                return;
            }
            if (!IsShowing) return;
            IsShowing = false;
            Window.DecorView.WindowShown = false;
            Device.Dismissed(this);
        }

        public virtual void Cancel() => Dismiss();
    }

    public class ProgressDialog : Dialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        internal string Message { get; set; }

        public void SetMessage(string message) => Message = message;

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            // As Android's: this Show makes a dialog that the back key does not cancel.
            var dialog = new ProgressDialog(context) { Title = title, Message = message };
            dialog.SetCancelable(false);
            dialog.Show();
            return dialog;
        }
    }
}
