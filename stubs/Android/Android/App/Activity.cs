// Stand-in for Android.App.Activity (Mono.Android): lifecycle, window and starting others; Android.Host.Device keeps the back stack.
using System;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public bool NoHistory { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Activity : Context
    {
        internal enum States
        {
            New,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        LayoutInflater _inflater;
        bool _superCalled;

        public Activity()
        {
            Window = new Window(this);
        }

        internal States State { get; private set; }

        public virtual Intent Intent { get; set; }

        public Window Window { get; }

        public LayoutInflater LayoutInflater => _inflater ?? (_inflater = new LayoutInflater(this));

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == States.Destroyed;

        public override Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);

        public virtual void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public virtual void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public T FindViewById<T>(int id) where T : View => View.Cast<T>(FindViewById(id), id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        /// <summary>Runs at once on the main thread, else queues to it.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Post(action);
        }

        public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.Finish(this);
        }

        public virtual void OnBackPressed() => Finish();

        protected virtual void OnCreate(Bundle savedInstanceState) => _superCalled = true;

        protected virtual void OnStart() => _superCalled = true;

        protected virtual void OnRestart() => _superCalled = true;

        protected virtual void OnResume() => _superCalled = true;

        protected virtual void OnPause() => _superCalled = true;

        protected virtual void OnStop() => _superCalled = true;

        protected virtual void OnDestroy() => _superCalled = true;

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        // The host side of the lifecycle: each step checks that the app called through to the base method, as Android does.
        void Step(Action step, string name, States state)
        {
            _superCalled = false;
            step();
            // Android throws SuperNotCalledException, a subclass of AndroidRuntimeException, here.
            // This stub throws the base type, so a catch for the subclass will not see it.
            if (!_superCalled) throw new Android.Util.AndroidRuntimeException($"Activity {GetType().FullName} did not call through to super.{name}()");
            State = state;
        }

        internal void PerformCreate()
        {
            // The bundle is always null in this stub, whereas Android passes the saved state when
            // it recreates an activity.
            Step(() => OnCreate(null), "onCreate", States.Created);
        }

        internal void PerformStart() => Step(OnStart, "onStart", States.Started);

        internal void PerformRestart() => Step(OnRestart, "onRestart", State);

        internal void PerformResume()
        {
            Step(OnResume, "onResume", States.Resumed);
            Window.DecorView.WindowShown = true;
        }

        internal void PerformPause() => Step(OnPause, "onPause", States.Paused);

        internal void PerformStop() => Step(OnStop, "onStop", States.Stopped);

        internal void PerformDestroy()
        {
            Window.DecorView.WindowShown = false;
            Step(OnDestroy, "onDestroy", States.Destroyed);
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
