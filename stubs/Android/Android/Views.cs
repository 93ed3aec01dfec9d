// Stand-in for Mono.Android (Android.Views, .InputMethods, .Animations, Android.Webkit): views, view groups and menus; only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public partial interface IViewParent
    {
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context)
        {
            Context = context;
            Id = NoId;
            Visibility = ViewStates.Visible;
            Enabled = true;
            Alpha = 1f;
        }

        public event EventHandler Click;

        public Context Context { get; private set; }

        public IViewParent Parent { get; internal set; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public float Alpha { get; set; }

        public float Elevation { get; set; }

        public bool ClipToOutline { get; set; }

        public bool NestedScrollingEnabled { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public ColorStateList BackgroundTintList { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        float x;
        float y;

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        /// <summary>
        /// The value is stored as given and no layout runs, so GetX returns it unchanged; on
        /// Android, X is the view's left edge plus a translation.
        /// </summary>
        public void SetX(float x)
        {
            this.x = x;
        }

        public void SetY(float y)
        {
            this.y = y;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundResource(int resid)
        {
            Background = resid == 0 ? null : new ResourceDrawable(resid);
        }

        public void BringToFront()
        {
            (Parent as ViewGroup)?.BringChildToFront(this);
        }

        public virtual bool PerformClick()
        {
            var handler = Click;
            if (handler == null)
            {
                return false;
            }
            handler(this, EventArgs.Empty);
            return true;
        }

        public View FindViewById(int id)
        {
            // Here FindViewById(NoId) returns the first view that has no id, since every view
            // starts with NoId; Android returns null for NoId.
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewTraversal(id);
        }

        protected virtual View FindViewTraversal(int id)
        {
            return id == Id ? this : null;
        }
    }

    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                // Android throws Java.Lang.IllegalStateException with this message; this stub
                // throws InvalidOperationException, so handlers catching the Java type will not
                // see it.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.Parent = this;
            // An index past the end appends here, while Android throws IndexOutOfBoundsException;
            // a negative index appends in both.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
        }

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (View child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        public void BringChildToFront(View child)
        {
            if (children.Remove(child))
            {
                children.Add(child);
            }
        }

        protected override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (View child in children)
            {
                View found = child.FindViewById(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public partial class LayoutParams : Java.Lang.Object
        {

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    public partial interface IMenuItem
    {
        int ItemId { get; }

        string Title { get; }

        bool IsChecked { get; }

        bool IsCheckable { get; }

        IMenuItem SetChecked(bool @checked);
    }

    public partial interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    /// <summary>Stand-in for the platform's menu implementation (items read from a menu resource).</summary>
    public partial class MenuBuilder : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItemImpl> items = new List<MenuItemImpl>();

        public IMenuItem FindItem(int id)
        {
            return items.FirstOrDefault(i => i.ItemId == id);
        }

        public IMenuItem Add(int groupId, int itemId, string title, bool checkable, bool exclusive)
        {
            var item = new MenuItemImpl(this, groupId, itemId, title, checkable, exclusive);
            items.Add(item);
            return item;
        }
    }

    public partial class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        readonly MenuBuilder menu;
        readonly bool exclusive;
        bool isChecked;

        internal MenuItemImpl(MenuBuilder menu, int groupId, int itemId, string title, bool checkable, bool exclusive)
        {
            this.menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Title = title;
            IsCheckable = checkable;
            this.exclusive = exclusive;
        }

        public int ItemId { get; private set; }

        public int GroupId { get; private set; }

        public string Title { get; private set; }

        public bool IsChecked
        {
            get { return isChecked; }
        }

        public bool IsCheckable { get; private set; }

        public IMenuItem SetChecked(bool @checked)
        {
            // Android's menu ignores the argument for an exclusive item and checks it, unchecking
            // the rest of its checkable group; here checking does that, and unchecking only clears
            // the item.
            if (@checked && exclusive)
            {
                foreach (MenuItemImpl other in menu.items.Where(i => i.GroupId == GroupId && i.exclusive))
                {
                    other.isChecked = false;
                }
            }
            isChecked = @checked;
            return this;
        }

        public override string ToString()
        {
            return Title;
        }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        public MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            string file = LayoutInflater.ResourceFile("menu", Android.Runtime.ResourceTable.GetName(menuRes));
            AddItems(System.Xml.Linq.XDocument.Load(file).Root, (MenuBuilder)menu, 0, false, false);
        }

        void AddItems(System.Xml.Linq.XElement parent, MenuBuilder menu, int groupId, bool checkable, bool exclusive)
        {
            // Only group and item elements are read, with their id and title and the group's
            // checkableBehavior; an item's own checkable, checked, visible and enabled attributes
            // and its submenus, which Android's MenuInflater applies, are ignored.
            foreach (System.Xml.Linq.XElement element in parent.Elements())
            {
                if (element.Name.LocalName == "group")
                {
                    string behavior = LayoutInflater.Attr(element, "checkableBehavior");
                    AddItems(element, menu, LayoutInflater.IdOf(LayoutInflater.Attr(element, "id"), 0), behavior == "single" || behavior == "all", behavior == "single");
                }
                else if (element.Name.LocalName == "item")
                {
                    string title = LayoutInflater.Text(context, LayoutInflater.Attr(element, "title"));
                    menu.Add(groupId, LayoutInflater.IdOf(LayoutInflater.Attr(element, "id"), 0), title, checkable, exclusive);
                }
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7
    }
}

namespace Android.Views.Animations
{
    public abstract partial class Animation : Java.Lang.Object
    {
    }
}

namespace Android.Webkit
{
    public partial class WebView : Android.Views.ViewGroup
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }
    }
}
