// Stand-in for Mono.Android (Android.Views.LayoutInflater): builds the view tree from the app's layout XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views
{
    public partial class InflateException : Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        const string AppNs = "http://schemas.android.com/apk/res-auto";

        static readonly string[] prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement element = XDocument.Load(ResourceFile("layout", ResourceTable.GetName(resource))).Root;
            // A merge root is inflated into root whatever attachToRoot is, and root is returned,
            // whereas Android throws an InflateException when root is null or attachToRoot is
            // false.
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, root);
                return root;
            }
            View view = CreateView(element);
            InflateChildren(element, view as ViewGroup);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        void InflateChildren(XElement parent, ViewGroup group)
        {
            foreach (XElement element in parent.Elements())
            {
                if (element.Name.LocalName == "include")
                {
                    // Only the layout attribute of an include is read here; Android also applies
                    // an id, visibility and layout parameters given on the include tag itself.
                    Inflate(ResourceTable.GetId("layout", ResourceName(element.Attribute("layout")?.Value)), group, true);
                    continue;
                }
                // Skipped here; Android gives focus to the enclosing view.
                if (element.Name.LocalName == "requestFocus")
                {
                    continue;
                }
                View child = CreateView(element);
                InflateChildren(element, child as ViewGroup);
                group.AddView(child);
            }
        }

        View CreateView(XElement element)
        {
            Type type = FindType(element.Name.LocalName);
            if (type == null)
            {
                throw new InflateException("Error inflating class " + element.Name.LocalName);
            }
            // The view is built with its one-argument constructor and gets only the few attributes
            // read below; Android calls the constructor taking a Context and an AttributeSet, so
            // the view reads all of its own XML attributes.
            var view = (View)Activator.CreateInstance(type, Context);
            string value;
            if ((value = Attr(element, "id")) != null)
            {
                view.Id = IdOf(value, View.NoId);
            }
            if ((value = Attr(element, "visibility")) != null)
            {
                view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if ((value = Attr(element, "text")) != null && view is TextView)
            {
                ((TextView)view).Text = Text(Context, value);
            }
            ImeAction action;
            if ((value = Attr(element, "imeOptions")) != null && view is TextView && Enum.TryParse(value.Replace("action", string.Empty), true, out action))
            {
                ((TextView)view).ImeOptions = action;
            }
            if ((value = Attr(element, "checked")) != null && view is CompoundButton)
            {
                ((CompoundButton)view).Checked = value == "true";
            }
            if ((value = Attr(element, "src") ?? Attr(element, "srcCompat")) != null && view is ImageView)
            {
                ((ImageView)view).SetImageResource(ResourceTable.GetId("drawable", ResourceName(value)));
            }
            if ((value = Attr(element, "menu")) != null && view is Android.Support.Design.Widget.NavigationView)
            {
                ((Android.Support.Design.Widget.NavigationView)view).InflateMenu(ResourceTable.GetId("menu", ResourceName(value)));
            }
            return view;
        }

        static Type FindType(string tag)
        {
            Type type;
            // The cache, and the type lookup below, ignore case here, unlike Android, where a tag
            // must match the class name exactly.
            lock (types)
            {
                if (types.TryGetValue(tag, out type))
                {
                    return type;
                }
                IEnumerable<string> names = tag.Contains(".") ? new[] { tag } : prefixes.Select(p => p + tag);
                foreach (string name in names)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(name, false, true) ?? (tag.Contains(".") ? FindRegistered(assembly, tag.Replace('.', '/')) : null);
                        if (type != null && typeof(View).IsAssignableFrom(type))
                        {
                            types[tag] = type;
                            return type;
                        }
                    }
                }
                return null;
            }
        }

        static Type FindRegistered(Assembly assembly, string javaName)
        {
            Type[] all;
            try
            {
                all = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                all = e.Types.Where(t => t != null).ToArray();
            }
            return all.FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.GetCustomAttribute<RegisterAttribute>(false)?.Name, javaName, StringComparison.OrdinalIgnoreCase));
        }

        internal static string Attr(XElement element, string name)
        {
            return (element.Attribute(XName.Get(name, AndroidNs)) ?? element.Attribute(XName.Get(name, AppNs)) ?? element.Attribute(name))?.Value;
        }

        internal static string ResourceName(string value)
        {
            return value?.Substring(value.IndexOf('/') + 1);
        }

        internal static int IdOf(string value, int none)
        {
            return value == null ? none : ResourceTable.GetId("id", ResourceName(value));
        }

        internal static string Text(Context context, string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.StartsWith("@string/"))
            {
                return context.Resources.GetString(ResourceTable.GetId("string", ResourceName(value)));
            }
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        internal static string ResourceFile(string type, string name)
        {
            string dir = Path.Combine(ResourceTable.Dir, type);
            string file = Path.Combine(dir, name + ".xml");
            if (File.Exists(file))
            {
                return file;
            }
            file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
            if (file == null)
            {
                throw new FileNotFoundException("Resource " + type + "/" + name + " not found in " + dir);
            }
            return file;
        }
    }
}
