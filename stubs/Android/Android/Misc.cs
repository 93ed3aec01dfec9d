// Stand-in for Mono.Android (Android.Hardware, Android.Hardware.Camera2, Android.Locations, Android.Webkit): the namespaces the app names.
namespace Android.Hardware
{
    public partial class SensorManager : Java.Lang.Object
    {
    }
}

namespace Android.Hardware.Camera2
{
    public sealed partial class CameraManager : Java.Lang.Object
    {
    }
}

namespace Android.Locations
{
    public partial class Location : Java.Lang.Object
    {
    }
}

namespace Android.Webkit
{
    public partial class MimeTypeMap : Java.Lang.Object
    {
    }
}
