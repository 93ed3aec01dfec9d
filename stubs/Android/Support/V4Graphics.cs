// Stand-in for Xamarin.Android.Support.Compat (Android.Support.V4.Graphics): the app only imports the namespace.
namespace Android.Support.V4.Graphics.Drawable
{
    public static partial class DrawableCompat
    {
    }
}
