// Stand-in for Mono.Android (Android.OS): Bundle, Build, the main-thread Looper/Handler, Environment, Parcelable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        T GetValue<T>(string key, T defaultValue)
        {
            object value;
            if (key != null && values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        /// <summary>
        /// A null key throws ArgumentNullException from the dictionary in this stub, while
        /// Android's Bundle accepts null keys.
        /// </summary>
        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return GetValue<string>(key, null);
        }

        public string GetString(string key, string defaultValue)
        {
            return GetValue<string>(key, null) ?? defaultValue;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public int GetInt(string key)
        {
            return GetValue(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            return GetValue(key, defaultValue);
        }

        public void PutParcelable(string key, IParcelable value)
        {
            values[key] = value;
        }

        public Java.Lang.Object GetParcelable(string key)
        {
            return GetValue<IParcelable>(key, null) as Java.Lang.Object;
        }

        public void PutParcelableArrayList(string key, IList<IParcelable> value)
        {
            values[key] = value == null ? null : new List<IParcelable>(value);
        }

        public IList GetParcelableArrayList(string key)
        {
            return GetValue<List<IParcelable>>(key, null);
        }
    }

    public partial interface IParcelable : IJavaObject
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0
    }

    public sealed partial class Parcel : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        N = 24,
        P = 28
    }

    public partial class Build : Java.Lang.Object
    {
        public partial class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt
            {
                // Fixed at P (28) in this stub, whereas Android reports the API level of the
                // device it runs on.
                get { return BuildVersionCodes.P; }
            }
        }
    }

    public sealed partial class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] locales;

        public LocaleList(params Java.Util.Locale[] list)
        {
            locales = list;
        }

        public static LocaleList Default { get; set; } = new LocaleList(Java.Util.Locale.Default);
    }

    public partial class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            // Gives a folder named external under the host's data directory, not the device's
            // shared external storage that Android returns.
            get { return new Java.IO.File(System.IO.Path.Combine(Android.App.DeviceHost.DataDir, "external")); }
        }
    }

    /// <summary>The main thread's message queue (one for the whole device).</summary>
    public sealed partial class Looper : Java.Lang.Object
    {
        static readonly Looper mainLooper = new Looper();
        static readonly object sync = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int operations;

        internal static Thread MainThread;

        Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return mainLooper; }
        }

        internal static bool IsMainThread
        {
            get { return Thread.CurrentThread == MainThread; }
        }

        /// <summary>
        /// Work queued here runs only when RunPending drains it on the calling thread; unlike
        /// Android, no loop runs the main queue by itself.
        /// </summary>
        internal static void Post(Action action)
        {
            lock (sync)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>An async void method of the main thread started (+1) or ended (-1).</summary>
        internal static void CountOperation(int change)
        {
            lock (sync)
            {
                operations += change;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Stand-in only: runs the queued main-thread work on the calling (main) thread until the queue
        /// has stayed empty for quietMs with no async void method of the main thread still running,
        /// or maxMs have passed.
        /// </summary>
        public static void RunPending(int quietMs = 100, int maxMs = 10000)
        {
            long start = clock.ElapsedMilliseconds;
            long lastWork = start;
            while (clock.ElapsedMilliseconds - start < maxMs)
            {
                Action next = null;
                lock (sync)
                {
                    if (queue.Count > 0)
                    {
                        next = queue.Dequeue();
                    }
                    else if (operations == 0 && clock.ElapsedMilliseconds - lastWork >= quietMs)
                    {
                        return;
                    }
                    else
                    {
                        Monitor.Wait(sync, 10);
                    }
                }
                if (next != null)
                {
                    Run(next);
                    lastWork = clock.ElapsedMilliseconds;
                }
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (!AndroidEnvironment.Raise(ex))
                {
                    Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main " + ex);
                    throw;
                }
            }
        }
    }

    /// <summary>Posts await continuations and other posted work onto the main-thread queue.</summary>
    internal sealed partial class LooperSynchronizationContext : SynchronizationContext
    {
        public override void OperationStarted()
        {
            Looper.CountOperation(1);
        }

        public override void OperationCompleted()
        {
            Looper.CountOperation(-1);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Looper.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Looper.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        /// <summary>
        /// Always returns true in this stub, while Android's Handler.post gives false when the
        /// looper is quitting.
        /// </summary>
        public bool Post(Action action)
        {
            Looper.Post(action);
            return true;
        }
    }
}
