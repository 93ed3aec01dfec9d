// Replacement for Glide (Com.Bumptech.Glide.Load, .Load.Engine, .Load.Resource.Bitmap): keys, data sources and the load error.
using System;

namespace Com.Bumptech.Glide.Load
{
    public partial interface IKey : Android.Runtime.IJavaObject
    {
    }

    public sealed partial class DataSource : Java.Lang.Object
    {
        readonly string name;

        DataSource(string name)
        {
            this.name = name;
        }

        public static DataSource Local { get; } = new DataSource("LOCAL");

        public override string ToString()
        {
            return name;
        }
    }
}

namespace Com.Bumptech.Glide.Load.Engine
{
    public partial class GlideException : Java.Lang.Exception
    {
        public GlideException(string message, Exception cause) : base(message + (cause == null ? string.Empty : ": " + cause.Message))
        {
        }
    }
}

namespace Com.Bumptech.Glide.Load.Resource.Bitmap
{
    /// <summary>The app only imports this namespace; the bitmap transformations are not used.</summary>
    public partial class CenterCrop : Java.Lang.Object
    {
    }
}
