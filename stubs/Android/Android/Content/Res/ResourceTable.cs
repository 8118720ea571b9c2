// Stand-in for the package's resource table: the app's Resource class by reflection, Resources/layout and values XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        static readonly object Gate = new object();
        static Type _class;
        static string _dir;
        static Dictionary<string, Dictionary<string, int>> _byName;
        static Dictionary<int, KeyValuePair<string, string>> _byId;
        static Dictionary<string, string> _values;

        // Xamarin's nested class names → Android's resource type names.
        static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Layout"] = "layout", ["Id"] = "id", ["Drawable"] = "drawable", ["Color"] = "color", ["Dimension"] = "dimen",
            ["String"] = "string", ["Mipmap"] = "mipmap", ["Style"] = "style", ["Animation"] = "anim", ["Attribute"] = "attr",
            ["Boolean"] = "bool", ["Integer"] = "integer", ["Array"] = "array", ["Menu"] = "menu", ["Raw"] = "raw", ["Xml"] = "xml",
        };

        /// <summary>The app's generated Resource class (nested Layout, Id, ...): set by the host, else found among loaded assemblies.</summary>
        public static Type ResourceClass
        {
            get
            {
                lock (Gate)
                {
                    if (_class == null) _class = FindResourceClass();
                    return _class;
                }
            }
            set
            {
                lock (Gate)
                {
                    _class = value;
                    _byName = null;
                    _byId = null;
                    _values = null;
                }
            }
        }

        /// <summary>The app's Resources folder: set by the host, else "Resources" beside the Resource class's assembly.</summary>
        public static string Directory
        {
            get
            {
                if (_dir != null) return _dir;
                var type = ResourceClass;
                return type == null ? null : Path.Combine(Path.GetDirectoryName(type.Assembly.Location), "Resources");
            }
            set
            {
                lock (Gate)
                {
                    _dir = value;
                    _values = null;
                }
            }
        }

        static Type FindResourceClass()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(ResourceTable).Assembly || assembly.IsDynamic) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                if (found != null) return found;
            }
            return null;
        }

        static void Load()
        {
            lock (Gate)
            {
                if (_byName != null) return;
                var byName = new Dictionary<string, Dictionary<string, int>>();
                var byId = new Dictionary<int, KeyValuePair<string, string>>();
                var type = ResourceClass;
                if (type != null)
                {
                    foreach (var nested in type.GetNestedTypes())
                    {
                        var kind = Kinds.TryGetValue(nested.Name, out var k) ? k : nested.Name.ToLowerInvariant();
                        var names = new Dictionary<string, int>();
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int)) continue;
                            var value = (int)field.GetValue(null);
                            names[field.Name] = value;
                            if (!byId.ContainsKey(value)) byId[value] = new KeyValuePair<string, string>(kind, field.Name);
                        }
                        byName[kind] = names;
                    }
                }
                _byId = byId;
                _byName = byName;
            }
        }

        /// <summary>The name of a resource id ("EventsLayout", "listView"), or null.</summary>
        public static string Name(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var entry) ? entry.Value : null;
        }

        /// <summary>The resource type of an id ("layout", "id", "drawable", ...), or null.</summary>
        public static string Kind(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var entry) ? entry.Key : null;
        }

        public static int Id(string kind, string name)
        {
            Load();
            return _byName.TryGetValue(kind, out var names) && names.TryGetValue(name, out var id) ? id : 0;
        }

        public static int Identifier(string name, string defType)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            name = name.TrimStart('@');
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                if (name.Substring(0, colon) == "android") return 0; // framework resources: none here
                name = name.Substring(colon + 1);
            }
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return defType == null ? 0 : Id(defType, name);
        }

        /// <summary>The file of a layout id: Resources/layout/&lt;name&gt;.xml (or .axml), matched case-sensitively.</summary>
        public static string LayoutPath(int id)
        {
            var name = Name(id);
            if (name == null || Kind(id) != "layout") throw new Resources.NotFoundException($"Resource ID #0x{id:x} is not a layout");
            var dir = Path.Combine(Directory ?? ".", "layout");
            foreach (var ext in new[] { ".xml", ".axml" })
            {
                var path = Path.Combine(dir, name + ext);
                if (File.Exists(path) && Path.GetFileName(path) == ExactName(dir, name + ext)) return path;
            }
            throw new Resources.NotFoundException($"Layout '{name}' not found in {dir}");
        }

        // The file system may ignore case; the lookup must not (DropDown.xml and dropDown.xml are two layouts).
        static string ExactName(string dir, string file) =>
            System.IO.Directory.EnumerateFiles(dir).Select(Path.GetFileName).FirstOrDefault(f => f == file);

        static Dictionary<string, string> Values()
        {
            lock (Gate)
            {
                if (_values != null) return _values;
                var values = new Dictionary<string, string>();
                var dir = Directory == null ? null : Path.Combine(Directory, "values");
                if (dir != null && System.IO.Directory.Exists(dir))
                {
                    // Files are read in ordinal name order, and a later duplicate silently
                    // replaces an earlier value, where Android's resource build reports duplicates
                    // as an error.
                    foreach (var file in System.IO.Directory.EnumerateFiles(dir).Where(f => f.EndsWith(".xml") || f.EndsWith(".axml")).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        XDocument doc;
                        try { doc = XDocument.Load(file); }
                        catch (Exception e) { Console.Error.WriteLine($"[android] cannot read {file}: {e.Message}"); continue; }
                        foreach (var element in doc.Root?.Elements() ?? Enumerable.Empty<XElement>())
                        {
                            var name = (string)element.Attribute("name");
                            if (name == null) continue;
                            var kind = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                            if (kind == null) continue;
                            values[kind + "/" + name] = element.Value.Trim();
                        }
                    }
                }
                return _values = values;
            }
        }

        /// <summary>Resolves "@kind/name" references in values (and layouts); other text is returned as it is.</summary>
        public static string Resolve(string value)
        {
            for (var depth = 0; depth < 10 && value != null && value.StartsWith("@") && value.Contains("/"); depth++)
            {
                var reference = value.Substring(1).Replace("+", "");
                // Framework references resolve to null here, where Android resolves them to the
                // platform's values.
                if (reference.StartsWith("android:")) return null;
                if (!Values().TryGetValue(reference, out var resolved)) return value;
                value = resolved;
            }
            return value;
        }

        static string Value(int id, string kind)
        {
            if (Kind(id) != kind) throw new Resources.NotFoundException($"Resource ID #0x{id:x} is not a {kind}");
            if (!Values().TryGetValue(kind + "/" + Name(id), out var value))
                throw new Resources.NotFoundException($"No value for {kind}/{Name(id)} in {Directory}/values");
            return Resolve(value);
        }

        /// <summary>A colour as ARGB.</summary>
        public static int Color(int id)
        {
            if (id == Android.Resource.Color.Transparent) return 0;
            return Android.Graphics.Color.ParseColor(Value(id, "color")).ToArgb();
        }

        public static float Dimension(int id, DisplayMetrics metrics) => ParseDimension(Value(id, "dimen"), metrics);

        /// <summary>"12dp", "14sp", "3px" ... in pixels.</summary>
        public static float ParseDimension(string value, DisplayMetrics metrics)
        {
            value = value.Trim();
            var i = 0;
            while (i < value.Length && (char.IsDigit(value[i]) || value[i] == '.' || value[i] == '-')) i++;
            var number = float.Parse(value.Substring(0, i), CultureInfo.InvariantCulture);
            switch (value.Substring(i).Trim())
            {
                case "dp":
                case "dip": return number * metrics.Density;
                case "sp": return number * metrics.ScaledDensity;
                // Android converts pt, in and mm with the screen's exact xdpi; this stub uses
                // Density * 160 instead, so on a density-2 screen 1 in gives 1 * 2 * 160 = 320 px.
                case "pt": return number * metrics.Density * 160f / 72f;
                case "in": return number * metrics.Density * 160f;
                case "mm": return number * metrics.Density * 160f / 25.4f;
                default: return number;
            }
        }
    }
}
