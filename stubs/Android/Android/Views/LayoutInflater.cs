// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds views from the app's Resources/layout/<name>.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Layouts are read here as plain XML files found through ResourceTable, and views are built by
    /// reflection from a constructor that takes a Context, whereas Android inflates compiled binary
    /// XML. Only id, visibility, enabled, text, hint, checked and src are taken from a view's own
    /// attributes.
    /// </summary>
    public class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        static readonly HashSet<string> Warned = new HashSet<string>();
        static int _nextId = 0x7f7f0000;
        static readonly Dictionary<string, int> SyntheticIds = new Dictionary<string, int>();

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var path = ResourceTable.LayoutPath(resource);
            XElement top;
            try
            {
                top = XDocument.Load(path).Root;
            }
            catch (System.Xml.XmlException e)
            {
                throw new InflateException($"Binary XML file {path}: {e.Message}");
            }
            return Inflate(top, path, root, attachToRoot);
        }

        View Inflate(XElement top, string path, ViewGroup root, bool attachToRoot)
        {
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException($"{path}: <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(top, root, path);
                return root;
            }
            var view = CreateView(top, path);
            ViewGroup.LayoutParams @params = null;
            if (root != null)
            {
                @params = LayoutParamsFor(root, top);
                if (!attachToRoot) view.SetLayoutParametersQuietly(@params);
            }
            InflateChildren(top, view, path);
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params);
                return root;
            }
            return view;
        }

        void InflateChildren(XElement parentElement, View parent, string path)
        {
            foreach (var element in parentElement.Elements())
            {
                var name = element.Name.LocalName;
                // Android gives the focus for requestFocus and sets the parent's tag for tag; here
                // both elements are skipped.
                if (name == "requestFocus" || name == "tag") continue;
                if (!(parent is ViewGroup group)) throw new InflateException($"{path}: <{parentElement.Name.LocalName}> is not a ViewGroup and cannot hold <{name}>");
                if (name == "include")
                {
                    Include(element, group, path);
                    continue;
                }
                if (name == "fragment")
                {
                    Warn($"{path}: <fragment> is not supported; skipped");
                    continue;
                }
                var view = CreateView(element, path);
                var @params = LayoutParamsFor(group, element);
                InflateChildren(element, view, path);
                group.AddView(view, @params);
            }
        }

        void Include(XElement element, ViewGroup parent, string path)
        {
            var layout = (string)element.Attribute("layout");
            var id = ResourceTable.Identifier(layout, "layout");
            if (id == 0) throw new InflateException($"{path}: <include> names an unknown layout '{layout}'");
            var includedPath = ResourceTable.LayoutPath(id);
            var top = XDocument.Load(includedPath).Root;
            if (top.Name.LocalName == "merge")
            {
                InflateChildren(top, parent, includedPath);
                return;
            }
            var view = CreateView(top, includedPath);
            InflateChildren(top, view, includedPath);
            // The <include> tag's own id, visibility and size win over the included root's.
            ApplyId(view, element);
            var visibility = (string)element.Attribute(AndroidNs + "visibility");
            if (visibility != null) view.Visibility = ParseVisibility(visibility, path);
            // Android takes the include's layout parameters only when it gives both layout_width
            // and layout_height; here layout_width alone is enough, and a missing height becomes
            // wrap_content.
            var @params = element.Attribute(AndroidNs + "layout_width") != null ? LayoutParamsFor(parent, element) : LayoutParamsFor(parent, top);
            parent.AddView(view, @params);
        }

        View CreateView(XElement element, string path)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class") ?? throw new InflateException($"{path}: <view> without a class");
            var type = ResolveType(name, element.HasElements, path);
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null)
                ?? throw new InflateException($"{path}: {type.FullName} has no constructor taking a Context");
            View view;
            try
            {
                view = (View)ctor.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException($"{path}: error inflating class {name}: {e.InnerException}");
            }
            ApplyAttributes(view, element, path);
            return view;
        }

        static Type ResolveType(string name, bool hasChildren, string path)
        {
            lock (Types)
            {
                // A tag with no View class makes Android throw InflateException; here it becomes a
                // LinearLayout if it has children, or a plain View if not, with a warning printed
                // once.
                if (Types.TryGetValue(name, out var cached)) return cached ?? Fallback(name, hasChildren, path);
                Type type = null;
                if (!name.Contains("."))
                {
                    var own = typeof(View).Assembly;
                    type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit.", "Android.Support.V4.View.", "Android.Support.V4.Widget." }
                        .Select(ns => own.GetType(ns + name)).FirstOrDefault(t => t != null);
                }
                else
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        type = types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t));
                        if (type != null) break;
                    }
                }
                if (type != null && !typeof(View).IsAssignableFrom(type)) type = null;
                Types[name] = type;
                return type ?? Fallback(name, hasChildren, path);
            }
        }

        static Type Fallback(string name, bool hasChildren, string path)
        {
            var fallback = hasChildren ? typeof(LinearLayout) : typeof(View);
            Warn($"{path}: no view class for <{name}>; using {fallback.Name}");
            return fallback;
        }

        static void Warn(string message)
        {
            lock (Warned)
            {
                if (Warned.Add(message)) Console.Error.WriteLine("[android] " + message);
            }
        }

        static void ApplyId(View view, XElement element)
        {
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id == null) return;
            var slash = id.IndexOf('/');
            var name = slash >= 0 ? id.Substring(slash + 1) : id;
            // An @android: id, or one that ResourceTable lacks, gets a number from 0x7f7f0000
            // upward, one per distinct id string, instead of a compiled resource id, so
            // @android:id/content never equals Android.Resource.Id.Content.
            var value = id.StartsWith("@android:") ? 0 : ResourceTable.Id("id", name);
            if (value == 0)
            {
                lock (SyntheticIds)
                {
                    if (!SyntheticIds.TryGetValue(id, out value)) SyntheticIds[id] = value = _nextId++;
                }
            }
            view.Id = value;
            view.IdName = name;
        }

        void ApplyAttributes(View view, XElement element, string path)
        {
            ApplyId(view, element);
            string Attr(string name) => (string)element.Attribute(AndroidNs + name);
            var visibility = Attr("visibility");
            if (visibility != null) view.Visibility = ParseVisibility(visibility, path);
            if (Attr("enabled") == "false") view.Enabled = false;
            if (view is TextView textView)
            {
                var text = Text(Attr("text"));
                if (text != null) textView.SetTextQuietly(text);
                var hint = Text(Attr("hint"));
                if (hint != null) textView.Hint = hint;
            }
            if (view is CompoundButton compound && Attr("checked") == "true") compound.SetCheckedQuietly(true);
            if (view is ImageView image)
            {
                var src = Attr("src");
                var id = src == null ? 0 : ResourceTable.Identifier(src, null);
                if (id != 0) image.SetImageResource(id);
            }
        }

        static string Text(string value)
        {
            if (value == null) return null;
            value = ResourceTable.Resolve(value) ?? string.Empty;
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        static ViewStates ParseVisibility(string value, string path)
        {
            switch (value)
            {
                case "visible": return ViewStates.Visible;
                case "invisible": return ViewStates.Invisible;
                case "gone": return ViewStates.Gone;
                default: throw new InflateException($"{path}: bad visibility '{value}'");
            }
        }

        ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, XElement element)
        {
            var weight = (string)element.Attribute(AndroidNs + "layout_weight");
            return parent.GenerateLayoutParams(
                Size((string)element.Attribute(AndroidNs + "layout_width")),
                Size((string)element.Attribute(AndroidNs + "layout_height")),
                weight == null ? 0f : float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture));
        }

        int Size(string value)
        {
            switch (value)
            {
                // A missing layout_width or layout_height makes Android throw; here it gives
                // wrap_content, as does a value that will not parse as a dimension.
                case null:
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                default:
                    try
                    {
                        return (int)ResourceTable.ParseDimension(ResourceTable.Resolve(value), Context.Resources.DisplayMetrics);
                    }
                    catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is NullReferenceException)
                    {
                        Warn($"size '{value}' is not a dimension; using wrap_content");
                        return ViewGroup.LayoutParams.WrapContent;
                    }
            }
        }
    }
}
