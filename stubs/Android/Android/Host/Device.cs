// Not Android: the system side of the stand-in that the host drives (back stack, windows, layout pass, reading views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public static class Device
    {
        static readonly List<Activity> Stack = new List<Activity>();
        static readonly List<Dialog> DialogList = new List<Dialog>();
        static readonly List<PopupWindow> PopupList = new List<PopupWindow>();
        static readonly List<string> ToastList = new List<string>();
        static readonly List<string> UrlList = new List<string>();
        static OutsideScreen _outside;
        static View _focused;

        sealed class OutsideScreen
        {
            public string Kind;
            public string Detail;
            public Activity Requester;
            public int RequestCode;
        }

        /// <summary>The app's generated Resource class; found among the loaded assemblies when not set.</summary>
        public static Type ResourceClass
        {
            get => ResourceTable.ResourceClass;
            set => ResourceTable.ResourceClass = value;
        }

        /// <summary>The app's Resources folder; "Resources" beside the Resource class's assembly when not set.</summary>
        public static string ResourcesDirectory
        {
            get => ResourceTable.Directory;
            set => ResourceTable.Directory = value;
        }

        /// <summary>The back stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => Stack.ToList();

        public static Activity Top => Stack.LastOrDefault();

        /// <summary>True once the last activity has finished.</summary>
        public static bool Closed { get; private set; }

        /// <summary>Shown dialogs, popups and toasts of the top activity, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs => DialogList.Where(d => d.Context == Top).ToList();

        public static IReadOnlyList<PopupWindow> Popups => PopupList.Where(p => WindowOf(p.Anchor) is Activity a ? a == Top : true).ToList();

        public static IReadOnlyList<string> Toasts => ToastList.ToList();

        public static IReadOnlyList<string> OpenedUrls => UrlList.ToList();

        /// <summary>What the user sees outside the app ("browser URL", "picker image/*"), or null while the app shows.</summary>
        public static string Outside => _outside == null ? null : _outside.Kind + " " + _outside.Detail;

        public static bool PickPending => _outside?.Kind == "picker";

        /// <summary>Forgets everything (for tests that start the app again in the same process).</summary>
        public static void Reset()
        {
            // The activities of the run before close as the system closes an app (paused, stopped, destroyed), so that
            // none stays resumed, listening to the app's static events.
            foreach (var activity in Stack.AsEnumerable().Reverse().ToList()) Remove(activity, revive: false);
            Stack.Clear();
            DialogList.Clear();
            PopupList.Clear();
            ToastList.Clear();
            UrlList.Clear();
            _outside = null;
            _focused = null;
            Closed = false;
        }

        public static void ClearToasts() => ToastList.Clear();

        // ---- starting and finishing ----

        /// <summary>Starts an activity as the launcher does (posted to the main queue).</summary>
        public static void Launch(Type activityType)
        {
            Closed = false;
            StartActivity(null, new Intent(Application.Context, activityType), -1);
        }

        internal static void StartActivity(Activity from, Intent intent, int requestCode)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            var target = intent.Action == Intent.ActionChooser ? intent.Extras.Get(Intent.ExtraIntent) as Intent ?? intent : intent;
            if (target.Component == null && !(target.Action == Intent.ActionView && target.Data != null)
                && target.Action != Intent.ActionGetContent && target.Action != Intent.ActionPick)
                throw new ActivityNotFoundException("No Activity found to handle " + target);
            if (target.Component != null && !typeof(Activity).IsAssignableFrom(target.Component))
                throw new ActivityNotFoundException($"{target.Component.FullName} is not an activity");
            Looper.MainLooper.Post(() => Start(from, target, requestCode));
        }

        static void Start(Activity from, Intent intent, int requestCode)
        {
            if (intent.Component != null)
            {
                Launch(intent);
            }
            else if (intent.Action == Intent.ActionView)
            {
                UrlList.Add(intent.Data.ToString());
                GoOutside("browser", intent.Data.ToString(), null, -1);
            }
            else
            {
                GoOutside("picker", intent.Type ?? "*/*", from, requestCode);
            }
        }

        static void Launch(Intent intent)
        {
            var type = intent.Component;
            var top = Top;
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            var flags = intent.Flags;
            if (existing != null && (flags & ActivityFlags.ClearTop) != 0)
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList())
                {
                    above.IsFinishing = true;
                    Remove(above, revive: false);
                }
                if ((flags & ActivityFlags.SingleTop) != 0)
                {
                    BringToFront(existing, intent);
                    return;
                }
                existing.IsFinishing = true;
                Remove(existing, revive: false);
                top = Top;
            }
            else if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
            {
                BringToFront(existing, intent);
                return;
            }
            else if (top != null && top.GetType() == type && (flags & ActivityFlags.SingleTop) != 0)
            {
                BringToFront(top, intent);
                return;
            }

            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new Android.Util.AndroidRuntimeException($"Unable to instantiate activity {type.FullName}: {e.InnerException}");
            }
            activity.Intent = intent;
            if (top != null && top.State == Activity.States.Resumed) top.PerformPause();
            Stack.Add(activity);
            activity.PerformCreate();
            if (activity.IsFinishing) return; // finished in OnCreate: the posted removal resumes the one below
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && top.State == Activity.States.Paused) top.PerformStop();
        }

        static void BringToFront(Activity existing, Intent intent)
        {
            var top = Top;
            if (top != null && top.State == Activity.States.Resumed) top.PerformPause();
            if (existing != top)
            {
                Stack.Remove(existing);
                Stack.Add(existing);
            }
            if (existing.State == Activity.States.Stopped)
            {
                existing.PerformRestart();
                existing.PerformStart();
            }
            existing.PerformNewIntent(intent);
            existing.PerformResume();
            if (top != null && top != existing && top.State == Activity.States.Paused) top.PerformStop();
        }

        internal static void Finish(Activity activity) => Looper.MainLooper.Post(() => Remove(activity, revive: true));

        static void Remove(Activity activity, bool revive)
        {
            if (!Stack.Contains(activity)) return;
            var wasTop = activity == Top;
            if (activity.State == Activity.States.Resumed) activity.PerformPause();
            Stack.Remove(activity);
            if (revive && wasTop && _outside == null && Top != null) Revive(Top);
            if (activity.State == Activity.States.Paused || activity.State == Activity.States.Started) activity.PerformStop();
            activity.PerformDestroy();
            DialogList.RemoveAll(d => d.Context == activity);
            PopupList.RemoveAll(p => WindowOf(p.Anchor) == activity);
            if (Stack.Count == 0) Closed = true;
        }

        static void Revive(Activity activity)
        {
            if (activity.State == Activity.States.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
            }
            if (activity.State != Activity.States.Resumed) activity.PerformResume();
        }

        static void GoOutside(string kind, string detail, Activity requester, int requestCode)
        {
            var top = Top;
            if (top != null && top.State == Activity.States.Resumed)
            {
                top.PerformPause();
                top.PerformStop();
            }
            _outside = new OutsideScreen { Kind = kind, Detail = detail, Requester = requester, RequestCode = requestCode };
        }

        static void ComeBack(Result result, Intent data)
        {
            var outside = _outside;
            _outside = null;
            var top = Top;
            if (top == null) return;
            if (top.State == Activity.States.Stopped)
            {
                top.PerformRestart();
                top.PerformStart();
            }
            if (outside.Requester != null && outside.RequestCode >= 0)
                outside.Requester.PerformActivityResult(outside.RequestCode, result, data);
            top.PerformResume();
        }

        /// <summary>The host answers the pending image pick with a file (null cancels it).</summary>
        public static void AnswerPick(string path)
        {
            if (!PickPending) throw new InvalidOperationException("No image pick is pending");
            if (path == null) ComeBack(Result.Canceled, null);
            else ComeBack(Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.GetFullPath(path))) });
        }

        /// <summary>The back key: leaves the browser or picker, closes a focusable popup or a cancelable dialog, else goes back in the top activity.</summary>
        public static void Back()
        {
            if (_outside != null)
            {
                ComeBack(Result.Canceled, null);
                return;
            }
            var popup = Popups.LastOrDefault(p => p.Focusable);
            if (popup != null)
            {
                popup.Dismiss();
                return;
            }
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }
            Top?.OnBackPressed();
        }

        // ---- windows ----

        internal static void Shown(Dialog dialog) => DialogList.Add(dialog);

        internal static void Dismissed(Dialog dialog) => DialogList.Remove(dialog);

        internal static void Shown(PopupWindow popup) => PopupList.Add(popup);

        internal static void Dismissed(PopupWindow popup) => PopupList.Remove(popup);

        internal static void Shown(Toast toast) => ToastList.Add(toast.Text);

        internal static void Dismissed(Toast toast) => ToastList.Remove(toast.Text);

        /// <summary>The activity whose window (or dialog) holds a view, or null.</summary>
        static Context WindowOf(View view)
        {
            if (view == null) return null;
            while (view.ParentGroup != null) view = view.ParentGroup;
            var activity = Stack.FirstOrDefault(a => a.Window.DecorView == view);
            if (activity != null) return activity;
            return DialogList.FirstOrDefault(d => d.Window.DecorView == view)?.Context
                   ?? WindowOf(PopupList.FirstOrDefault(p => p.ContentView == view)?.Anchor);
        }

        /// <summary>The roots of what shows, bottom first: the top activity's window, its dialogs, its popups.</summary>
        public static IReadOnlyList<View> Windows
        {
            get
            {
                var roots = new List<View>();
                if (Top == null || _outside != null) return roots;
                roots.Add(Top.Window.DecorView);
                roots.AddRange(Dialogs.Select(d => d.Window.DecorView));
                roots.AddRange(Popups.Select(p => p.ContentView));
                return roots;
            }
        }

        public static View Root(Dialog dialog) => dialog.Window.DecorView;

        public static string Title(Dialog dialog) => dialog.Title;

        public static string Message(Dialog dialog) => (dialog as ProgressDialog)?.Message;

        public static View Anchor(PopupWindow popup) => popup.Anchor;

        /// <summary>Builds what Android builds when it lays windows out: the rows of changed lists, the pages of changed pagers.
        /// True when it did something (the app may have queued more work).</summary>
        public static bool LayoutPass()
        {
            var worked = false;
            foreach (var root in Windows)
            {
                foreach (var view in VisibleTree(root))
                {
                    if (view is ListView list && list.NeedsLayout)
                    {
                        list.LayoutRows();
                        worked = true;
                    }
                    else if (view is ViewPager pager && pager.NeedsPopulate)
                    {
                        pager.Populate();
                        worked = true;
                    }
                }
            }
            return worked;
        }

        static IEnumerable<View> VisibleTree(View root)
        {
            var stack = new Stack<View>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var view = stack.Pop();
                if (view.Visibility != ViewStates.Visible) continue;
                yield return view;
                var children = Children(view).Concat(view is ListView l ? l.Rows : Enumerable.Empty<View>()).ToList();
                for (var i = children.Count - 1; i >= 0; i--) stack.Push(children[i]);
            }
        }

        // ---- reading views ----

        /// <summary>The id's name ("listView"), or null for a view without an id.</summary>
        public static string IdName(View view) =>
            view.IdName ?? (view.Id != View.NoId && ResourceTable.Kind(view.Id) == "id" ? ResourceTable.Name(view.Id) : null);

        /// <summary>The children that show: a pager shows only its current page.</summary>
        public static IReadOnlyList<View> Children(View view)
        {
            if (view is ViewPager pager) return pager.CurrentPageView == null ? new View[0] : new[] { pager.CurrentPageView };
            return view is ViewGroup group ? group.Children.ToList() : new List<View>();
        }

        /// <summary>A list's row views as last built by the layout pass.</summary>
        public static IReadOnlyList<View> Rows(ListView list) => list.Rows.ToList();

        public static int Selection(ListView list) => list.SelectedPosition;

        public static bool HasClickListeners(View view) => view.HasClickListeners;

        public static bool HasItemClickListeners(AdapterView view) => view.HasItemClickListeners;

        /// <summary>What an image view shows: "@drawable/name", an URL or a file, or null.</summary>
        public static string ImageSource(ImageView view) => view.Drawable?.Source;

        /// <summary>The source of a Picasso request still loading into the view, or null.</summary>
        public static string ImageLoading(ImageView view) => (view.PicassoRequest as Square.Picasso.RequestCreator)?.Loading;

        /// <summary>The source of the view's last Picasso request when it failed (and nothing replaced it), or null.</summary>
        public static string ImageFailed(ImageView view) => view.Drawable == null ? view.PicassoFailed : null;

        public static string TypefaceName(TextView view) => view.Typeface?.Name;

        // ---- touching views ----

        /// <summary>Moves the focus (firing FocusChange on the view that loses it and on the one that gets it).</summary>
        public static void Focus(View view)
        {
            if (_focused == view) return;
            var old = _focused;
            _focused = view;
            old?.SetFocus(false);
            view?.SetFocus(true);
        }

        /// <summary>A touch outside closes the popups that close on outside touches.</summary>
        public static void TouchOutsidePopups(View touched)
        {
            foreach (var popup in Popups.Where(p => p.OutsideTouchable).Reverse().ToList())
            {
                var view = touched;
                while (view != null && view != popup.ContentView) view = view.ParentGroup;
                if (view == null) popup.Dismiss();
            }
        }
    }
}
