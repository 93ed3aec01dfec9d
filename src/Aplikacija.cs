/*
 * Runs once at Android app startup: sends both kinds of unhandled exception to
 * Shared.Razno.LogError, then sets the app language preference if none is stored yet. The language
 * is the current UI culture name if it appears in the supported-language array. Failing that, it
 * is the first array entry that the culture name starts with, or else the system-language string.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Runtime;

namespace Norvinia
{
    [Application]
    class Aplikacija : Application
    {
        /// <summary>
        /// Constructor the Xamarin runtime calls when Android creates the application object
        /// through JNI.
        /// </summary>
        public Aplikacija(IntPtr handle, JniHandleOwnership ownerShip) : base(handle, ownerShip) { }

        public override void OnCreate()
        {
            base.OnCreate();
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            var lang = Android.Support.V7.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).GetString(Android.App.Application.Context.Resources.GetString(Resource.String.lang_app), string.Empty);
            // An empty value means no language has been stored yet, so a saved choice is kept on
            // later launches.
            if (lang == string.Empty)
            {
                var jeziciNorvinia = Resources.GetStringArray(Resource.Array.jeziciNorvinia).ToList();
                var kulturaUI = CultureInfo.CurrentUICulture;

                string selLang;

                if (jeziciNorvinia.Count(x => x == kulturaUI.Name) > 0)
                {
                    selLang = kulturaUI.Name;
                }
                else
                {
                    // Example: for UI culture "de-AT" with "de" in the array, the exact test fails
                    // and the first matching entry, "de", is chosen.
                    if (jeziciNorvinia.Count(x => kulturaUI.Name.StartsWith(x)) > 0)
                    {
                        selLang = jeziciNorvinia.FirstOrDefault(x => kulturaUI.Name.StartsWith(x));
                    }
                    else
                    {
                        selLang = Resources.GetString(Resource.String.sistemskiJezik);
                    }
                }

                Shared.Razno.PreferencePut<string>(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.lang_app), selLang);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            Shared.Razno.LogError(Android.App.Application.Context, GetType(), MethodBase.GetCurrentMethod(), (Exception)e.ExceptionObject);
        }

        void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            Shared.Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), e.Exception);
        }
    }
}
