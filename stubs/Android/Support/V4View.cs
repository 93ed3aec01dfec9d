// Stand-in for Xamarin.Android.Support.Compat (Android.Support.V4.View): only what the app uses.
namespace Android.Support.V4.View
{
    public static partial class GravityCompat
    {
        public const int Start = 8388611;
    }
}
