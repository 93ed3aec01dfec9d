using System;
using System.Globalization;
using System.IO;
using Device;
using Xunit;

// The app runs on one stand-in phone at a time (Android's process is static state).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norvinia.Tests
{
    /// <summary>Starts the app as the device does, on a new data folder, with the phone's UI culture.</summary>
    static class Phones
    {
        public static Phone Start(string culture = "sr-Latn-RS")
        {
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            // A new folder named by a fresh GUID on every start, so no saved state such as
            // favourites carries over between tests.
            var phone = new Phone(Path.Combine(Path.GetTempPath(), "norvinia-" + Guid.NewGuid().ToString("N")));
            phone.Start();
            return phone;
        }
    }
}
