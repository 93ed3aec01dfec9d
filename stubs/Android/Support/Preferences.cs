// Stand-in for the support library (Android.Support.V7.Preferences, V14.Preferences): preferences read from xml/, shown as a plain list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Preferences
{
    public partial class PreferenceManager : Java.Lang.Object
    {
        internal PreferenceManager(Context context)
        {
            SharedPreferences = GetDefaultSharedPreferences(context);
        }

        public ISharedPreferences SharedPreferences { get; }

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }

    public partial class Preference : Java.Lang.Object
    {
        TextView summaryView;

        public Preference(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Key { get; set; }

        public string Title { get; set; }

        public string Summary { get; set; }

        public PreferenceManager PreferenceManager { get; internal set; }

        public ISharedPreferences SharedPreferences
        {
            get { return PreferenceManager?.SharedPreferences; }
        }

        internal virtual void SetDefaultValue(string defaultValue)
        {
        }

        internal virtual string SummaryText
        {
            get { return Summary; }
        }

        protected virtual void OnClick()
        {
        }

        internal virtual View CreateView(Context context)
        {
            var row = new LinearLayout(context) { Tag = this };
            var titleView = new TextView(context) { Text = Title ?? string.Empty };
            summaryView = new TextView(context) { Text = SummaryText ?? string.Empty };
            titleView.Click += (sender, e) => OnClick();
            summaryView.Click += (sender, e) => OnClick();
            row.Click += (sender, e) => OnClick();
            row.AddView(titleView);
            row.AddView(summaryView);
            return row;
        }

        internal void UpdateSummary()
        {
            if (summaryView != null)
            {
                summaryView.Text = SummaryText ?? string.Empty;
            }
        }
    }

    public partial class PreferenceGroup : Preference
    {
        readonly List<Preference> preferences = new List<Preference>();

        public PreferenceGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// Adds even a preference already in the group; the support library's PreferenceGroup
        /// returns true without adding it twice.
        /// </summary>
        public bool AddPreference(Preference preference)
        {
            preferences.Add(preference);
            return true;
        }

        public Preference FindPreference(string key)
        {
            foreach (Preference preference in preferences)
            {
                if (preference.Key == key)
                {
                    return preference;
                }
                var found = (preference as PreferenceGroup)?.FindPreference(key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override View CreateView(Context context)
        {
            var list = new LinearLayout(context);
            if (!(this is PreferenceScreen) && Title != null)
            {
                list.AddView(new TextView(context) { Text = Title });
            }
            foreach (Preference preference in preferences)
            {
                list.AddView(preference.CreateView(context));
            }
            return list;
        }
    }

    public sealed partial class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context) : base(context)
        {
        }
    }

    public partial class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context) : base(context)
        {
        }
    }

    public partial class ListPreference : Preference
    {
        string[] entries = new string[0];
        string[] entryValues = new string[0];

        public ListPreference(Context context) : base(context)
        {
        }

        public void SetEntries(string[] entries)
        {
            this.entries = entries;
        }

        public void SetEntryValues(string[] entryValues)
        {
            this.entryValues = entryValues;
        }

        public string Value
        {
            // Read from and written to shared preferences on each access; the support library's
            // ListPreference keeps the value in a field and persists it only when the preference
            // is persistent.
            get { return SharedPreferences?.GetString(Key, null); }
            set
            {
                SharedPreferences.Edit().PutString(Key, value).Commit();
                UpdateSummary();
            }
        }

        public string Entry
        {
            get
            {
                int index = FindIndexOfValue(Value);
                return index >= 0 && index < entries.Length ? entries[index] : null;
            }
        }

        public int FindIndexOfValue(string value)
        {
            return Array.IndexOf(entryValues, value);
        }

        internal override string SummaryText
        {
            // Only the literal %s is replaced; the support library runs the summary through
            // String.format with the entry.
            get { return Summary == null ? null : Summary.Replace("%s", Entry ?? string.Empty); }
        }

        internal override void SetDefaultValue(string defaultValue)
        {
            if (Key != null && !SharedPreferences.Contains(Key))
            {
                Value = defaultValue;
            }
        }

        protected override void OnClick()
        {
            // Picking an item stores its value at once, calling no change listener and checking no
            // item; the support library's dialog marks the current value and calls the change
            // listener first.
            new Android.Support.V7.App.AlertDialog.Builder(Context)
                .SetTitle(Title)
                .SetItems(entries, (sender, e) =>
                {
                    Value = entryValues[e.Which];
                })
                .Show();
        }
    }

    public abstract partial class PreferenceFragmentCompat : Android.Support.V4.App.Fragment
    {
        const string ArgPreferenceRoot = "android.support.v7.preference.PreferenceFragmentCompat.PREFERENCE_ROOT";

        public PreferenceManager PreferenceManager { get; private set; }

        public PreferenceScreen PreferenceScreen { get; set; }

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            PreferenceManager = new PreferenceManager(Context);
            OnCreatePreferences(savedInstanceState, Arguments?.GetString(ArgPreferenceRoot));
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return PreferenceScreen?.CreateView(Context);
        }

        public void SetPreferencesFromResource(int preferencesResId, string key)
        {
            var root = Inflate(preferencesResId);
            if (key != null)
            {
                root = ((PreferenceGroup)root).FindPreference(key);
                if (!(root is PreferenceScreen))
                {
                    throw new Java.Lang.IllegalArgumentException("Preference object with key " + key + " is not a PreferenceScreen");
                }
            }
            PreferenceScreen = (PreferenceScreen)root;
        }

        Preference Inflate(int xmlResId)
        {
            // Parses the plain XML file under ResourceTable.Dir, where the support library
            // inflates the compiled XML resource.
            string file = Path.Combine(Android.Runtime.ResourceTable.Dir, "xml", Context.Resources.GetResourceEntryName(xmlResId) + ".xml");
            return Inflate(XDocument.Load(file).Root);
        }

        Preference Inflate(XElement element)
        {
            Preference preference;
            string kind = element.Name.LocalName.Split('.').Last();
            // Any other tag, SwitchPreference included, becomes a plain Preference; the support
            // library's inflater creates the named class.
            switch (kind)
            {
                case "PreferenceScreen":
                    preference = new PreferenceScreen(Context);
                    break;
                case "PreferenceCategory":
                    preference = new PreferenceCategory(Context);
                    break;
                case "ListPreference":
                    var list = new ListPreference(Context);
                    list.SetEntries(TextArray(Attribute(element, "entries")));
                    list.SetEntryValues(TextArray(Attribute(element, "entryValues")));
                    preference = list;
                    break;
                default:
                    preference = new Preference(Context);
                    break;
            }
            preference.PreferenceManager = PreferenceManager;
            preference.Key = Text(Attribute(element, "key"));
            preference.Title = Text(Attribute(element, "title"));
            preference.Summary = Text(Attribute(element, "summary"));
            string defaultValue = Text(Attribute(element, "defaultValue"));
            if (defaultValue != null)
            {
                preference.SetDefaultValue(defaultValue);
            }
            foreach (XElement child in element.Elements())
            {
                ((PreferenceGroup)preference).AddPreference(Inflate(child));
            }
            return preference;
        }

        static string Attribute(XElement element, string name)
        {
            return element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        }

        string Text(string value)
        {
            if (value != null && value.StartsWith("@string/"))
            {
                return Context.Resources.GetString(Context.Resources.GetIdentifier(value, null, null));
            }
            return value;
        }

        string[] TextArray(string value)
        {
            if (value == null)
            {
                return new string[0];
            }
            return Context.Resources.GetStringArray(Context.Resources.GetIdentifier(value, null, null));
        }
    }
}

namespace Android.Support.V14.Preferences
{
    public partial class SwitchPreference : Android.Support.V7.Preferences.Preference
    {
        public SwitchPreference(Context context) : base(context)
        {
        }
    }
}
