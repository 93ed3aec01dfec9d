/*
 * Builds a context whose resources use the language stored under a preference key, for use from an
 * activity's AttachBaseContext. A stored tag starting with sr-Cyrl maps to plain Serbian, sr-Latn
 * maps to Serbian for Serbia, and any other value is passed unchanged as the language. How the
 * locale is applied depends on the API level.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V7.Preferences;
using Java.Util;

namespace Shared
{
    public class ContextWrapperLocale : ContextWrapper
    {
        public ContextWrapperLocale(Context context) : base(context)
        {
        }

        public static ContextWrapper Wrap(Context context, string CfgJezikKey, string CfgJezikDefaultValue)
        {
            Resources res = context.Resources;
            Configuration configuration = res.Configuration;
            Java.Util.Locale locale;
            // The checks are case-insensitive prefixes, so "SR-LATN-RS" also selects the second
            // branch.
            if (PreferenceManager.GetDefaultSharedPreferences(context).GetString(CfgJezikKey, CfgJezikDefaultValue).StartsWith("sr-Cyrl", StringComparison.OrdinalIgnoreCase))
            {
                locale = new Java.Util.Locale("sr");
            }
            else if (PreferenceManager.GetDefaultSharedPreferences(context).GetString(CfgJezikKey, CfgJezikDefaultValue).StartsWith("sr-Latn", StringComparison.OrdinalIgnoreCase))
            {
                locale = new Java.Util.Locale("sr", "RS");
            }
            else
            {
                // Any other value, such as "en", becomes the locale's language as it stands.
                locale = new Java.Util.Locale(PreferenceManager.GetDefaultSharedPreferences(context).GetString(CfgJezikKey, CfgJezikDefaultValue));
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                configuration.SetLocale(locale);
                LocaleList localeList = new LocaleList(locale);
                // From API 24 the default locale list is also replaced for the whole process, not
                // only for the returned context.
                LocaleList.Default = localeList;
                configuration.Locales = localeList;
                // From API 17 a separate configuration context is created instead of changing the
                // existing Resources.
                context = context.CreateConfigurationContext(configuration);
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                configuration.SetLocale(locale);
                context = context.CreateConfigurationContext(configuration);
            }
            else
            {
                configuration.Locale = locale;
                // Before API 17 the existing Resources object is updated in place, and the
                // unchanged context is wrapped.
                res.UpdateConfiguration(configuration, res.DisplayMetrics);
            }
            return new ContextWrapper(context);
        }
    }
}
