// Stand-in for Mono.Android (Android.Runtime): JNI handle types, attributes and the app's resource table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public partial class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    public static partial class ResourceIdManager
    {
        /// <summary>
        /// Empty here; in Xamarin.Android it has the application's resource designer class update
        /// the resource ids held by library assemblies.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            // The signature and connector are dropped here, while the real attribute keeps them in
            // its Signature and Connector properties.
            Name = name;
        }

        public string Name { get; }

    }

    [AttributeUsage(AttributeTargets.All)]
    public partial class GeneratedEnumAttribute : Attribute
    {
    }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Reports an exception thrown on the main thread, as Android does before it ends the app.</summary>
        internal static bool Raise(Exception exception)
        {
            var handler = UnhandledExceptionRaiser;
            if (handler == null)
            {
                return false;
            }
            var e = new RaiseThrowableEventArgs(exception);
            handler(null, e);
            return e.Handled;
        }
    }

    /// <summary>Stand-in only: the app's resource ids, found by reflection over its designer class.</summary>
    public static partial class ResourceTable
    {
        static readonly Dictionary<string, string> typeClassNames = new Dictionary<string, string>
        {
            { "id", "Id" }, { "layout", "Layout" }, { "string", "String" }, { "array", "Array" },
            { "bool", "Boolean" }, { "drawable", "Drawable" }, { "menu", "Menu" }, { "xml", "Xml" },
            { "color", "Color" }, { "dimen", "Dimension" }, { "integer", "Integer" }, { "mipmap", "Mipmap" },
            { "style", "Style" }, { "attr", "Attribute" }, { "anim", "Animation" }, { "raw", "Raw" },
            { "plurals", "Plurals" }, { "styleable", "Styleable" }
        };

        static Dictionary<string, Dictionary<string, int>> ids;
        static Dictionary<int, Tuple<string, string>> names;

        public static string Dir
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static int GetId(string type, string name)
        {
            Load();
            Dictionary<string, int> byName;
            int id;
            if (ids.TryGetValue(type, out byName) && byName.TryGetValue(name, out id))
            {
                return id;
            }
            return 0;
        }

        public static string GetName(int id)
        {
            Load();
            Tuple<string, string> entry;
            return names.TryGetValue(id, out entry) ? entry.Item2 : null;
        }

        public static string GetType(int id)
        {
            Load();
            Tuple<string, string> entry;
            return names.TryGetValue(id, out entry) ? entry.Item1 : null;
        }

        static void Load()
        {
            if (ids != null && ids.Count > 0)
            {
                return;
            }
            var byType = new Dictionary<string, Dictionary<string, int>>();
            var byId = new Dictionary<int, Tuple<string, string>>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
                if (designer == null)
                {
                    continue;
                }
                Type resource = assembly.GetType(designer.FullName);
                if (resource == null)
                {
                    continue;
                }
                foreach (var pair in typeClassNames)
                {
                    Type nested = resource.GetNestedType(pair.Value);
                    if (nested == null)
                    {
                        continue;
                    }
                    var map = new Dictionary<string, int>();
                    foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int value = (int)field.GetValue(null);
                        map[field.Name] = value;
                        if (!byId.ContainsKey(value))
                        {
                            byId[value] = Tuple.Create(pair.Key, field.Name);
                        }
                    }
                    byType[pair.Key] = map;
                }
                names = byId;
                ids = byType;
                return;
            }
            names = byId;
            ids = byType;
        }
    }
}

namespace Android.Runtime
{
    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static partial class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // A plain CLR cast, which throws InvalidCastException when the object's .NET type does
            // not implement TResult; Xamarin.Android's JavaCast instead checks the Java object's
            // type and can return a new wrapper of the target type.
            return (TResult)instance;
        }
    }
}
