// Stand-in for Mono.Android (Android.Content): shared preferences, kept as Android keeps them in a file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public partial interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        ICollection<string> GetStringSet(string key, ICollection<string> defValues);

        ISharedPreferencesEditor Edit();

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public partial interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        bool Commit();
    }

    public partial interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    /// <summary>Shared preferences kept as Android does, in DataDir/shared_prefs/NAME.xml.</summary>
    internal sealed partial class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> byName = new Dictionary<string, SharedPreferences>();

        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file))
            {
                return;
            }
            foreach (XElement e in XDocument.Load(file).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                string value = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string":
                        values[key] = e.Value;
                        break;
                    case "set":
                        values[key] = new HashSet<string>(e.Elements("string").Select(s => s.Value));
                        break;
                    case "boolean":
                        values[key] = bool.Parse(value);
                        break;
                    case "int":
                        values[key] = int.Parse(value);
                        break;
                    case "long":
                        values[key] = long.Parse(value);
                        break;
                    case "float":
                        values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        internal static void Forget()
        {
            lock (byName)
            {
                byName.Clear();
            }
        }

        public static SharedPreferences Get(string name)
        {
            string file = Path.Combine(DeviceHost.DataDir, "shared_prefs", name + ".xml");
            lock (byName)
            {
                SharedPreferences prefs;
                if (!byName.TryGetValue(file, out prefs))
                {
                    prefs = new SharedPreferences(file);
                    byName[file] = prefs;
                }
                return prefs;
            }
        }

        T Value<T>(string key, T defValue)
        {
            lock (values)
            {
                object value;
                // A stored value of another type gives defValue here, unlike Android, whose
                // getters throw ClassCastException on a type mismatch.
                return values.TryGetValue(key, out value) && value is T ? (T)value : defValue;
            }
        }

        public bool Contains(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        public string GetString(string key, string defValue)
        {
            return Value(key, defValue);
        }

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            var set = Value<HashSet<string>>(key, null);
            // A copy is returned, so changes to it never reach the stored set; Android returns the
            // stored instance, which callers must not modify.
            return set == null ? defValues : new HashSet<string>(set);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
            {
                // Listeners are held by strong reference here, while Android keeps them only
                // weakly, so a listener with no other reference stays registered and goes on being
                // called.
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        void Apply(Dictionary<string, object> changes)
        {
            var changedKeys = new List<string>();
            lock (values)
            {
                foreach (var change in changes)
                {
                    object old;
                    bool had = values.TryGetValue(change.Key, out old);
                    if (change.Value == null)
                    {
                        if (had)
                        {
                            values.Remove(change.Key);
                            changedKeys.Add(change.Key);
                        }
                    }
                    else if (!had || !SameValue(old, change.Value))
                    {
                        values[change.Key] = change.Value;
                        changedKeys.Add(change.Key);
                    }
                }
                // The file is rewritten on every commit, even when no key changed; Android skips
                // the disk write when a commit changes nothing.
                Save();
            }
            List<ISharedPreferencesOnSharedPreferenceChangeListener> toNotify;
            lock (listeners)
            {
                toNotify = listeners.ToList();
            }
            foreach (string key in changedKeys)
            {
                foreach (var listener in toNotify)
                {
                    if (Looper.IsMainThread)
                    {
                        listener.OnSharedPreferenceChanged(this, key);
                    }
                    else
                    {
                        Looper.Post(() => listener.OnSharedPreferenceChanged(this, key));
                    }
                }
            }
        }

        static bool SameValue(object a, object b)
        {
            if (a is HashSet<string> setA && b is HashSet<string> setB)
            {
                return setA.SetEquals(setB);
            }
            return Equals(a, b);
        }

        void Save()
        {
            var map = new XElement("map");
            foreach (var pair in values)
            {
                var name = new XAttribute("name", pair.Key);
                switch (pair.Value)
                {
                    case string s:
                        map.Add(new XElement("string", name, s));
                        break;
                    case HashSet<string> set:
                        map.Add(new XElement("set", name, set.Select(s => new XElement("string", s))));
                        break;
                    case bool b:
                        map.Add(new XElement("boolean", name, new XAttribute("value", b ? "true" : "false")));
                        break;
                    case int i:
                        map.Add(new XElement("int", name, new XAttribute("value", i)));
                        break;
                    case long l:
                        map.Add(new XElement("long", name, new XAttribute("value", l)));
                        break;
                    case float f:
                        map.Add(new XElement("float", name, new XAttribute("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                        break;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var writer = new StreamWriter(file, false, new System.Text.UTF8Encoding(false)))
            {
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(writer);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                lock (changes)
                {
                    changes[key] = value;
                }
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values)
            {
                return Put(key, values == null ? null : new HashSet<string>(values));
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutLong(string key, long value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutFloat(string key, float value)
            {
                return Put(key, value);
            }

            public bool Commit()
            {
                Dictionary<string, object> copy;
                lock (changes)
                {
                    copy = new Dictionary<string, object>(changes);
                    changes.Clear();
                }
                prefs.Apply(copy);
                // Always true: a failed write in Save throws out of Apply after the in-memory
                // values have already changed, whereas Android's commit returns false when the
                // write fails.
                return true;
            }
        }
    }
}
