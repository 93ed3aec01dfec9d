// Stand-in for the support library (Android.Support.V4.App): fragments with a real back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public partial class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ActivityCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        internal int state;
        internal int backStackNesting;
        internal bool added;
        internal bool created;
        internal FragmentManager manager;
        internal ViewGroup container;
        FragmentManager childManager;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Bundle Arguments { get; set; }

        public FragmentActivity Activity
        {
            get { return manager?.HostActivity; }
        }

        public Context Context
        {
            get { return Activity; }
        }

        public Resources Resources
        {
            get
            {
                if (Activity == null)
                {
                    throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
                }
                return Activity.Resources;
            }
        }

        public Android.Views.View View { get; internal set; }

        public Fragment ParentFragment
        {
            get { return manager?.Parent; }
        }

        public FragmentManager FragmentManager
        {
            get { return manager; }
        }

        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (childManager == null)
                {
                    childManager = new FragmentManager(null, this);
                    childManager.DispatchState(state);
                }
                return childManager;
            }
        }

        internal FragmentManager ChildManagerIfAny
        {
            get { return childManager; }
        }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public bool IsAdded
        {
            get { return added && manager != null; }
        }

        public bool IsResumed
        {
            get { return state >= Resumed; }
        }

        public bool IsVisible
        {
            // Unlike the support library, this skips the checks for a hidden fragment and for a
            // view attached to a window.
            get { return IsAdded && state >= ActivityCreated && View != null && View.Visibility == ViewStates.Visible; }
        }

        public void StartActivity(Intent intent)
        {
            if (Activity == null)
            {
                throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
            }
            Activity.StartActivity(intent);
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    public partial class FragmentActivity : Android.App.Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager
        {
            get
            {
                if (fragments == null)
                {
                    fragments = new FragmentManager(this, null);
                }
                return fragments;
            }
        }

        /// <summary>No configuration change recreates an activity here, so nothing is ever retained.</summary>
        public Java.Lang.Object LastCustomNonConfigurationInstance
        {
            get { return null; }
        }

        public virtual Java.Lang.Object OnRetainCustomNonConfigurationInstance()
        {
            return null;
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        internal override void PerformCreate(Bundle savedInstanceState)
        {
            base.PerformCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        internal override void PerformResume()
        {
            base.PerformResume();
            SupportFragmentManager.DispatchState(Fragment.Resumed);
        }

        internal override void PerformPause()
        {
            SupportFragmentManager.DispatchState(Fragment.Started);
            base.PerformPause();
        }

        internal override void PerformStop()
        {
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
            base.PerformStop();
        }

        internal override void PerformDestroy()
        {
            SupportFragmentManager.DispatchState(Fragment.Initializing);
            base.PerformDestroy();
        }
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<Fragment> active = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        readonly HashSet<int> usedIds = new HashSet<int>();
        readonly List<Action> pending = new List<Action>();
        readonly List<Fragment> touched = new List<Fragment>();
        int state;
        bool scheduled;
        bool executing;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            this.activity = activity;
            Parent = parent;
        }

        internal Fragment Parent { get; }

        internal FragmentActivity HostActivity
        {
            get { return activity ?? Parent?.Activity; }
        }

        public IList<Fragment> Fragments
        {
            get { return added.ToList(); }
        }

        public int BackStackEntryCount
        {
            get { return backStack.Count; }
        }

        public IBackStackEntry GetBackStackEntryAt(int index)
        {
            return backStack[index];
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            return Enumerable.Reverse(added).FirstOrDefault(f => f.Tag == tag) ?? Enumerable.Reverse(active).FirstOrDefault(f => f.Tag == tag);
        }

        public void PopBackStack()
        {
            Enqueue(() => Pop(null, -1, 0));
        }

        public void PopBackStack(string name, int flags)
        {
            Enqueue(() => Pop(name, -1, flags));
        }

        public void PopBackStack(int id, int flags)
        {
            if (id < 0)
            {
                throw new Java.Lang.IllegalArgumentException("Bad id: " + id);
            }
            Enqueue(() => Pop(null, id, flags));
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            bool popped = false;
            RunBatch(new List<Action> { () => popped = Pop(null, -1, 0) });
            return popped;
        }

        public bool ExecutePendingTransactions()
        {
            bool any = false;
            // A call made while a batch is running returns false at once here; the support library
            // throws IllegalStateException instead.
            while (!executing)
            {
                List<Action> batch;
                lock (pending)
                {
                    batch = pending.ToList();
                    pending.Clear();
                }
                if (batch.Count == 0)
                {
                    break;
                }
                RunBatch(batch);
                any = true;
            }
            return any;
        }

        internal void Enqueue(Action action)
        {
            lock (pending)
            {
                pending.Add(action);
                if (scheduled)
                {
                    return;
                }
                scheduled = true;
            }
            Looper.Post(() =>
            {
                lock (pending)
                {
                    scheduled = false;
                }
                ExecutePendingTransactions();
            });
        }

        internal void RunBatch(List<Action> batch)
        {
            executing = true;
            try
            {
                foreach (Action action in batch)
                {
                    action();
                }
                foreach (Fragment f in touched.Distinct().Where(f => !f.added).ToList())
                {
                    MoveToState(f, f.backStackNesting > 0 ? Math.Min(f.state, Fragment.Created) : Fragment.Initializing);
                }
                foreach (Fragment f in added.Where(f => touched.Contains(f)).ToList())
                {
                    MoveToState(f, state);
                }
                touched.Clear();
            }
            finally
            {
                executing = false;
            }
        }

        internal int AllocateId()
        {
            lock (usedIds)
            {
                int id = 0;
                while (usedIds.Contains(id))
                {
                    id++;
                }
                usedIds.Add(id);
                return id;
            }
        }

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (FragmentTransaction.Op op in transaction.Ops)
            {
                switch (op.Command)
                {
                    case FragmentTransaction.Op.Add:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case FragmentTransaction.Op.Replace:
                        foreach (Fragment old in added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList())
                        {
                            RemoveFragment(old);
                            op.Removed.Add(old);
                        }
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case FragmentTransaction.Op.Remove:
                        RemoveFragment(op.Fragment);
                        break;
                }
            }
            if (transaction.AddedToBackStack)
            {
                foreach (Fragment f in transaction.Ops.SelectMany(op => op.Removed.Concat(new[] { op.Fragment })))
                {
                    f.backStackNesting++;
                }
                backStack.Add(transaction);
            }
        }

        void Reverse(FragmentTransaction transaction)
        {
            foreach (FragmentTransaction.Op op in Enumerable.Reverse(transaction.Ops))
            {
                switch (op.Command)
                {
                    case FragmentTransaction.Op.Add:
                        RemoveFragment(op.Fragment);
                        break;
                    case FragmentTransaction.Op.Replace:
                        RemoveFragment(op.Fragment);
                        foreach (Fragment old in op.Removed)
                        {
                            AddFragment(old, old.Id, old.Tag);
                        }
                        break;
                    case FragmentTransaction.Op.Remove:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                }
            }
            foreach (Fragment f in transaction.Ops.SelectMany(op => op.Removed.Concat(new[] { op.Fragment })))
            {
                f.backStackNesting--;
            }
            lock (usedIds)
            {
                usedIds.Remove(transaction.Id);
            }
        }

        bool Pop(string name, int id, int flags)
        {
            int last;
            if (name == null && id < 0 && (flags & PopBackStackInclusive) == 0)
            {
                last = backStack.Count - 2;
                if (backStack.Count == 0)
                {
                    return false;
                }
            }
            else
            {
                Func<FragmentTransaction, bool> matches = r => (name != null && name == r.Name) || (id >= 0 && id == r.Id);
                int index = backStack.Count - 1;
                if (name != null || id >= 0)
                {
                    while (index >= 0 && !matches(backStack[index]))
                    {
                        index--;
                    }
                    if (index < 0)
                    {
                        return false;
                    }
                    if ((flags & PopBackStackInclusive) != 0)
                    {
                        index--;
                        while (index >= 0 && matches(backStack[index]))
                        {
                            index--;
                        }
                    }
                }
                else
                {
                    index = -1;
                }
                last = index;
            }
            if (last == backStack.Count - 1)
            {
                return false;
            }
            for (int i = backStack.Count - 1; i > last; i--)
            {
                FragmentTransaction record = backStack[i];
                backStack.RemoveAt(i);
                Reverse(record);
            }
            return true;
        }

        void AddFragment(Fragment f, int containerId, string tag)
        {
            if (f.manager != null && f.manager != this)
            {
                throw new Java.Lang.IllegalStateException("Fragment already added to another manager: " + f);
            }
            f.manager = this;
            f.Id = containerId;
            f.Tag = tag;
            f.added = true;
            if (!added.Contains(f))
            {
                added.Add(f);
            }
            if (!active.Contains(f))
            {
                active.Add(f);
            }
            touched.Add(f);
        }

        void RemoveFragment(Fragment f)
        {
            added.Remove(f);
            f.added = false;
            touched.Add(f);
        }

        internal void DispatchState(int newState)
        {
            state = newState;
            foreach (Fragment f in active.ToList())
            {
                MoveToState(f, f.added ? newState : Math.Min(f.state, newState));
            }
        }

        ViewGroup FindContainer(int id)
        {
            Android.Views.View root = Parent != null ? Parent.View : HostActivity?.ContentView;
            return root?.FindViewById(id) as ViewGroup;
        }

        void MoveToState(Fragment f, int target)
        {
            while (f.state < target)
            {
                switch (f.state)
                {
                    case Fragment.Initializing:
                        if (!f.created)
                        {
                            f.OnCreate(null);
                            f.created = true;
                        }
                        f.state = Fragment.Created;
                        f.ChildManagerIfAny?.DispatchState(Fragment.Created);
                        break;
                    case Fragment.Created:
                        ViewGroup container = null;
                        if (f.Id != 0)
                        {
                            container = FindContainer(f.Id);
                            if (container == null)
                            {
                                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.Id.ToString("x") + " for fragment " + f);
                            }
                        }
                        // Only OnCreateView runs on the way to ActivityCreated, always with a null
                        // saved state; the support library also calls onViewCreated and
                        // onActivityCreated at this step.
                        Android.Views.View view = f.OnCreateView(LayoutInflater.From(HostActivity), container, null);
                        f.View = view;
                        if (view != null)
                        {
                            f.container = container;
                            container?.AddView(view);
                        }
                        f.state = Fragment.ActivityCreated;
                        f.ChildManagerIfAny?.DispatchState(Fragment.ActivityCreated);
                        break;
                    case Fragment.ActivityCreated:
                        // No OnStart hook exists or is called here; the support library calls
                        // onStart on this step.
                        f.state = Fragment.Started;
                        f.ChildManagerIfAny?.DispatchState(Fragment.Started);
                        break;
                    case Fragment.Started:
                        f.OnResume();
                        f.state = Fragment.Resumed;
                        f.ChildManagerIfAny?.DispatchState(Fragment.Resumed);
                        break;
                }
            }
            while (f.state > target)
            {
                switch (f.state)
                {
                    case Fragment.Resumed:
                        f.ChildManagerIfAny?.DispatchState(Fragment.Started);
                        f.OnPause();
                        f.state = Fragment.Started;
                        break;
                    case Fragment.Started:
                        f.ChildManagerIfAny?.DispatchState(Fragment.ActivityCreated);
                        f.OnStop();
                        f.state = Fragment.ActivityCreated;
                        break;
                    case Fragment.ActivityCreated:
                        f.ChildManagerIfAny?.DispatchState(Fragment.Created);
                        // The view is dropped without any OnDestroyView call, which the support
                        // library makes at this step.
                        if (f.View != null)
                        {
                            f.container?.RemoveView(f.View);
                        }
                        f.container = null;
                        f.View = null;
                        f.state = Fragment.Created;
                        break;
                    case Fragment.Created:
                        f.ChildManagerIfAny?.DispatchState(Fragment.Initializing);
                        // Only OnDestroy runs here; the support library follows it with onDetach,
                        // which this stub lacks.
                        f.OnDestroy();
                        f.created = false;
                        f.state = Fragment.Initializing;
                        if (!f.added && f.backStackNesting == 0)
                        {
                            active.Remove(f);
                            f.manager = null;
                        }
                        break;
                }
            }
        }

        public partial interface IBackStackEntry : IJavaObject
        {
            int Id { get; }

            string Name { get; }
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object, FragmentManager.IBackStackEntry
    {
        public const int TransitNone = 0;
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentFade = 4099;

        internal sealed class Op
        {
            public const int Add = 1;
            public const int Replace = 2;
            public const int Remove = 3;

            public int Command;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public List<Fragment> Removed = new List<Fragment>();
        }

        readonly FragmentManager manager;
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
            Id = -1;
        }

        internal List<Op> Ops { get; } = new List<Op>();

        internal bool AddedToBackStack { get; private set; }

        public int Id { get; private set; }

        public string Name { get; private set; }

        FragmentTransaction Do(int command, int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op { Command = command, ContainerId = containerViewId, Fragment = fragment, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return Do(Op.Add, containerViewId, fragment, null);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            return Do(Op.Add, containerViewId, fragment, tag);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return Do(Op.Replace, containerViewId, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            return Do(Op.Replace, containerViewId, fragment, tag);
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            return Do(Op.Remove, fragment.Id, fragment, fragment.Tag);
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            AddedToBackStack = true;
            Name = name;
            return this;
        }

        public FragmentTransaction SetTransition(int transit)
        {
            // The transition is ignored and no animation runs, unlike the support library.
            return this;
        }

        public FragmentTransaction SetAllowOptimization(bool allowOptimization)
        {
            // The flag is ignored and ops always run as recorded; the support library may merge
            // redundant ops when it is set.
            return this;
        }

        void MarkCommitted()
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
        }

        public int Commit()
        {
            // No state-loss check is made, so committing after the activity's state is saved does
            // not throw as the support library's Commit does; CommitAllowingStateLoss is therefore
            // the same call.
            MarkCommitted();
            if (AddedToBackStack)
            {
                Id = manager.AllocateId();
            }
            manager.Enqueue(() => manager.Execute(this));
            return Id;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }

        public void CommitNow()
        {
            if (AddedToBackStack)
            {
                throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
            }
            MarkCommitted();
            manager.RunBatch(new List<Action> { () => manager.Execute(this) });
        }
    }
}
