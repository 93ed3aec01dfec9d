// Stand-in for Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Text, Java.Interop): only the members the app calls.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IJavaObject, IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            // The ownership argument is ignored; no JNI reference is taken or released.
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing here; Xamarin.Android's Java.Lang.Object frees its JNI reference when
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public partial interface ICharSequence : IJavaObject
    {
        string ToString();
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? string.Empty;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public partial class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public partial class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string path)
        {
            // The path is kept exactly as given; java.io.File normalizes it, for example removing
            // repeated and trailing separators.
            Path = path;
        }

        public string Path { get; }

        public override string ToString()
        {
            return Path;
        }
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public partial class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, string.Empty)
        {
        }

        public Locale(string language, string country)
        {
            Language = (language ?? string.Empty).ToLowerInvariant();
            Country = (country ?? string.Empty).ToUpperInvariant();
        }

        public static Locale Default { get; set; } = FromCulture(System.Globalization.CultureInfo.CurrentUICulture);

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return Country == string.Empty ? Language : Language + "_" + Country;
        }

        internal static Locale FromCulture(System.Globalization.CultureInfo culture)
        {
            string[] parts = culture.Name.Split('-');
            string country = parts.Length > 1 && parts[parts.Length - 1].Length == 2 ? parts[parts.Length - 1] : string.Empty;
            return new Locale(parts[0], country);
        }
    }
}

namespace Java.Text
{
    public partial class DateFormat : Java.Lang.Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public partial class ExportAttribute : Attribute
    {
    }
}
