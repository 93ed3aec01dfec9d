/*
 * Shows a list of exhibits either for a search text or for an object given by a type and an id,
 * all read from the fragment arguments in OnCreate. OnCreateView inflates the layout once, wires
 * the web-service completion events and the retry button, then calls Podaci to pick the mode. Each
 * mode either queries the local Baza on a background task or starts a web-service call whose
 * DataSet comes back through a Completed handler. Both routes end in PodaciPrikaz, which fills the
 * RecyclerView or shows a message when no rows came back. Failures show the error panel, whose
 * retry button runs Podaci again.
 */
using Android.App.Usage;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Graphics;
using Android.Support.V7.Preferences;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using SharedBasic;
using System;
using System.Collections.Generic;

namespace Norvinia
{
    public class FrgLista : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// The inflated root is kept in a field so that OnCreateView can hand back the same view
        /// when the fragment returns, without loading the data again.
        /// </summary>
        View viewLista;
        RecyclerView rclLista;
        TextView txtLista;
        LinearLayout linProgressRound;
        LinearLayout linGreska;
        Button btnPokusajPonovo;

        string ArgPretragaValue;
        string ArgTipObjekta;
        int ArgIdValue;

        Mobile.Mobile mobile;
        System.Data.DataSet ds;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Each argument falls back to string.Empty or 0 when its key is missing. Podaci and
            // PodaciPrikaz compare against exactly these defaults to choose a mode and a message.
            // Arguments is used without a null check, so the fragment must be created with a
            // bundle.
            ArgPretragaValue = Arguments.GetString(Resources.GetString(Resource.String.bundle_Pretraga), string.Empty);
            ArgTipObjekta = Arguments.GetString(Resources.GetString(Resource.String.bundle_TipObjekta), string.Empty);
            ArgIdValue = Arguments.GetInt(Resources.GetString(Resource.String.bundle_Id), 0);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflation, event wiring and loading happen only on the first call. Later calls, such
            // as a return from the back stack, reuse the view, and the handlers are never
            // subscribed twice.
            if (viewLista == null)
            {
                viewLista = inflater.Inflate(Resource.Layout.FrgLista, container, false);

                #region Deklaracija

                rclLista = viewLista.FindViewById<RecyclerView>(Resource.Id.rclLista);
                txtLista = viewLista.FindViewById<TextView>(Resource.Id.txtLista);
                linProgressRound = viewLista.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
                linGreska = viewLista.FindViewById<LinearLayout>(Resource.Id.linGreska);
                btnPokusajPonovo = viewLista.FindViewById<Button>(Resource.Id.btnPokusajPonovo);

                mobile = new Mobile.Mobile();
                // The endpoint comes from a string resource. Both completion handlers must be
                // attached before Podaci starts a web-service call, because results arrive only
                // through them.
                mobile.Url = Resources.GetString(Resource.String.ws_url);
                mobile.PretragaCompleted += Mobile_PretragaCompleted;
                mobile.EksponatiObjekatCompleted += Mobile_EksponatiObjekatCompleted;

                btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

                #endregion

                Podaci();
            }
            return viewLista;
        }

        private void Podaci()
        {
            // A search text takes priority over the object arguments: when both are present, only
            // Pretraga runs. Object mode needs a non-empty type and a non-zero id. With neither
            // mode possible, the error panel is shown at once and nothing loads.
            if (ArgPretragaValue != string.Empty)
            {
                Pretraga();
                return;
            }
            if (ArgTipObjekta != string.Empty && ArgIdValue != 0)
            {
                EksponatiObjekat();
                return;
            }

            linGreska.Visibility = ViewStates.Visible;
        }

        private void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            // Swaps the error panel for the progress indicator before loading again. Every load
            // path hides the indicator on success or failure.
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;
            Podaci();
        }

        private void Mobile_PretragaCompleted(object sender, Mobile.PretragaCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result of a failed call throws, so the catch turns a web-service error
                // into the error panel. The finally block hides the progress indicator in both
                // cases.
                ds = e.Result;
                PodaciPrikaz(ds, null);
            }
            catch (Exception ex)
            {
                linGreska.Visibility = ViewStates.Visible;
                Shared.Razno.LogError(Context, base.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        private void Mobile_EksponatiObjekatCompleted(object sender, Mobile.EksponatiObjekatCompletedEventArgs e)
        {
            try
            {
                // Handled the same way as the search result: a failed call throws on e.Result and
                // ends in the catch.
                ds = e.Result;
                PodaciPrikaz(ds, null);
            }
            catch (Exception ex)
            {
                linGreska.Visibility = ViewStates.Visible;
                Shared.Razno.LogError(Context, base.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Renders either a web-service DataSet (ds) or a local list (lista). Callers pass one of
        /// them and null for the other. The DataSet is checked first.
        /// </summary>
        private void PodaciPrikaz(System.Data.DataSet ds, System.Collections.Generic.List<ListaItem> lista)
        {
            // The DataSet branch needs at least one table and a non-empty Eksponati table.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables["Eksponati"].Rows.Count > 0)
            {
                List<ListaItem> lst = new List<ListaItem>();
                foreach (System.Data.DataRow dr in ds.Tables["Eksponati"].Rows)
                {
                    // Rows whose Naziv is blank after trimming are skipped. If every row is blank,
                    // this branch still returns with an empty adapter, and no message is shown.
                    if (dr["Naziv"].ToString().Trim() != string.Empty)
                    {
                        // Convert.ToInt32 throws on a DBNull or non-numeric Id. String columns are
                        // trimmed, and a DBNull becomes an empty string through ToString.
                        ListaItem li = new ListaItem
                        {
                            Id = Convert.ToInt32(dr["Id"]),
                            Oznaka = dr["Oznaka"].ToString().Trim(),
                            Naziv = dr["Naziv"].ToString().Trim(),
                            Opis = dr["Opis"].ToString().Trim(),
                            ThumbnailUri = dr["ThumbnailUri"].ToString().Trim(),
                        };
                        lst.Add(li);
                    }
                }
                rclLista.SetLayoutManager(new LinearLayoutManager(Activity));
                rclLista.SetAdapter(new RecyclerAdapterLista(Activity, lst));
                rclLista.NestedScrollingEnabled = false;
                rclLista.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));
                return;
            }
            else if (lista?.Count > 0)
            {
                rclLista.SetLayoutManager(new LinearLayoutManager(Activity));
                rclLista.SetAdapter(new RecyclerAdapterLista(Activity, lista));
                rclLista.NestedScrollingEnabled = false;
                rclLista.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));
                return;
            }
            // Reached when neither source had rows to show. In search mode, the message names the
            // search text. For the two object types tested below, it says the object has no
            // exhibits. Any other type leaves the text view visible with its layout text.
            txtLista.Visibility = ViewStates.Visible;
            if (ArgPretragaValue != string.Empty)
            {
                txtLista.Text = string.Format(Resources.GetString(Resource.String.msg_trazeni_podatak_ne_postoji), ArgPretragaValue);
                return;
            }
            if (ArgIdValue != 0 && ArgTipObjekta == Resources.GetString(Resource.String.bundle_TuraidObjekat))
            {
                txtLista.Text = Resources.GetString(Resource.String.msg_objekat_nema_eksponate);
                return;
            }
            else if (ArgIdValue != 0 && ArgTipObjekta == Resources.GetString(Resource.String.bundle_TueidObjekat))
            {
                txtLista.Text = Resources.GetString(Resource.String.msg_objekat_nema_eksponate);
                return;
            }
        }

        /// <summary>
        /// Because this method is async void and nothing awaits it, the catch here is the only
        /// place its exceptions are handled. The mod_lokalne_baze resource flag chooses the local
        /// Baza over the web service.
        /// </summary>
        private async void Pretraga()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.mod_lokalne_baze))
                {
                    System.Collections.Generic.List<ListaItem> lista = null;

                    // The Baza query runs on a pool thread and assigns lista there. The await
                    // resumes on the UI thread, so PodaciPrikaz can touch the views afterwards.
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        // The language comes from the pref_Lang shared preference and defaults to
                        // the jezik_lat string.
                        lista = Baza.Pretraga(Resources.GetString(Resource.String.aplikacija_oznaka), ArgPretragaValue, PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)));
                    });

                    PodaciPrikaz(null, lista);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                {
                    // This only starts the request. The progress indicator stays visible until
                    // Mobile_PretragaCompleted hides it.
                    mobile.PretragaAsync(Resources.GetString(Resource.String.ws_username), 0, Resources.GetString(Resource.String.aplikacija_oznaka), Mobile.NivoPublikacije.JavniIInterni, ArgPretragaValue, PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)));
                }
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Shared.Razno.LogError(Context, this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);
            }
        }

        private async void EksponatiObjekat()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.mod_lokalne_baze))
                {
                    System.Collections.Generic.List<ListaItem> lista = null;

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        // bundle_TuraidObjekat maps to Baza.ObjekatTip.Prostor. Every other type
                        // string, including bundle_TueidObjekat, maps to Eksponat.
                        lista = Baza.EksponatiObjekat(Resources.GetString(Resource.String.aplikacija_oznaka), ArgTipObjekta == Resources.GetString(Resource.String.bundle_TuraidObjekat) ? Baza.ObjekatTip.Prostor : Baza.ObjekatTip.Eksponat, ArgIdValue, PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)));
                    });

                    PodaciPrikaz(null, lista);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The same split applies to the web service: bundle_TuraidObjekat selects
                    // Turski and any other type selects Ekspozicije. The indicator is hidden later
                    // by Mobile_EksponatiObjekatCompleted.
                    mobile.EksponatiObjekatAsync(Resources.GetString(Resource.String.ws_username), 0, Resources.GetString(Resource.String.aplikacija_oznaka), ArgTipObjekta == Resources.GetString(Resource.String.bundle_TuraidObjekat) ? Mobile.ObjekatTip.Turski : Mobile.ObjekatTip.Ekspozicije, Mobile.NivoPublikacije.JavniIInterni, ArgIdValue, PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)), null);
                }
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Shared.Razno.LogError(Context, this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);
            }
        }
    }
}
