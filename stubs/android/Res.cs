// Stand-in for the Android host: resources (the app's Resource class found through
// ResourceDesignerAttribute, values/*.xml beside the app) and the LayoutInflater that builds views
// from layout/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 0x01020002;
            public const int Hint = 0x01020020;
        }

        public sealed class String
        {
            public const int Ok = 0x0104000a;
        }
    }
}

namespace Android.Content.Res
{
    // Resource ids <-> (kind, name) from the app's Resource class and Android.Resource; values read
    // from Resources/values/*.xml beside the app.
    internal static class ResourceTable
    {
        static readonly object gate = new object();
        static Dictionary<int, (string Kind, string Name)> names;
        static Dictionary<(string, string), int> ids;
        static Dictionary<(string, string), string> values;
        static Dictionary<string, string[]> arrays;
        static Dictionary<(string, string), int> enums;
        static bool appFound;

        internal static string Dir => Path.Combine(AppContext.BaseDirectory, "Resources");

        static void Load()
        {
            lock (gate)
            {
                if (names != null && appFound) return;
                var n = new Dictionary<int, (string, string)>();
                var i = new Dictionary<(string, string), int>();
                void Add(Type resource, bool android)
                {
                    foreach (var nested in resource.GetNestedTypes())
                    {
                        string kind = nested.Name switch { "Attribute" => "attr", "Dimension" => "dimen", var k => k.ToLowerInvariant() };
                        if (android) kind = "android:" + kind;
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (f.FieldType == typeof(int) && kind != "styleable")
                            {
                                int id = (int)f.GetValue(null);
                                n[id] = (kind, f.Name);
                                i[(kind, android ? f.Name.ToLowerInvariant() : f.Name)] = id;
                            }
                    }
                }
                Add(typeof(Android.Resource), true);
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var attr = asm.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
                    var type = attr == null ? null : asm.GetType(attr.FullName);
                    if (type != null) { Add(type, false); appFound = true; }
                }
                // Only one framework value, android:string Ok, is known here, while Android
                // resolves every framework resource.
                values = new Dictionary<(string, string), string> { [("android:string", "Ok")] = "OK" };
                arrays = new Dictionary<string, string[]>();
                enums = new Dictionary<(string, string), int>();
                var dir = Path.Combine(Dir, "values");
                if (Directory.Exists(dir))
                    foreach (var file in Directory.GetFiles(dir, "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            string name = (string)e.Attribute("name");
                            if (name == null) continue;
                            string kind = e.Name.LocalName;
                            if (kind.EndsWith("array")) arrays[name] = e.Elements("item").Select(x => x.Value).ToArray();
                            else if (kind == "attr")
                                foreach (var v in e.Elements().Where(x => x.Name.LocalName == "enum" || x.Name.LocalName == "flag"))
                                    enums[(name, (string)v.Attribute("name"))] = ParseInt((string)v.Attribute("value"));
                            else if (kind == "declare-styleable")
                                foreach (var a in e.Elements("attr"))
                                    foreach (var v in a.Elements().Where(x => x.Name.LocalName == "enum" || x.Name.LocalName == "flag"))
                                        enums[((string)a.Attribute("name"), (string)v.Attribute("name"))] = ParseInt((string)v.Attribute("value"));
                            else values[(kind == "item" ? (string)e.Attribute("type") : kind, name)] = e.Value;
                        }
                ids = i;
                names = n;
            }
        }

        static int ParseInt(string s) => s.StartsWith("0x") ? int.Parse(s.Substring(2), NumberStyles.HexNumber) : int.Parse(s, CultureInfo.InvariantCulture);

        internal static (string Kind, string Name) Name(int id)
        {
            Load();
            return names.TryGetValue(id, out var r) ? r : (null, null);
        }

        internal static string NameOf(int id) => Name(id).Name;

        internal static int Id(string kind, string name)
        {
            Load();
            return ids.TryGetValue((kind, name), out var id) ? id : 0;
        }

        // "@string/x", "@android:id/x", "@+id/x" -> id; anything else -> 0.
        internal static int Ref(string value)
        {
            if (value == null || !value.StartsWith("@")) return 0;
            string s = value.TrimStart('@', '+');
            bool android = s.StartsWith("android:");
            if (android) s = s.Substring(8);
            int slash = s.IndexOf('/');
            if (slash < 0) return 0;
            string kind = s.Substring(0, slash), name = s.Substring(slash + 1);
            return android ? Id("android:" + kind, name.Replace("_", "").ToLowerInvariant()) : Id(kind, name);
        }

        internal static string Value(int id)
        {
            var (kind, name) = Name(id);
            if (kind == null || !values.TryGetValue((kind, name), out var v))
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return v;
        }

        // Resolves references (@string/x) in a value.
        internal static string Resolve(string value)
        {
            int id = Ref(value);
            return id != 0 ? Value(id) : value;
        }

        internal static string[] Array(int id)
        {
            Load();
            return arrays.TryGetValue(NameOf(id) ?? "", out var a) ? a.Select(Resolve).Select(Unescape).ToArray()
                : throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        internal static int Enum(string attr, string value)
        {
            Load();
            return enums.TryGetValue((attr, value), out var v) ? v : ParseInt(value);
        }

        internal static string Unescape(string s)
        {
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }
    }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        internal static readonly Resources App = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => ResourceTable.Unescape(ResourceTable.Resolve(ResourceTable.Value(id)));
        public string[] GetStringArray(int id) => ResourceTable.Array(id);

        public int GetColor(int id)
        {
            // A reference is followed only one level, so a color that points at another reference
            // fails to parse, where Android follows the chain.
            string v = ResourceTable.Resolve(ResourceTable.Value(id)).Trim().TrimStart('#');
            if (v.Length == 3 || v.Length == 4) v = string.Concat(v.Select(c => new string(c, 2)));
            uint argb = uint.Parse(v, NumberStyles.HexNumber);
            return (int)(v.Length == 6 ? argb | 0xFF000000 : argb);
        }

        public float GetDimension(int id) => Dimension(ResourceTable.Resolve(ResourceTable.Value(id)));
        /// <summary>
        /// Math.Round rounds halves to even, and a nonzero size below half a pixel gives 0, while
        /// Android rounds half up and gives at least one pixel for any nonzero size.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        internal float Dimension(string v)
        {
            v = v.Trim();
            int i = v.Length;
            while (i > 0 && char.IsLetter(v[i - 1])) i--;
            float f = float.Parse(v.Substring(0, i), CultureInfo.InvariantCulture);
            switch (v.Substring(i))
            {
                case "dp": case "dip": return f * DisplayMetrics.Density;
                case "sp": return f * DisplayMetrics.ScaledDensity;
                case "pt": return f * DisplayMetrics.Density * 160 / 72;
                // Units "in" and "mm" fall through unconverted here, where Android converts them
                // to pixels, and "pt" uses Density times 160 rather than the display's xdpi.
                default: return f;
            }
        }

        /// <summary>
        /// Only sets built by this inflater yield values; any other IAttributeSet gives a
        /// TypedArray whose getters all return their defaults.
        /// </summary>
        public TypedArray ObtainAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set as XmlAttributeSet, attrs);
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly XmlAttributeSet set;
        readonly int[] attrs;
        internal TypedArray(XmlAttributeSet set, int[] attrs) { this.set = set; this.attrs = attrs; }

        string Raw(int index)
        {
            if (set == null || index < 0 || index >= attrs.Length) return null;
            string name = ResourceTable.NameOf(attrs[index]);
            return name == null ? null : set.Get(name);
        }

        public int GetInt(int index, int defValue)
        {
            string v = Raw(index);
            return v == null ? defValue : ResourceTable.Enum(ResourceTable.NameOf(attrs[index]), ResourceTable.Resolve(v));
        }

        /// <summary>
        /// Any set value gives a new blank Drawable here, while Android loads the referenced
        /// drawable.
        /// </summary>
        public Drawable GetDrawable(int index) => Raw(index) == null ? null : new Drawable();
        /// <summary>
        /// Recycle does nothing here, so the array stays usable afterwards, unlike Android, which
        /// throws on use after recycling.
        /// </summary>
        public void Recycle() { }
    }

    // The attributes of one layout element, by local name (android:text and app:fontType -> text, fontType).
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly Dictionary<string, string> map;
        internal XmlAttributeSet(XElement e) { map = e.Attributes().GroupBy(a => a.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value); }
        internal string Get(string name) => map.TryGetValue(name, out var v) ? v : null;
    }
}

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] Packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var (kind, name) = ResourceTable.Name(resource);
            if (kind != "layout") throw new Resources.NotFoundException("Layout ID #0x" + resource.ToString("x"));
            string dir = Path.Combine(ResourceTable.Dir, "layout");
            string file = Path.Combine(dir, name + ".xml");
            if (!File.Exists(file))
                file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
            if (file == null) throw new Resources.NotFoundException("Layout file " + name + ".xml");
            var top = XDocument.Load(file).Root;
            // With a null root a merge layout builds its children unattached and returns null
            // here, where Android throws InflateException; attachToRoot is not checked either.
            if (top.Name.LocalName == "merge")
            {
                foreach (var child in top.Elements()) Build(child, root);
                return root;
            }
            var view = Build(top, null);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement e, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(e);
            string tag = e.Name.LocalName;
            if (tag == "include")
            {
                var included = Inflate(ResourceTable.Ref(attrs.Get("layout")), parent, false);
                if (included == parent) return parent;
                Apply(included, attrs);
                parent?.AddView(included);
                return included;
            }
            if (tag == "view") tag = attrs.Get("class") ?? "View";
            var view = Create(tag, attrs, e.HasElements);
            Apply(view, attrs);
            parent?.AddView(view);
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) Build(child, group);
            return view;
        }

        View Create(string tag, XmlAttributeSet attrs, bool hasChildren)
        {
            var type = FindType(tag);
            if (type == null || !typeof(View).IsAssignableFrom(type))
            {
                // An unknown tag falls back to a plain view here, where Android throws
                // InflateException.
                System.Diagnostics.Trace.WriteLine("LayoutInflater: unknown view " + tag + ", using a plain " + (hasChildren ? "FrameLayout" : "View"));
                type = hasChildren ? typeof(FrameLayout) : typeof(View);
            }
            try { return (View)Activator.CreateInstance(type, context, attrs); }
            catch (TargetInvocationException ex) { throw new InflateException("error inflating class " + tag, ex.InnerException); }
            catch (MissingMethodException ex) { throw new InflateException("error inflating class " + tag + ": no (Context, IAttributeSet) constructor", ex); }
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type FindType(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var t)) return t;
                var names = tag.Contains('.') ? new[] { tag } : Packages.Select(p => p + tag).ToArray();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic) continue;
                    Type[] all;
                    try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { all = ex.Types.Where(x => x != null).ToArray(); }
                    t = all.FirstOrDefault(x => names.Any(n => string.Equals(x.FullName, n, StringComparison.OrdinalIgnoreCase)));
                    if (t != null) break;
                }
                return types[tag] = t;
            }
        }

        // Fixed sizes (48dp, @dimen/x) in pixels; match_parent/wrap_content: 0 (nothing is measured).
        static int Size(string v)
        {
            v = v == null ? null : ResourceTable.Resolve(v);
            // Android's layout params use -1 for match_parent and -2 for wrap_content, not 0 as
            // here.
            return v == null || !char.IsDigit(v[0]) ? 0 : (int)Resources.App.Dimension(v);
        }

        static void Apply(View view, XmlAttributeSet attrs)
        {
            int id = ResourceTable.Ref(attrs.Get("id"));
            if (id != 0) view.Id = id;
            switch (attrs.Get("visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            if (attrs.Get("enabled") == "false") view.Enabled = false;
            view.SetSize(Size(attrs.Get("layout_width")), Size(attrs.Get("layout_height")));
            if (attrs.Get("clickable") == "true") view.Clickable = true;
            if (view is TextView tv)
            {
                string text = attrs.Get("text"), hint = attrs.Get("hint");
                if (text != null) tv.Text = ResourceTable.Unescape(ResourceTable.Resolve(text));
                if (hint != null) tv.Hint = ResourceTable.Unescape(ResourceTable.Resolve(hint));
            }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message, Exception inner) : base(message, inner) { }
    }
}
