/*
 * Lists tours, exhibitions or quizzes in a RecyclerView, with the kind chosen by the key_frg_naziv
 * argument. OnCreateView builds the view once and calls Podaci, which routes to Kvizovi, Izlozbe
 * or Ture. Each either reads the local database on a worker thread and passes the list to
 * PodaciPrikaz, or starts a remote call whose completion reaches PodaciCompleted, which stores ds
 * and calls PodaciPrikaz. For the favourites action an extra entry is appended to whichever list
 * was built. Caught failures hide the spinner and show linGreska, whose button reruns Podaci.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Preferences;
using Norvinia;
using Norvinia.Mobile;
using Shared;

namespace Norvinia
{
    public class FrgTure: Android.Support.V4.App.Fragment
	{
        /// <summary>
        /// This view is built once in OnCreateView and returned again on later calls, so the list
        /// loads once per fragment instance.
        /// </summary>
        View viewTure;
        RecyclerView rclTure;
        LinearLayout linProgressRound;
        LinearLayout linGreska;
        Button btnPokusajPonovo;
        Mobile.Mobile mobile;
        /// <summary>
        /// Holds the last remote DataSet. The local paths pass null and never set it.
        /// </summary>
        DataSet ds;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            if (viewTure == null)
            {
                viewTure = inflater.Inflate(Resource.Layout.FrgTure, container, false);
                rclTure = viewTure.FindViewById<RecyclerView>(Resource.Id.rclTure);
                linProgressRound = viewTure.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
                linGreska = viewTure.FindViewById<LinearLayout>(Resource.Id.linGreska);
                btnPokusajPonovo = viewTure.FindViewById<Button>(Resource.Id.btnPokusajPonovo);

                // The completion handlers are wired before Podaci runs, so every remote result
                // reaches PodaciCompleted.
                mobile = new Mobile.Mobile();
                mobile.Url = Resources.GetString(Resource.String.url);
                mobile.TureCompleted += Mobile_TureCompleted;
                mobile.IzlozbeCompleted += Mobile_IzlozbeCompleted;
                mobile.KvizoviCompleted += Mobile_KvizoviCompleted;
                btnPokusajPonovo.Click += BtnPokusajPonovo_Click;
                Podaci();
            }
            return viewTure;
		}

        /// <summary>
        /// Hides linGreska, shows the spinner and reruns the same loader, since Podaci chooses it
        /// again from unchanged arguments.
        /// </summary>
        void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;
            Podaci();
        }

        /// <summary>
        /// The table name follows key_frg_naziv: Izlozbe for the izlozba action, Kvizovi for
        /// kvizovi, and Ture for anything else, including favourites. The DataSet is used when that
        /// table has rows, and the local list ture otherwise.
        /// </summary>
        void PodaciPrikaz(DataSet ds, List<Tura> ture)
        {
            string tblNaziv = string.Empty;
            if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_izlozba))
                tblNaziv = "Izlozbe";
            else if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_kvizovi))
                tblNaziv = "Kvizovi";
            else
                tblNaziv = "Ture";

            List<Tura> item = new List<Tura>();
            // A DataSet without this table returns null from the lookup, so the Rows access
            // throws. On the remote path PodaciCompleted catches that and shows linGreska.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[tblNaziv].Rows.Count > 0)
            {
                foreach (DataRow detalji in ds.Tables[tblNaziv].Rows)
                {
                    if (detalji["Naziv"].ToString().Trim() != string.Empty)
                    {
                        Tura tura = new Tura()
                        {
                            Id = Convert.ToInt32(detalji["Id"]),
                            Oznaka = detalji["Oznaka"].ToString().Trim(),
                            Naziv = detalji["Naziv"].ToString().Trim(),
                            Opis = detalji["Opis"].ToString().Trim(),
                            Audio = Convert.ToBoolean(detalji["Audio"]),
                            Decija = Convert.ToBoolean(detalji["Decija"]),
                            Znakovna = Convert.ToBoolean(detalji["Znakovna"]),
                            Cena = Convert.ToDouble(detalji["Cena"]),
                            Share = detalji["Share"].ToString().Trim(),
                            FotoUri = detalji["FotoUri"].ToString().Trim(),
                            Favorit = false,
                            Broj = Convert.ToInt32(detalji["Broj"])
                        };
                        item.Add(tura);
                    }
                }
            }
            else if (ture?.Count > 0)
            {
                // The local list is used as it is, without the Naziv filter applied to DataSet
                // rows.
                item = ture;
            }

            // The favourites entry is appended after all other items, so it is last in the list.
            // Its Id 0, strings and asset image match the id 0 case in FrgTuraLista. Broj counts
            // the ids in the favourites preference set, so three stored ids give Broj 3.
            if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_favoriti))
            {
                Tura tura = new Tura();
                tura.Id = 0;
                tura.Oznaka = string.Empty;
                tura.Naziv = Resources.GetString(Resource.String.favoriti_naziv);
                tura.Opis = Resources.GetString(Resource.String.favoriti_opis);
                tura.Audio = false;
                tura.Decija = false;
                tura.Znakovna = false;
                tura.Cena = 0;
                tura.Share = Resources.GetString(Resource.String.favoriti_share);
                tura.FotoUri = "file:///android_asset/Slike/Ture/Favoriti.jpg";
                tura.Favorit = true;
                tura.Broj = PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetStringSet(Resources.GetString(Resource.String.favoriti), new string[] { }).ToList().Count;
                item.Add(tura);
            }
            rclTure.SetLayoutManager(new LinearLayoutManager(this.Activity));
            // The adapter receives the key_frg_naziv value together with the items.
            rclTure.SetAdapter(new RecyclerAdapterTure(this.Activity, item, this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty)));
            rclTure.NestedScrollingEnabled = false;
            rclTure.AddItemDecoration(new DividerItemDecoration(this.Activity, DividerItemDecoration.Vertical));
        }

        /// <summary>
        /// The three remote completions share this path, and the argument chooses which event args
        /// type to read Result from. A mismatch yields null from the as cast and a throw. Any
        /// exception here shows linGreska, and the finally hides the spinner in every case.
        /// </summary>
        void PodaciCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_izlozba))
                    ds = (e as IzlozbeCompletedEventArgs).Result;
                else if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_kvizovi))
                    ds = (e as KvizoviCompletedEventArgs).Result;
                else
                    ds = (e as TureCompletedEventArgs).Result;
                PodaciPrikaz(ds, null);
            }
            catch (Exception ex)
            {
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        private void Mobile_TureCompleted(object sender, TureCompletedEventArgs e)
        {
            PodaciCompleted(sender, e);
        }

        private void Mobile_IzlozbeCompleted(object sender, IzlozbeCompletedEventArgs e)
        {
            PodaciCompleted(sender, e);
        }

        private void Mobile_KvizoviCompleted(object sender, KvizoviCompletedEventArgs e)
        {
            PodaciCompleted(sender, e);
        }

        /// <summary>
        /// Kvizovi and izlozba actions have their own loaders. Every other value, favourites and a
        /// missing argument included, loads tours.
        /// </summary>
        void Podaci()
        {
            string frgNaziv = this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty);
            if (frgNaziv == Resources.GetString(Resource.String.action_frg_kvizovi))
                Kvizovi();
            else if (frgNaziv == Resources.GetString(Resource.String.action_frg_izlozba))
                Izlozbe();
            else
                Ture();
        }

        /// <summary>
        /// The method is async void, so an exception from the worker task resurfaces at await and
        /// is handled by this catch. After await the code runs on the calling thread and can update
        /// the views. The remote branch returns after starting the request, and PodaciCompleted
        /// finishes the work.
        /// </summary>
        async void Ture()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.lokalna_baza))
                {
                    List<Tura> ture = null;
                    await Task.Run(() =>
                    {
                        ture = Baza.Ture(Resources.GetString(Resource.String.local_filename_baza_ture), Baza.TuraTip.Tura, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
                    });
                    PodaciPrikaz(null, ture);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                    mobile.TureAsync(Resources.GetString(Resource.String.db_name), 0, Resources.GetString(Resource.String.local_filename_baza_ture),
                        PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
            }
            catch (Exception ex)
            {
                // A failure in either branch swaps the spinner for linGreska here.
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Same as Ture, but it uses TuraTip.Izlozba locally and IzlozbeAsync remotely, whose
        /// result arrives through Mobile_IzlozbeCompleted.
        /// </summary>
        async void Izlozbe()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.lokalna_baza))
                {
                    List<Tura> ture = null;
                    await Task.Run(() =>
                    {
                        ture = Baza.Ture(Resources.GetString(Resource.String.local_filename_baza_ture), Baza.TuraTip.Izlozba, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
                    });
                    PodaciPrikaz(null, ture);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                    mobile.IzlozbeAsync(Resources.GetString(Resource.String.db_name), 0, Resources.GetString(Resource.String.local_filename_baza_ture),
                        PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Same as Ture, but it uses TuraTip.Kviz locally and KvizoviAsync remotely. The language
        /// code comes from preferences and defaults to ini_file_sr_code.
        /// </summary>
        async void Kvizovi()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.lokalna_baza))
                {
                    List<Tura> ture = null;
                    await Task.Run(() =>
                    {
                        ture = Baza.Ture(Resources.GetString(Resource.String.local_filename_baza_ture), Baza.TuraTip.Kviz, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
                    });
                    PodaciPrikaz(null, ture);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                    mobile.KvizoviAsync(Resources.GetString(Resource.String.db_name), 0, Resources.GetString(Resource.String.local_filename_baza_ture),
                        PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }
	}
}
