// Stand-in for Xamarin.Android.Support.Core.UI (Android.Support.V4.Widget): the navigation drawer's layout.
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public partial class DrawerLayout : ViewGroup
    {
        bool open;

        public DrawerLayout(Context context) : base(context)
        {
        }

        /// <summary>
        /// Sets a flag; DrawerLayout opens the drawer matching gravity.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            open = true;
        }

        public void CloseDrawer(int gravity)
        {
            open = false;
        }

        public bool IsDrawerOpen(int gravity)
        {
            return open;
        }
    }
}
