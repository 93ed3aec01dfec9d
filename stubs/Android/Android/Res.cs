// Stand-in for Mono.Android (Android.Content.Res): Resources read from the app's values XML, Configuration, assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        static readonly Dictionary<string, Dictionary<string, object>> folders = new Dictionary<string, Dictionary<string, object>>();

        List<Dictionary<string, object>> values;

        internal Resources(Configuration configuration)
        {
            Configuration = configuration;
            DisplayMetrics = new DisplayMetrics();
            Load();
        }

        public Configuration Configuration { get; private set; }

        public DisplayMetrics DisplayMetrics { get; private set; }

        public AssetManager Assets
        {
            get { return new AssetManager(); }
        }

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            Configuration = new Configuration(config);
            if (metrics != null)
            {
                DisplayMetrics = metrics;
            }
            Load();
        }

        void Load()
        {
            // Only the language and language-plus-region values folders, then values, are tried in
            // that order; Android also matches other qualifiers such as density, orientation and
            // screen size.
            var locale = Configuration.Locale;
            var names = new List<string>();
            if (locale != null && locale.Country != string.Empty)
            {
                names.Add("values-" + locale.Language + "-r" + locale.Country);
            }
            if (locale != null && locale.Language != string.Empty)
            {
                names.Add("values-" + locale.Language);
            }
            names.Add("values");
            values = names.Select(LoadFolder).Where(v => v != null).ToList();
        }

        static Dictionary<string, object> LoadFolder(string name)
        {
            lock (folders)
            {
                Dictionary<string, object> folder;
                if (folders.TryGetValue(name, out folder))
                {
                    return folder;
                }
                string dir = Path.Combine(ResourceTable.Dir, name);
                if (Directory.Exists(dir))
                {
                    folder = new Dictionary<string, object>();
                    foreach (string file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        foreach (XElement e in XDocument.Load(file).Root.Elements())
                        {
                            string type = e.Name.LocalName;
                            if (type == "item")
                            {
                                type = (string)e.Attribute("type");
                            }
                            else if (type == "string-array" || type == "integer-array")
                            {
                                type = "array";
                            }
                            object value = type == "array"
                                ? (object)e.Elements("item").Select(i => i.Value).ToArray()
                                : e.Value;
                            folder[type + "/" + (string)e.Attribute("name")] = value;
                        }
                    }
                }
                folders[name] = folder;
                return folder;
            }
        }

        object Raw(int id, string expectedType)
        {
            string type = ResourceTable.GetType(id);
            string name = ResourceTable.GetName(id);
            if (type == expectedType)
            {
                object value = Raw(type + "/" + name);
                if (value != null)
                {
                    return value;
                }
            }
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        object Raw(string key)
        {
            foreach (var folder in values)
            {
                object value;
                if (folder.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            return null;
        }

        string Text(string raw)
        {
            if (raw.StartsWith("@") && raw.Contains("/") && !raw.StartsWith("@android:"))
            {
                string key = raw.Substring(1);
                if (key.StartsWith("+"))
                {
                    key = key.Substring(1);
                }
                string target = Raw(key) as string;
                if (target == null)
                {
                    throw new NotFoundException("Resource " + raw);
                }
                return Text(target);
            }
            return Unescape(raw);
        }

        static string Unescape(string raw)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            bool space = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char n = raw[++i];
                    if (n == 'n')
                    {
                        sb.Append('\n');
                    }
                    else if (n == 't')
                    {
                        sb.Append('\t');
                    }
                    else if (n == 'u' && i + 4 < raw.Length)
                    {
                        sb.Append((char)Convert.ToInt32(raw.Substring(i + 1, 4), 16));
                        i += 4;
                    }
                    else
                    {
                        sb.Append(n);
                    }
                    space = false;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!space)
                    {
                        sb.Append(' ');
                    }
                    space = true;
                }
                else
                {
                    sb.Append(c);
                    space = false;
                }
            }
            return raw.Contains('"') ? sb.ToString() : sb.ToString().Trim(' ');
        }

        public string GetString(int id)
        {
            return Text((string)Raw(id, "string"));
        }

        public string GetString(int id, params object[] formatArgs)
        {
            // Java format flags, width and precision are dropped when specifiers become .NET
            // placeholders, so "%1$.2f" becomes "{0}" and prints the number in .NET's default
            // format. Android's String.format applies them. Conversions other than s, d, f, x and
            // % are left unchanged.
            return string.Format(JavaFormatToNet(GetString(id)), formatArgs);
        }

        static string JavaFormatToNet(string format)
        {
            int next = 0;
            string escaped = format.Replace("{", "{{").Replace("}", "}}");
            return Regex.Replace(escaped, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfx%])", m =>
            {
                if (m.Groups[2].Value == "%")
                {
                    return "%";
                }
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return "{" + index + "}";
            });
        }

        public string[] GetStringArray(int id)
        {
            return ((string[])Raw(id, "array")).Select(Text).ToArray();
        }

        public bool GetBoolean(int id)
        {
            return bool.Parse(Text((string)Raw(id, "bool")));
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored here; Android looks the name up in the given package.
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash).TrimStart('@', '+');
                name = name.Substring(slash + 1);
            }
            return ResourceTable.GetId(defType, name);
        }

        public string GetResourceEntryName(int resid)
        {
            string name = ResourceTable.GetName(resid);
            if (name == null)
            {
                throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            }
            return name;
        }

        public partial class NotFoundException : AndroidException
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    public sealed partial class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration o)
        {
            // Only the locale fields are copied in this stub; Android's copy constructor copies
            // every configuration field.
            Locale = o.Locale;
            Locales = o.Locales;
        }

        public Java.Util.Locale Locale { get; set; }

        public Android.OS.LocaleList Locales { get; set; }

        public void SetLocale(Java.Util.Locale loc)
        {
            Locale = loc;
            Locales = new Android.OS.LocaleList(loc);
        }
    }

    public sealed partial class AssetManager : Java.Lang.Object
    {
        static string PathOf(string fileName)
        {
            // Assets are read from an Assets folder beside the running program rather than from
            // the app package as on Android.
            return Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
        }

        public Stream Open(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return File.OpenRead(path);
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return new AssetFileDescriptor(() => File.OpenRead(path), new FileInfo(path).Length);
        }
    }

    public partial class AssetFileDescriptor : Java.Lang.Object
    {
        readonly Func<Stream> open;

        /// <summary>Stand-in only: a descriptor over the bytes that open gives.</summary>
        public AssetFileDescriptor(Func<Stream> open, long length)
        {
            this.open = open;
            Length = length;
        }

        public long Length { get; }

        public Stream CreateInputStream()
        {
            return open();
        }

        /// <summary>Each read opens its own stream here, so there is nothing left to close.</summary>
        public void Close()
        {
        }
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color)
        {
            return new ColorStateList(color.ToArgb());
        }
    }
}
