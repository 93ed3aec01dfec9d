// Stand-in for Mono.Android (Android.Util): Log (into DeviceHost.Log) and DisplayMetrics.
using System;
using Android.App;

namespace Android.Util
{
    public sealed partial class Log : Java.Lang.Object
    {
        public static int Error(string tag, string msg)
        {
            string line = "E/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            lock (DeviceHost.Log)
            {
                DeviceHost.Log.Add(line);
            }
            // Returns the formatted line's length in characters, while Android returns the number
            // of bytes written.
            return line.Length;
        }
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;

        /// <summary>The stand-in phone's screen: 1080 x 1920 pixels (360 x 640 dp).</summary>
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;
    }

    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }
}
