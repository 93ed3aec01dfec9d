/*
 * A settings screen built from the preferencije XML that watches for a change of the language
 * preference. The change listener is registered only between OnResume and OnPause. A change to
 * pref_Lang sets a flag, and OnStop then starts ActGlavna with ClearTop and NoAnimation, so the
 * screens are rebuilt in the new language.
 */
using Android.App.Usage;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V14.Preferences;
using Android.Support.V7.Preferences;
using Android.Views;
using Android.Widget;
using System;

namespace Norvinia
{
    public class FrgPodesavanja : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// Set when the pref_Lang key changes while the screen is visible, and read in OnStop.
        /// </summary>
        bool jezikPromenjen = false;

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            SetPreferencesFromResource(Resource.Xml.preferencije, rootKey);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Pairs with the unregister in OnPause, so changes are heard only while this screen is
            // in front.
            PreferenceScreen.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
        }

        public override void OnPause()
        {
            PreferenceScreen.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            base.OnPause();
        }

        public override void OnStop()
        {
            if (jezikPromenjen)
            {
                Intent intent = new Intent(Activity, typeof(ActGlavna));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.AddFlags(ActivityFlags.NoAnimation);
                StartActivity(intent);
            }
            base.OnStop();
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            if (key == Context.Resources.GetString(Resource.String.pref_Lang))
            {
                jezikPromenjen = true;
            }
        }
    }
}
