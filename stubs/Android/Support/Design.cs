// Stand-in for Xamarin.Android.Support.Design (Android.Support.Design.Widget): the navigation drawer's menu view.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public partial class NavigationView : FrameLayout
    {
        readonly MenuBuilder menu = new MenuBuilder();

        public NavigationView(Context context) : base(context)
        {
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public IMenu Menu
        {
            get { return menu; }
        }

        public void InflateMenu(int resId)
        {
            new MenuInflater(Context).Inflate(resId, menu);
        }

        public void SetCheckedItem(int id)
        {
            menu.FindItem(id)?.SetChecked(true);
        }

        /// <summary>Stand-in only: the user taps the item whose id is named idName; false when there is none.</summary>
        public bool Pick(string idName)
        {
            IMenuItem item = menu.FindItem(ResourceTable.GetId("id", idName));
            if (item == null)
            {
                return false;
            }
            var handler = NavigationItemSelected;
            var e = new NavigationItemSelectedEventArgs(true, item);
            handler?.Invoke(this, e);
            if (handler != null && e.Handled && item.IsCheckable)
            {
                item.SetChecked(true);
            }
            return true;
        }

        public partial class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; private set; }
        }
    }
}
