// The host: starts the app on the Android stand-in, relays touches, runs the main queue until idle, prints the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Host;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using OxyPlot.Xamarin.Android;
using PushNotification.Plugin;

namespace Phone
{
    public class HostException : Exception
    {
        public HostException(string message) : base(message)
        {
        }
    }

    /// <summary>Runs the app for a user who touches it by id names: Start, Tap, Item, Type, Page, Back, Pick, Push,
    /// RunUntilIdle, Screen. Call it from one thread (it becomes the app's main thread). The app keeps its files under
    /// HOME, which Mono reads once at start: a test sets HOME before the process starts (Program restarts itself).</summary>
    public class Host
    {
        readonly List<string> _errors = new List<string>();
        readonly int _busyBefore;
        int _errorsShown;
        int _urlsShown;
        bool _timedOut;

        /// <param name="app">The app's assembly; by default the Droid assembly.</param>
        public Host(Assembly app = null)
        {
            // Pool threads busy before the app runs belong to whoever hosts it (a test runner, or this thread).
            _busyBefore = BusyThreads();
            App = app ?? Assembly.Load("Droid");
        }

        public Assembly App { get; }

        /// <summary>How long RunUntilIdle waits at most.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>How long the app must stay quiet (empty queue, no busy pool thread) to count as idle.</summary>
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>Exceptions thrown by the app's work on the main thread (a crash on Android), oldest first.</summary>
        public IReadOnlyList<string> Errors => _errors.ToList();

        /// <summary>Starts the activity marked [Activity(MainLauncher = true)] and runs until idle.</summary>
        public void Start()
        {
            Looper.MainLooper.Prepare();
            while (RunOne(TimeSpan.Zero))
            {
                // work left on the queue by an earlier run in this process
            }
            Device.Reset();
            _errors.Clear();
            var types = LoadableTypes(App);
            var resource = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)
                ?? throw new HostException($"{App.GetName().Name} has no generated Resource class");
            Device.ResourceClass = resource;
            Device.ResourcesDirectory = Path.Combine(Path.GetDirectoryName(App.Location), "Resources");
            var launcher = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new HostException($"{App.GetName().Name} has no activity marked [Activity(MainLauncher = true)]");
            Device.Launch(launcher);
            RunUntilIdle();
        }

        static Type[] LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // ---- commands ----

        /// <summary>Clicks the visible view with that id name (or the clickable view that holds it).</summary>
        public void Tap(string id)
        {
            Act(() =>
            {
                var view = Find(id);
                Device.TouchOutsidePopups(view);
                var target = view;
                while (target != null && !Device.HasClickListeners(target) && !(target is CompoundButton) && !(target is EditText))
                {
                    if (target.Parent is ListView list)
                    {
                        // A row without click listeners of its own: the list takes the tap as a row tap.
                        var position = Device.Rows(list).ToList().IndexOf(target);
                        if (!Device.HasItemClickListeners(list)) throw new HostException($"nothing handles a tap on '{id}'");
                        list.PerformItemClick(target, position, list.Adapter.GetItemId(position));
                        return;
                    }
                    target = target.Parent as View;
                }
                if (target == null) throw new HostException($"nothing handles a tap on '{id}'");
                if (!target.Enabled) throw new HostException($"'{Device.IdName(target) ?? id}' is disabled");
                if (target is EditText) Device.Focus(target);
                target.PerformClick();
            });
        }

        /// <summary>Taps row N of a list: the row's own click listener, else the list's ItemClick, else the row's first clickable view.
        /// In another view group (a radio group's buttons made in code, without ids) it taps the group's visible child N.</summary>
        public void Item(string id, int n)
        {
            Act(() =>
            {
                var found = Find(id);
                if (!(found is ListView list))
                {
                    if (!(found is ViewGroup group)) throw new HostException($"'{id}' is not a list");
                    var children = Device.Children(group).Where(c => c.Visibility == ViewStates.Visible).ToList();
                    if (n < 0 || n >= children.Count) throw new HostException($"'{id}' has {children.Count} view(s), no view {n}");
                    if (!children[n].Enabled) throw new HostException($"view {n} of '{id}' is disabled");
                    children[n].PerformClick();
                    return;
                }
                var rows = Device.Rows(list);
                if (n < 0 || n >= rows.Count) throw new HostException($"'{id}' has {rows.Count} row(s), no row {n}");
                Device.TouchOutsidePopups(list);
                var row = rows[n];
                if (!list.Enabled) throw new HostException($"'{id}' is disabled");
                if (Device.HasClickListeners(row))
                {
                    row.PerformClick();
                    return;
                }
                if (list.PerformItemClick(row, n, list.Adapter.GetItemId(n))) return;
                var clickable = Tree(row).FirstOrDefault(v => Device.HasClickListeners(v) || v is CompoundButton)
                    ?? throw new HostException($"nothing handles a tap on row {n} of '{id}'");
                if (!clickable.Enabled) throw new HostException($"row {n} of '{id}' is disabled");
                clickable.PerformClick();
            });
        }

        /// <summary>Types into a text field (focusing it, then setting its text, which fires TextChanged); a date picker takes a date.</summary>
        public void Type(string id, string text)
        {
            Act(() =>
            {
                var view = Find(id);
                if (!view.Enabled) throw new HostException($"'{id}' is disabled");
                Device.TouchOutsidePopups(view);
                switch (view)
                {
                    case DatePicker picker:
                        if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                            throw new HostException($"'{text}' is not a date (yyyy-MM-dd)");
                        picker.DateTime = date;
                        break;
                    case TextView field:
                        Device.Focus(field);
                        field.Text = text;
                        break;
                    default:
                        throw new HostException($"'{id}' is a {view.GetType().Name}: nothing to type into");
                }
            });
        }

        /// <summary>Swipes a pager to page N.</summary>
        public void Page(string id, int n)
        {
            Act(() =>
            {
                if (!(Find(id) is ViewPager pager)) throw new HostException($"'{id}' is not a pager");
                var count = pager.Adapter?.Count ?? 0;
                if (n < 0 || n >= count) throw new HostException($"'{id}' has {count} page(s), no page {n}");
                pager.SetCurrentItem(n, true);
            });
        }

        /// <summary>The back key.</summary>
        public void Back() => Act(Device.Back, outside: true);

        /// <summary>Answers the pending image pick with a file.</summary>
        public void Pick(string file)
        {
            Act(() =>
            {
                if (!Device.PickPending) throw new HostException("no image pick is pending");
                if (!File.Exists(file)) throw new HostException($"no file '{file}'");
                Device.AnswerPick(file);
            }, outside: true);
        }

        /// <summary>A push message arriving: the push plugin hands it to the app's listener.</summary>
        public void Push(string json)
        {
            Act(() =>
            {
                JObject message;
                try { message = JObject.Parse(json); }
                catch (Exception e) { throw new HostException("bad JSON: " + e.Message); }
                if (!CrossPushNotification.IsInitialized) throw new HostException("the app has not initialized the push plugin");
                CrossPushNotification.Current.Receive(message);
            }, outside: true);
        }

        /// <param name="outside">Whether the command also works while the user is outside the app (browser, picker).</param>
        void Act(Action action, bool outside = false)
        {
            Device.ClearToasts();
            _errorsShown = _errors.Count;
            _urlsShown = Device.OpenedUrls.Count;
            if (Device.Closed || Device.Top == null) throw new HostException("the app is closed");
            if (Device.Outside != null && !outside)
                throw new HostException($"outside the app ({Device.Outside}): 'back' returns");
            try
            {
                action();
            }
            catch (HostException)
            {
                throw;
            }
            catch (Exception e)
            {
                Record(e);
            }
            RunUntilIdle();
        }

        // ---- running ----

        /// <summary>Runs the main queue and the layout pass until the app is idle: no queued work and no busy pool thread
        /// for QuietTime. False when IdleTimeout passed first.</summary>
        public bool RunUntilIdle()
        {
            var deadline = DateTime.UtcNow + IdleTimeout;
            DateTime? quietSince = null;
            while (DateTime.UtcNow < deadline)
            {
                if (RunOne(TimeSpan.Zero) || Layout())
                {
                    quietSince = null;
                    continue;
                }
                if (BusyThreads() > _busyBefore) quietSince = null;
                else if (quietSince == null) quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince >= QuietTime)
                {
                    _timedOut = false;
                    return true;
                }
                if (RunOne(TimeSpan.FromMilliseconds(10))) quietSince = null;
            }
            _timedOut = true;
            return false;
        }

        static int BusyThreads()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        bool RunOne(TimeSpan wait)
        {
            try
            {
                return Looper.MainLooper.RunOne(wait);
            }
            catch (Exception e)
            {
                Record(e);
                return true;
            }
        }

        bool Layout()
        {
            try
            {
                return Device.LayoutPass();
            }
            catch (Exception e)
            {
                Record(e);
                return true;
            }
        }

        void Record(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            _errors.Add(e.ToString());
            Console.Error.WriteLine("[phone] the app crashed: " + e);
        }

        // ---- finding views ----

        /// <summary>The first visible view with that id name, searching the topmost window first (popups, dialogs, the
        /// activity); list rows too. An open dialog is modal: views behind it cannot be touched.</summary>
        public View Find(string id)
        {
            if (Device.Top == null) throw new HostException("the app is closed");
            var dialog = Device.Dialogs.LastOrDefault();
            foreach (var root in Device.Windows.Reverse())
            {
                var found = Tree(root).FirstOrDefault(v => Device.IdName(v) == id);
                if (found == null) continue;
                var popup = Device.Popups.Any(p => p.ContentView == root);
                if (dialog != null && !popup && root != Device.Root(dialog))
                    throw new HostException($"'{id}' is behind the open {dialog.GetType().Name} ('back' closes a cancelable dialog)");
                return found;
            }
            throw new HostException($"no visible view '{id}'");
        }

        /// <summary>The visible views under a root, in tree order, list rows included.</summary>
        static IEnumerable<View> Tree(View root)
        {
            if (root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            foreach (var child in Device.Children(root))
            foreach (var view in Tree(child))
                yield return view;
            if (root is ListView list)
                foreach (var row in Device.Rows(list))
                foreach (var view in Tree(row))
                    yield return view;
        }

        // ---- printing ----

        /// <summary>What the screen shows: the top activity's visible views (one line each, indented by depth; list rows
        /// through the adapter), then open dialogs, popups, toasts, opened URLs and crashes since the last command.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var top = Device.Top;
            if (Device.Closed || top == null) text.AppendLine("(the app is closed)");
            else if (Device.Outside != null) text.AppendLine($"== outside the app: {Device.Outside} ('back' returns{(Device.PickPending ? ", 'pick FILE' answers" : "")}) ==");
            else
            {
                text.AppendLine($"== {top.GetType().Name} ==");
                foreach (var line in Lines(top.Window.DecorView, 0)) text.AppendLine(line);
                foreach (var dialog in Device.Dialogs)
                {
                    var title = Device.Title(dialog);
                    text.AppendLine($"== {dialog.GetType().Name}{(string.IsNullOrEmpty(title) ? "" : " " + Quote(title))} ==");
                    foreach (var line in Lines(Device.Root(dialog), 0)) text.AppendLine(line);
                }
                foreach (var popup in Device.Popups)
                {
                    var anchor = Device.Anchor(popup);
                    text.AppendLine($"== popup{(anchor == null ? "" : " under " + (Device.IdName(anchor) ?? anchor.GetType().Name))} ==");
                    foreach (var line in Lines(popup.ContentView, 0)) text.AppendLine(line);
                }
            }
            foreach (var toast in Device.Toasts) text.AppendLine("toast: " + Quote(toast));
            foreach (var url in Device.OpenedUrls.Skip(_urlsShown)) text.AppendLine("opened: " + url);
            foreach (var error in _errors.Skip(_errorsShown)) text.AppendLine("crash: " + error.Split('\n')[0].Trim());
            if (_timedOut) text.AppendLine($"(still busy after {IdleTimeout.TotalSeconds:0} s)");
            return text.ToString().TrimEnd('\n', '\r');
        }

        static List<string> Lines(View view, int depth)
        {
            var lines = new List<string>();
            if (view.Visibility != ViewStates.Visible) return lines;
            var own = Describe(view);
            var childDepth = own == null ? depth : depth + 1;
            var children = Device.Children(view).SelectMany(c => Lines(c, childDepth)).ToList();
            if (view is ListView list)
            {
                var rows = Device.Rows(list);
                for (var i = 0; i < rows.Count; i++) children.Add($"{Indent(childDepth)}[{i}] {Row(rows[i])}");
            }
            if (own != null) lines.Add(Indent(depth) + own);
            lines.AddRange(children);
            return lines;
        }

        static string Indent(int depth) => new string(' ', 2 * depth);

        /// <summary>One view: "id Class text-or-hint state", or null for a view without id that shows nothing itself.</summary>
        static string Describe(View view)
        {
            var id = Device.IdName(view);
            var parts = new List<string>();
            switch (view)
            {
                case TextView text:
                    if (!string.IsNullOrEmpty(text.Text)) parts.Add(Quote(text.Text));
                    else if (!string.IsNullOrEmpty(text.Hint)) parts.Add("hint:" + Quote(text.Hint));
                    if (text is CompoundButton button) parts.Add(button.Checked ? "[x]" : "[ ]");
                    break;
                case ImageView image:
                    var image1 = Image(image);
                    if (image1 != null) parts.Add(image1);
                    break;
                case ListView list:
                    parts.Add($"{Device.Rows(list).Count} rows" + (Device.Selection(list) >= 0 ? $" (scrolled to {Device.Selection(list)})" : ""));
                    break;
                case ViewPager pager:
                    parts.Add($"page {pager.CurrentItem + 1}/{pager.Adapter?.Count ?? 0}");
                    break;
                case DatePicker picker:
                    parts.Add(picker.DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case PlotView plot:
                    parts.Add(Plot(plot.Model));
                    break;
            }
            if (id == null && parts.Count == 0) return null;
            if (!view.Enabled) parts.Add("[disabled]");
            return $"{id ?? "-"} {view.GetType().Name}{(parts.Count > 0 ? " " + string.Join(" ", parts) : "")}";
        }

        /// <summary>A list row on one line: the texts (and images, check marks) of its visible views.</summary>
        static string Row(View row)
        {
            var parts = new List<string>();
            foreach (var view in Tree(row))
            {
                switch (view)
                {
                    case TextView text when !string.IsNullOrEmpty(text.Text):
                        parts.Add(Quote(text.Text) + (text is CompoundButton b ? (b.Checked ? " [x]" : " [ ]") : ""));
                        break;
                    case CompoundButton button:
                        parts.Add(button.Checked ? "[x]" : "[ ]");
                        break;
                    case ImageView image when Image(image) != null:
                        parts.Add(Image(image));
                        break;
                }
            }
            if (!row.Enabled) parts.Add("[disabled]");
            return parts.Count == 0 ? "(empty)" : string.Join(" | ", parts);
        }

        /// <summary>"img:SOURCE", "img:loading SOURCE" or "img:failed SOURCE" (a Picasso load that failed), or null.</summary>
        static string Image(ImageView image)
        {
            var loading = Device.ImageLoading(image);
            if (loading != null) return "img:loading " + loading;
            var source = Device.ImageSource(image);
            if (source != null) return "img:" + source;
            var failed = Device.ImageFailed(image);
            return failed != null ? "img:failed " + failed : null;
        }

        static string Plot(OxyPlot.PlotModel model)
        {
            if (model == null) return "(no model)";
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(model.Title)) parts.Add(Quote(model.Title));
            var labels = model.Axes.OfType<OxyPlot.Axes.CategoryAxis>().FirstOrDefault()?.Labels;
            foreach (var series in model.Series)
            {
                switch (series)
                {
                    case OxyPlot.Series.BarSeries bars:
                        var items = (bars.ItemsSource as IEnumerable)?.OfType<OxyPlot.Series.BarItem>().ToList() ?? bars.Items;
                        parts.Add("bars: " + string.Join(", ", items.Select((item, i) =>
                            (labels != null && i < labels.Count ? labels[i] + "=" : "") + item.Value.ToString(CultureInfo.InvariantCulture))));
                        break;
                    case OxyPlot.Series.PieSeries pie:
                        parts.Add("pie: " + string.Join(", ", pie.Slices.Select(s => s.Label + "=" + s.Value.ToString(CultureInfo.InvariantCulture))));
                        break;
                    default:
                        parts.Add(series.GetType().Name);
                        break;
                }
            }
            return string.Join(" ", parts);
        }

        static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }
}
