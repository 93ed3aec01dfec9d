/*
 * Static helpers shared by the activities. They hold names of DataSet tables and columns, a
 * fragment-replacement routine with back-stack handling, and typed preference writing. They also
 * play a short tone, convert dp to pixels, open a URL, copy files from assets, HTTP or an
 * expansion file, and log errors. The copy and fragment helpers catch exceptions and pass them to
 * LogError instead of rethrowing, so the log is the only sign of failure. KopirajIzObb,
 * PreferencePut, OtvoriUrl and GenerisiZvuk have no catch and let exceptions reach the caller.
 */
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.Net;
using Android.Util;
using Google.Android.Vending.Expansion.ZipFile;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using Android.OS;
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Support.V7.Preferences;

namespace Shared
{
    public class Razno
    {
        /// <summary>
        /// Kultura za unos decimalnog dela preko decimalnog zareza ('.')
        /// </summary>
        /// <returns>en-US</returns>
        public static CultureInfo kulturaEnUs
        {
            // A new CultureInfo is built on every read; it formats and parses decimals with a dot,
            // whatever the device culture is.
            get { return new System.Globalization.CultureInfo("en-US"); }
        }

        public const string tipEksponat = "E";
        public const string tipProstor = "P";
        public const string tipTranzicija = "T";

        /// <summary>
        /// These names must equal the names in the data sets they index; tableNameFotoGalerija, for
        /// example, is the same table that ActFotoGalerija reads by literal name.
        /// </summary>
        public const string tableNameMapa = "Mapa";
        public const string tableNameProstori = "Prostori";
        public const string tableNameEksponati = "Eksponati";
        public const string tableNameObjekat = "Objekat";
        public const string tableNameVideo = "Video";
        public const string tableNamePretraga = "Pretraga";
        public const string tableNameTura = "Tura";
        public const string tableNameTuraStavke = "TuraStavke";
        public const string tableNameTure = "Ture";
        public const string tableNameFotoGalerija = "FotoGalerija";


        public const string tableNameKviz = "Kviz";
        public const string tableNameKvizStavke = "KvizStavke";
        public const string tableNameKvizovi = "Kvizovi";

        public const string tableNameIzlozba = "Izlozba";
        public const string tableNameIzlozbaStavke = "IzlozbaStavke";
        public const string tableNameIzlozbe = "Izlozbe";


        public const string columnNameMapaUri = "MapaUri";
        public const string columnNameId = "Id";
        public const string columnNameIdPrethodni = "IdPrethodni";
        public const string columnNameIdSledeci = "IdSledeci";
        public const string columnNameMrId = "MrId";
        public const string columnNameNaziv = "Naziv";
        public const string columnNameNazivPrethodni = "NazivPrethodni";
        public const string columnNameNazivSledeci = "NazivSledeci";
        public const string columnNameX = "X";
        public const string columnNameY = "Y";
        public const string columnNameBrojEksponata = "BrojEksponata";
        public const string columnNameBroj = "Broj";
        public const string columnNameThumbnailUri = "ThumbnailUri";
        public const string columnNameOverlayUri = "OverlayUri";
        public const string columnNamePanoramaUri = "PanoramaUri";
        public const string columnNameFotoUri = "FotoUri";
        public const string columnNameVideoUri = "VideoUri";
        public const string columnNameAudioUri = "AudioUri";
        public const string columnNameShare = "Share";
        public const string columnNameOpis = "Opis";
        public const string columnNameProstor = "Prostor";
        public const string columnNameKolekcija = "Kolekcija";
        public const string columnNameOznaka = "Oznaka";
        public const string columnNameTip = "Tip";
        public const string columnNameObjekatId = "ObjekatId";
        public const string columnNameAudio = "Audio";
        public const string columnNameDecija = "Decija";
        public const string columnNameZnakovna = "Znakovna";
        public const string columnNameCena = "Cena";
        public const string columnNameTrajanje = "Trajanje";

        public const string columnNamePitanje = "Pitanje";
        public const string columnNameOdgovor1 = "Odgovor1";
        public const string columnNameOdgovor2 = "Odgovor2";
        public const string columnNameOdgovor3 = "Odgovor3";
        public const string columnNameOdgovor4 = "Odgovor4";
        public const string columnNameTacanOdgovor = "TacanOdgovor";
        public const string columnNameBodovi = "Bodovi";

        public const string columnNameKomentar = "Komentar";



        /// <summary>
        /// Postavlja fragment
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="fragmentManager">Fragment manager</param>
        /// <param name="clearBackStack">Brisanje back stack-a, prvog elementa: da/ne</param>
        /// <param name="containerViewId">Container view id</param>
        /// <param name="fragment">Fragment.</param>
        /// <param name="AllowOptimization">Dozvoli optimizaciju</param>
        /// <param name="tag">Tag</param>
        /// <param name="transit">Tip transit-a (FragmentTransaction.TransitFragmentOpen, itd.)</param>
        /// <param name="addToBackStack">Addovanje u back stack. <c>true</c> ako se addovanje u back stack, u suprotnom <c>false</c>.</param>
        /// <param name="name">Naziv fragmenta</param>
        public static void PostaviFragment(Context context, Android.Support.V4.App.FragmentManager fragmentManager,
                                            bool clearBackStack,
                                            int containerViewId,
                                            Android.Support.V4.App.Fragment fragment,
                                            Bundle argumenti,
                                            bool AllowOptimization,
                                            string tag,
                                            int transit,
                                            bool addToBackStack,
                                            string name)
        {
            // Forwards with addToBackStackPopBackstack set to true, so an entry already on the
            // back stack under the same name is popped before the new one is added.
            PostaviFragment(context, fragmentManager, clearBackStack, containerViewId, fragment, argumenti, AllowOptimization, tag, transit, addToBackStack, true, name);
        }


        /// <summary>
        /// Postavlja fragment
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="fragmentManager">Fragment manager</param>
        /// <param name="clearBackStack">Brisanje back stack-a, prvog elementa: da/ne</param>
        /// <param name="containerViewId">Container view id</param>
        /// <param name="fragment">Fragment.</param>
        /// <param name="AllowOptimization">Dozvoli optimizaciju</param>
        /// <param name="tag">Tag</param>
        /// <param name="transit">Tip transit-a (FragmentTransaction.TransitFragmentOpen, itd.)</param>
        /// <param name="addToBackStack">Addovanje u back stack. <c>true</c> ako se addovanje u back stack, u suprotnom <c>false</c>.</param>
        /// <param name="addToBackStackPopBackstack">Addovanje u back stack. <c>true</c> ako se addovanje u back stack, u suprotnom <c>false</c>.</param>
        /// <param name="name">Naziv fragmenta</param>
        public static void PostaviFragment(Context context, Android.Support.V4.App.FragmentManager fragmentManager,
                                            bool clearBackStack,
                                            int containerViewId,
                                            Android.Support.V4.App.Fragment fragment,
                                            Bundle argumenti,
                                            bool AllowOptimization,
                                            string tag,
                                            int transit,
                                            bool addToBackStack,
                                            bool addToBackStackPopBackstack,
                                            string name)
        {
            try
            {
                // Popping from the bottom entry inclusively removes every entry; the new fragment
                // is still added to the back stack afterwards if addToBackStack is true.
                if (clearBackStack)
                {
                    if (fragmentManager.BackStackEntryCount > 0)
                    {
                        fragmentManager.PopBackStack(fragmentManager.GetBackStackEntryAt(0).Id, Android.Support.V4.App.FragmentManager.PopBackStackInclusive);
                    }
                }
                else
                {
                    if (addToBackStack)
                    {
                        if (fragmentManager.BackStackEntryCount > 0)
                        {
                            // Popping to the name inclusively removes that entry and everything
                            // above it, so repeating a screen does not stack duplicates. With
                            // entries A, B, C and name B, both C and B go, and B is then added
                            // again; a null name pops only the top entry.
                            if (addToBackStackPopBackstack)
                            {
                                fragmentManager.PopBackStack(name, Android.Support.V4.App.FragmentManager.PopBackStackInclusive);
                            }
                        }
                    }
                }

                // Arguments are only replaced when supplied, so a fragment that already carries
                // arguments keeps them when argumenti is null.
                if (argumenti != null)
                {
                    fragment.Arguments = argumenti;
                }

                Android.Support.V4.App.FragmentTransaction fragmentTransaction = fragmentManager.BeginTransaction();
                // The optimization flag lets the fragment manager reorder and merge the operations
                // within the transaction.
                fragmentTransaction.SetAllowOptimization(AllowOptimization);
                fragmentTransaction.Replace(containerViewId, fragment, tag);
                fragmentTransaction.SetTransition(transit);
                if (addToBackStack)
                {
                    fragmentTransaction.AddToBackStack(name);
                }
                // Commit schedules the transaction asynchronously; if it is called after the
                // activity has saved state it throws, and that exception ends in the catch below.
                fragmentTransaction.Commit();
                // Disposing drops the managed wrapper's reference to the transaction; the
                // committed work is already queued with the fragment manager.
                fragmentTransaction.Dispose();
            }
            catch (Exception ex)
            {
                // Failures are logged under Razno's name and are not rethrown.
                Razno.LogError(context, typeof(Razno), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Vidljivi fragment
        /// </summary>
        /// <param name="fragmentManager">Fragment manager.</param>
        public static Android.Support.V4.App.Fragment VidljiviFragment(Android.Support.V4.App.FragmentManager fragmentManager)
        {
            // Returns the first non-null visible fragment in the manager's list order, or null
            // when none is visible.
            return fragmentManager.Fragments.FirstOrDefault(x => x != null && x.IsVisible);
        }

        /// <summary>
        /// Postavlja preference
        /// <string, bool, int, long, float, string[]>
        /// Ne podrzava setovanje HashSet<string>
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void PreferencePut<T>(Context context, string key, object value)
        {
            ISharedPreferencesEditor prefsEditor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            // T, not the runtime type of value, picks the setter, and value is unboxed to T:
            // PreferencePut<int>(ctx, key, 5L) throws InvalidCastException because a boxed long
            // cannot be unboxed to int.
            if (typeof(T) == typeof(bool))
            {
                prefsEditor.PutBoolean(key, (bool)value);
            }
            else if (typeof(T) == typeof(float))
            {
                prefsEditor.PutFloat(key, (float)value);
            }
            else if (typeof(T) == typeof(int))
            {
                prefsEditor.PutInt(key, (int)value);
            }
            else if (typeof(T) == typeof(long))
            {
                prefsEditor.PutLong(key, (long)value);
            }
            else if (typeof(T) == typeof(string))
            {
                prefsEditor.PutString(key, (string)value);
            }
            else if (typeof(T) == typeof(string[]))
            {
                // A string[] is stored as a string set, so duplicates collapse and the order is
                // not kept when read back.
                prefsEditor.PutStringSet(key, (string[])value);
            }
            // Commit writes synchronously and runs even for an unsupported T, in which case
            // nothing is stored.
            prefsEditor.Commit();
        }


        /// <summary>
        /// Generise zvuk
        /// </summary>
        /// <param name="streamType">Stream tip.</param>
        /// <param name="volume">Jacina.</param>
        /// <param name="toneType">Tip tona</param>
        /// <param name="durationMs">Trajanje u milisekundama.</param>
        public static void GenerisiZvuk(Android.Media.Stream streamType, int volume, Tone toneType, int durationMs)
        {
            // ToneGenerator holds a native audio resource, so a continuation releases it once
            // durationMs has passed. The method itself returns at once, and the release runs on a
            // thread-pool thread.
            ToneGenerator tg = new ToneGenerator(streamType, volume);
            tg.StartTone(toneType, durationMs);
            System.Threading.Tasks.Task.Delay(durationMs).ContinueWith(t => tg.Release());
        }

        /// <summary>
        /// Konvertuje dp u px.
        /// </summary>
        /// <returns>Px</returns>
        /// <param name="resources">Resources.</param>
        /// <param name="dp">Dp.</param>
        public static int dp2px(Resources resources, int dp)
        {
            // Adding 0.5 before truncating rounds to the nearest pixel: 3 dp at density 1.5 gives
            // 4.5 + 0.5 = 5, and 10 dp at density 2 gives exactly 20.
            return (int)(dp * resources.DisplayMetrics.Density + 0.5f);
        }

        /// <summary>
        /// Otvara url u web browser-u.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="url">Url.</param>
        public static void OtvoriUrl(Context context, string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            // Whichever installed app handles ACTION_VIEW for the URI is started; if none exists,
            // the exception from StartActivity reaches the caller.
            context.StartActivity(intent);
        }


        /// <summary>
        /// Postavlja locale.
        /// Ne koristi se, koristiti ContextWrapperLocale.Wrap()
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="CfgJezikKey">Config jezik key.</param>
        /// <param name="CfgJezikDefaultValue">Config jezik default value.</param>
        [Obsolete("Ne koristi se, koristiti ContextWrapperLocale.Wrap()", true)]
        public static void PostaviLocale(Context context, string CfgJezikKey, string CfgJezikDefaultValue)
        {
            // The Obsolete attribute is marked as an error, so any call fails to compile. Unlike
            // ContextWrapperLocale.Wrap, this method applies the locale by changing the given
            // context's Resources with a fresh Configuration that sets only the locale.
            Java.Util.Locale locale;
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
                locale = new Java.Util.Locale(PreferenceManager.GetDefaultSharedPreferences(context).GetString(CfgJezikKey, CfgJezikDefaultValue));
            }

            Configuration configuration = new Configuration();
            configuration.Locale = locale;
            context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Kopira asset sa 'putanjaAsset' na 'putanjaFile'
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="assetManager">Asset manager.</param>
        /// <param name="putanjaAsset">Relativna putanja do asset-a</param>
        /// <param name="putanjaFile">Pun naziv i putanja do fajla.</param>
        public static void KopirajIzAssets(Context context, AssetManager assetManager, string putanjaAsset, string putanjaFile)
        {
            try
            {
                // File.Create overwrites an existing destination, and both streams are disposed
                // even when the copy throws.
                using (System.IO.Stream input = assetManager.Open(putanjaAsset))
                using (System.IO.Stream output = File.Create(putanjaFile))
                {
                    input.CopyTo(output);
                }
            }
            catch (Exception ex)
            {
                // A missing asset or an unwritable path is only logged; the caller gets no error.
                Razno.LogError(context, typeof(Razno), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Kopira 'uri' na lokaciju 'putanjaDestination'.
        /// Ne radi sa uri gde je scheme 'content'
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="assetManager">Asset manager</param>
        /// <param name="uri">Uri.</param>
        /// <param name="putanjaDestination">Putanja destination.</param>
        public static void KopirajSaUri(Context context, AssetManager assetManager, Android.Net.Uri uri, string putanjaDestination)
        {
            try
            {
                // Only file URIs under android_asset and http or https URIs are copied. Other file
                // paths and other schemes, content included, return without copying or logging,
                // while a URI with no scheme ends in the catch.
                if (uri.Scheme.Equals("file", StringComparison.OrdinalIgnoreCase)) //asset
                {
                    if (uri.PathSegments.Count > 0 && uri.PathSegments[0].Equals("android_asset", StringComparison.OrdinalIgnoreCase))
                    {
                        string assetPath = string.Empty;
                        for (int i = 1; i < uri.PathSegments.Count; i++)
                        {
                            assetPath += (assetPath == string.Empty ? string.Empty : "/") + uri.PathSegments[i];
                        }
                        Razno.KopirajIzAssets(context, assetManager, assetPath, putanjaDestination);
                    }
                }
                else if (uri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase) ||
                        uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
                {
                    // WebClient downloads synchronously, so this blocks the calling thread until
                    // the file is written.
                    using (WebClient webClient = new WebClient())
                        webClient.DownloadFile(uri.ToString(), putanjaDestination);
                }

            }
            catch (Exception ex)
            {
                Razno.LogError(context, typeof(Razno), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Kopira iz obb file na destination.
        /// </summary>
        /// <typeparam name="T">Tip obb provider-a</typeparam>
        /// <param name="context">Context</param>
        /// <param name="assetPath">Putanja asset-a u obb file-u</param>
        /// <param name="putanjaDestination">Destination.</param>
        public static void KopirajIzObb<T>(Context context, string assetPath, string putanjaDestination) where T : APEZProvider
        {
            // The expansion file versions come from the MetaData attributes named mainVersion and
            // patchVersion on the provider type T. If either is missing, reading Value on the null
            // result throws, and with no catch here the exception reaches the caller.
            object[] attributes = typeof(T).GetCustomAttributes(typeof(Android.App.MetaDataAttribute), true);
            int mainVersion = Convert.ToInt32(attributes.Cast<Android.App.MetaDataAttribute>().FirstOrDefault(s => s.Name == "mainVersion").Value);
            int patchVersion = Convert.ToInt32(attributes.Cast<Android.App.MetaDataAttribute>().FirstOrDefault(s => s.Name == "patchVersion").Value);

            // The two version numbers select which expansion zip files are opened.
            ZipResourceFile zrfObb = Google.Android.Vending.Expansion.ZipFile.APKExpansionSupport.GetAPKExpansionZipFile(context, mainVersion, patchVersion);
            System.IO.Stream strFile = zrfObb.GetInputStream(assetPath);
            // A path that is not in the zip gives a null stream, and nothing is copied.
            if (strFile != null)
            {
                using (strFile)
                using (System.IO.Stream output = File.Create(putanjaDestination))
                {
                    strFile.CopyTo(output);
                }
            }
        }

        /// <summary>
        /// Loguje gresku
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="type">Tip</param>
        /// <param name="methodBase">MethodBase</param>
        /// <param name="ex">Izuzetak</param>
        public static void LogError(Context context, Type type, MethodBase methodBase, Exception ex)
        {
            // Collects the messages of the exception and of each inner exception, outermost first:
            // an outer "Load failed" wrapping "Timeout" gives "Load failed; Timeout".
            string msg = string.Empty;
            Exception iex = ex;
            while (iex != null)
            {
                msg += (msg == string.Empty ? string.Empty : "; ") + iex.Message;
                iex = iex.InnerException;
            }
            // The log tag is package:Type.Method(); a null context leaves the package part empty,
            // so the tag starts with the colon.
            Log.Error(context?.PackageName + ":" + type.Name + "." + methodBase.Name + "()", msg);
        }
    }
}
