// Stand-in for Mono.Android (Android.App): Activity, Application, dialogs, the manifest attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    public partial class Activity : ContextWrapper
    {
        internal enum State
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Destroyed
        }

        readonly int process = DeviceHost.Process;
        View contentView;
        bool finishing;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal State LifecycleState { get; private set; }

        public Intent Intent { get; set; }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(this); }
        }

        /// <summary>Stand-in only: the view set with SetContentView (what the screen shows).</summary>
        public View ContentView
        {
            get { return contentView; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            if (finishing)
            {
                return;
            }
            finishing = true;
            Looper.Post(() => DeviceHost.FinishActivity(this));
        }

        public virtual void SetContentView(int layoutResID)
        {
            contentView = LayoutInflater.Inflate(layoutResID, null);
        }

        public virtual View FindViewById(int id)
        {
            return contentView?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.IsMainThread)
            {
                action();
            }
            // An activity of an earlier start belongs to a process that has ended: its work is not run.
            else if (process == DeviceHost.Process)
            {
                Looper.Post(action);
            }
        }

        internal void Attach(Context @base, Intent intent)
        {
            Intent = intent;
            PerformAttachBaseContext(@base);
        }

        internal virtual void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            LifecycleState = State.Created;
        }

        /// <summary>
        /// Only the state is recorded here; Android also calls OnStart, OnResume, OnPause and
        /// OnStop at these steps, and this stub has none of those callbacks to override.
        /// </summary>
        internal virtual void PerformStart()
        {
            LifecycleState = State.Started;
        }

        internal virtual void PerformResume()
        {
            LifecycleState = State.Resumed;
        }

        internal virtual void PerformPause()
        {
            LifecycleState = State.Started;
        }

        internal virtual void PerformStop()
        {
            LifecycleState = State.Created;
        }

        internal virtual void PerformDestroy()
        {
            OnDestroy();
            LifecycleState = State.Destroyed;
        }
    }

    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly List<string> items = new List<string>();
        readonly Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>>();
        EventHandler<DialogClickEventArgs> itemsHandler;

        /// <summary>
        /// The context is ignored. No window is shown as in Android's Dialog, and showing only adds
        /// the dialog to DeviceHost.Dialogs.
        /// </summary>
        public Dialog(Context context)
        {
        }

        /// <summary>Stand-in only: the title shown.</summary>
        public string Title { get; private set; }

        /// <summary>Stand-in only: the message shown.</summary>
        public string Message { get; internal set; }

        /// <summary>Stand-in only: the list items shown.</summary>
        public IReadOnlyList<string> Items
        {
            get { return items; }
        }

        /// <summary>Stand-in only: the text of a button, or null when the dialog has none.</summary>
        public string GetButtonText(DialogButtonType which)
        {
            Tuple<string, EventHandler<DialogClickEventArgs>> button;
            return buttons.TryGetValue(which, out button) ? button.Item1 : null;
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        internal void SetItems(string[] list, EventHandler<DialogClickEventArgs> handler)
        {
            items.Clear();
            items.AddRange(list);
            itemsHandler = handler;
        }

        internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[which] = Tuple.Create(text, handler);
        }

        /// <summary>Stand-in only: taps list item which, as the user would; the dialog then closes.</summary>
        public void ClickItem(int which)
        {
            Dismiss();
            itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
        }

        /// <summary>Stand-in only: taps a button, as the user would; the dialog then closes.</summary>
        public void ClickButton(DialogButtonType which)
        {
            Dismiss();
            buttons[which].Item2?.Invoke(this, new DialogClickEventArgs((int)which));
        }

        public virtual void Show()
        {
            lock (DeviceHost.Dialogs)
            {
                if (!DeviceHost.Dialogs.Contains(this))
                {
                    DeviceHost.Dialogs.Add(this);
                }
            }
        }

        /// <summary>
        /// Hide and Dismiss do the same thing here: each takes the dialog off DeviceHost.Dialogs.
        /// In Android, hide only makes the dialog invisible and does not dismiss it.
        /// </summary>
        public virtual void Hide()
        {
            lock (DeviceHost.Dialogs)
            {
                DeviceHost.Dialogs.Remove(this);
            }
        }

        public virtual void Dismiss()
        {
            Hide();
        }

        /// <summary>
        /// No cancel is reported before the dismiss, where Android's cancel first sends the cancel
        /// and then dismisses.
        /// </summary>
        public virtual void Cancel()
        {
            Dismiss();
        }
    }

    public partial class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public partial class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The Builder builds one dialog and every setter changes it, so a second Show returns
            /// that same dialog. Android's Builder creates a new AlertDialog on each show.
            /// </summary>
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetItems(items, handler);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public abstract partial class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentOpen = 4097;
    }

    public enum FragmentTransit
    {
        FragmentOpen = 4097
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities)
        {
            Authorities = authorities;
        }

        public string[] Authorities { get; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.App.Usage
{
    public sealed partial class UsageStatsManager : Java.Lang.Object
    {
    }
}
