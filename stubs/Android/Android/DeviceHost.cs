// Stand-in for the Android system around the app: the phone's side (start, activity stack, what was shown).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>Stand-in only: the phone's side of the stand-in, used by the device and the tests.</summary>
    public static partial class DeviceHost
    {
        const string ObbName = "main.1.example.norvinia.obb";

        static string packageName;

        public static Application Application { get; private set; }

        public static List<Activity> Activities { get; } = new List<Activity>();

        public static Activity TopActivity
        {
            get { return Activities.LastOrDefault(); }
        }

        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        public static List<string> Toasts { get; } = new List<string>();

        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        public static List<string> Tones { get; } = new List<string>();

        /// <summary>The media players that hold a source (until reset or released).</summary>
        public static List<Android.Media.MediaPlayer> Players { get; } = new List<Android.Media.MediaPlayer>();

        public static List<string> Log { get; } = new List<string>();

        public static string DataDir { get; private set; }

        /// <summary>Counts the starts: each is a new process of the app.</summary>
        internal static int Process { get; private set; }

        /// <summary>The package of AndroidManifest.xml next to the app.</summary>
        internal static string PackageName
        {
            get
            {
                if (packageName == null)
                {
                    packageName = (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package");
                }
                return packageName;
            }
        }

        /// <summary>The folder where APKExpansionSupport looks for the OBB files.</summary>
        static string ExpansionDir
        {
            get { return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "obb", PackageName); }
        }

        /// <summary>
        /// Starts the app as Android's launcher does, on the calling thread (which becomes the main thread):
        /// the [Application] class, the [ContentProvider]s, then the MainLauncher activity.
        /// A new start is a new process: what the last one showed and kept in memory is gone.
        /// </summary>
        public static void Start(Assembly app, string dataDir)
        {
            // Unlike a new Android process, static fields of the app's own classes keep their
            // values across starts. Only the lists, preferences, receivers, Bluetooth state and
            // scanner reset below begin anew.
            Process++;
            Activities.Clear();
            ExternalIntents.Clear();
            Toasts.Clear();
            Dialogs.Clear();
            Tones.Clear();
            Players.Clear();
            Log.Clear();
            SharedPreferences.Forget();
            Context.ForgetReceivers();
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BluetoothLeScanner.StopAll();
            ZXing.Mobile.CameraStandIn.Scanner?.StopScanning();
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            System.Environment.SetEnvironmentVariable("HOME", DataDir);
            // .NET on Linux gives SpecialFolder.Personal as XDG_DOCUMENTS_DIR (else HOME/Documents, "" when missing).
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDir);
            Directory.CreateDirectory(ExpansionDir);
            string obb = Path.Combine(ExpansionDir, ObbName);
            if (!File.Exists(obb) && File.Exists(Path.Combine(AppContext.BaseDirectory, ObbName)))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, ObbName), obb);
            }

            Looper.MainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());

            Type applicationType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            Application = applicationType == null
                ? new Application()
                : (Application)Activator.CreateInstance(applicationType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Application.PerformAttachBaseContext(CreateBaseContext());
            Application.Context = Application;

            foreach (Type type in app.GetTypes().Where(t => typeof(ContentProvider).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var attribute = type.GetCustomAttribute<ContentProviderAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                var provider = (ContentProvider)Activator.CreateInstance(type, true);
                provider.AttachInfo(Application);
                foreach (string authority in attribute.Authorities)
                {
                    ContentResolver.RegisterProvider(authority, provider);
                }
            }

            Application.OnCreate();

            Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Application, launcher).SetAction(Intent.ActionMain);
            StartActivity(intent);
            Looper.RunPending();
        }

        static Context CreateBaseContext()
        {
            var configuration = new Configuration();
            configuration.SetLocale(Java.Util.Locale.Default);
            return new ContextImpl(new Resources(configuration));
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null && typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                Looper.Post(() => Launch(intent));
                return;
            }
            // Any intent that does not name an activity class of the app is only recorded. Android
            // would resolve an implicit intent to another app and throw ActivityNotFoundException
            // when none matches; here nothing is started or thrown.
            lock (ExternalIntents)
            {
                ExternalIntents.Add(intent);
            }
        }

        static void Launch(Intent intent)
        {
            Activity top = TopActivity;
            var cleared = new List<Activity>();
            if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
            {
                cleared.AddRange(Activities);
            }
            else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int index = Activities.FindLastIndex(a => a.GetType() == intent.ComponentType);
                if (index >= 0)
                {
                    cleared.AddRange(Activities.Skip(index));
                }
            }
            if (top != null && top.LifecycleState == Activity.State.Resumed)
            {
                top.PerformPause();
            }
            foreach (Activity activity in cleared)
            {
                Activities.Remove(activity);
            }

            var created = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            created.Attach(CreateBaseContext(), intent);
            Activities.Add(created);
            created.PerformCreate(null);
            created.PerformStart();
            created.PerformResume();

            if (top != null && !cleared.Contains(top) && top.LifecycleState == Activity.State.Started)
            {
                top.PerformStop();
            }
            for (int i = cleared.Count - 1; i >= 0; i--)
            {
                Destroy(cleared[i]);
            }
        }

        internal static void FinishActivity(Activity activity)
        {
            if (!Activities.Contains(activity))
            {
                return;
            }
            bool wasTop = activity == TopActivity;
            if (activity.LifecycleState == Activity.State.Resumed)
            {
                activity.PerformPause();
            }
            Activities.Remove(activity);
            if (wasTop && TopActivity != null)
            {
                if (TopActivity.LifecycleState == Activity.State.Created)
                {
                    // A stopped activity that comes back goes straight to start and resume.
                    // Android calls onRestart first, and that step has no counterpart in this
                    // stub.
                    TopActivity.PerformStart();
                }
                TopActivity.PerformResume();
            }
            Destroy(activity);
        }

        static void Destroy(Activity activity)
        {
            if (activity.LifecycleState == Activity.State.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.LifecycleState == Activity.State.Started)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
        }
    }
}
