// Stand-in for Mono.Android (Android.Content): Context, ContextWrapper, Intent, shared preferences, receivers, providers, clipboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string BluetoothService = "bluetooth";

        static readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> receivers = new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Resources Resources { get; }

        public virtual AssetManager Assets
        {
            get { return Resources.Assets; }
        }

        public virtual string PackageName
        {
            get { return DeviceHost.PackageName; }
        }

        public virtual ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            // The override becomes the whole configuration of the new context. Android applies the
            // override on top of the current configuration, so fields the override leaves unset
            // keep their values there.
            return new ContextImpl(new Resources(new Configuration(overrideConfiguration)));
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(name);
        }

        public virtual void StartActivity(Intent intent)
        {
            DeviceHost.StartActivity(intent);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ClipboardService:
                    return ClipboardManager.Instance;
                case BluetoothService:
                    return new Android.Bluetooth.BluetoothManager();
            }
            // Only the clipboard and Bluetooth names give a service here; every other name gives
            // null. Android returns its service for each name it knows.
            return null;
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(Tuple.Create(receiver, filter, this));
            }
            // This always returns null, whereas Android returns the current sticky broadcast that
            // matches the filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Item1 == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>A new process has no receivers registered.</summary>
        internal static void ForgetReceivers()
        {
            lock (receivers)
            {
                receivers.Clear();
            }
        }

        /// <summary>Delivers the intent on the main thread to every registered receiver whose filter has its action.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            List<Tuple<BroadcastReceiver, IntentFilter, Context>> matching;
            lock (receivers)
            {
                // Receivers are matched by action alone, since this IntentFilter holds only
                // actions. Android also matches data and categories.
                matching = receivers.Where(r => r.Item2.HasAction(intent.Action)).ToList();
            }
            foreach (var r in matching)
            {
                Looper.Post(() => r.Item1.OnReceive(r.Item3, intent));
            }
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    /// <summary>The device's own context: resources of one configuration.</summary>
    internal sealed partial class ContextImpl : Context
    {
        readonly Resources resources;

        public ContextImpl(Resources resources)
        {
            this.resources = resources;
        }

        public override Resources Resources
        {
            get { return resources; }
        }
    }

    public partial class ContextWrapper : Context
    {
        Context mBase;

        public ContextWrapper(Context @base)
        {
            mBase = @base;
        }

        protected ContextWrapper()
        {
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected virtual void AttachBaseContext(Context @base)
        {
            if (mBase != null)
            {
                throw new Java.Lang.IllegalStateException("Base context already set");
            }
            mBase = @base;
        }

        internal void PerformAttachBaseContext(Context @base)
        {
            AttachBaseContext(@base);
        }

        public override Resources Resources
        {
            get { return mBase.Resources; }
        }

        public override AssetManager Assets
        {
            get { return mBase.Assets; }
        }

        public override Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            return mBase.CreateConfigurationContext(overrideConfiguration);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        NoAnimation = 0x10000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            // The package context is ignored; only the class is kept.
            ComponentType = type;
        }

        /// <summary>Stand-in only: the class of an explicit intent.</summary>
        public Type ComponentType { get; private set; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public Bundle Extras { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Setting the type leaves Data as it is here, unlike Android, whose setType clears any
        /// data set before.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        Bundle ExtrasForPut()
        {
            if (Extras == null)
            {
                Extras = new Bundle();
            }
            return Extras;
        }

        public Intent PutExtra(string name, string value)
        {
            ExtrasForPut().PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            ExtrasForPut().PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            ExtrasForPut().PutParcelable(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras?.GetString(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        }

        public int DescribeContents()
        {
            return 0;
        }

        /// <summary>
        /// Nothing is written, unlike Android's Intent, so a parcel made from this intent carries
        /// none of its action, data, flags or extras.
        /// </summary>
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return actions.Contains(action);
        }
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public abstract partial class ContentProvider : Java.Lang.Object
    {
        protected ContentProvider()
        {
        }

        protected ContentProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }

        internal void AttachInfo(Context context)
        {
            Context = context;
            OnCreate();
        }

        public abstract bool OnCreate();

        /// <summary>
        /// This returns null, where Android's default goes through OpenFile, which throws
        /// FileNotFoundException for a provider that does not override it.
        /// </summary>
        public virtual AssetFileDescriptor OpenAssetFile(Android.Net.Uri uri, string mode)
        {
            return null;
        }
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        static readonly Dictionary<string, ContentProvider> providers = new Dictionary<string, ContentProvider>();

        internal static void RegisterProvider(string authority, ContentProvider provider)
        {
            lock (providers)
            {
                providers[authority] = provider;
            }
        }

        /// <summary>
        /// Stand-in only: the bytes behind a URI, or null when there are none: content:// through the registered
        /// provider, file:///android_asset/ from the Assets folder, file:// from the file system.
        /// </summary>
        public static System.IO.Stream OpenStream(Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.Scheme == "content")
            {
                ContentProvider provider;
                lock (providers)
                {
                    providers.TryGetValue(uri.Authority ?? string.Empty, out provider);
                }
                return provider?.OpenAssetFile(uri, "r")?.CreateInputStream();
            }
            if (uri.Scheme == "file" || uri.Scheme == null)
            {
                var segments = uri.PathSegments;
                string path = segments.Count > 0 && segments[0] == "android_asset"
                    ? System.IO.Path.Combine(new[] { AppContext.BaseDirectory, "Assets" }.Concat(segments.Skip(1)).ToArray())
                    : uri.Path;
                return path != null && File.Exists(path) ? File.OpenRead(path) : null;
            }
            return null;
        }

        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            var stream = OpenStream(uri);
            if (stream == null)
            {
                throw new Java.IO.FileNotFoundException("No content provider or file: " + uri);
            }
            return stream;
        }
    }

    public partial interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public partial class ClipboardManager : Java.Lang.Object
    {
        internal static readonly ClipboardManager Instance = new ClipboardManager();

        public ClipData PrimaryClip { get; set; }
    }

    public partial class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        ClipData(Item item)
        {
            items.Add(item);
        }

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public static ClipData NewPlainText(string label, string text)
        {
            // The label is dropped; Android keeps it in the clip's description.
            return new ClipData(new Item(text));
        }

        public partial class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }
}
