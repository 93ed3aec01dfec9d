/*
 * Shows one tour or exhibition: a header image, a share button and an HTML description above a
 * list of its items. OnCreateView builds the view once and calls Podaci, which picks Tura or
 * Izlozba from the key_frg_naziv argument. Each of them either reads the local database on a
 * worker thread and passes the result to PodaciPrikaz, or starts a request on mobile. That
 * request's completion event reaches PodaciCompleted, which stores the DataSet in ds and calls
 * PodaciPrikaz. Failures caught along these paths show linGreska, whose button reruns Podaci.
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
using Android.Text;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Preferences;
using Norvinia;
using Norvinia.Mobile;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using Shared;

namespace Norvinia
{
    public class FrgTuraLista: Android.Support.V4.App.Fragment
	{
        /// <summary>
        /// This view is inflated once and then returned on later OnCreateView calls, so data is
        /// loaded only once per fragment instance.
        /// </summary>
        View viewTuraLista;
		ImageView imgTuraLista;
		Button btnTuraListaShare;
		TextView txtTuraLista;
		ListView lstTuraLista;
		RecyclerView rclTuraLista;
		LinearLayout linProgressRound;
		LinearLayout linGreska;
        Button btnPokusajPonovo;
        Mobile.Mobile mobile;
        /// <summary>
        /// Holds the last DataSet from a remote completion. The local-database paths never set it.
        /// </summary>
        DataSet ds;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            // The null check confines inflating, handler wiring and the first load to the first
            // call. A recreated view for the same instance gets the existing view back unchanged.
            if (viewTuraLista == null)
            {
                viewTuraLista = inflater.Inflate(Resource.Layout.FrgTuraLista, container, false);
                imgTuraLista = viewTuraLista.FindViewById<ImageView>(Resource.Id.imgTuraLista);
                btnTuraListaShare = viewTuraLista.FindViewById<Button>(Resource.Id.btnTuraListaShare);
                txtTuraLista = viewTuraLista.FindViewById<TextView>(Resource.Id.txtTuraLista);
                lstTuraLista = viewTuraLista.FindViewById<ListView>(Resource.Id.lstTuraLista);
                rclTuraLista = viewTuraLista.FindViewById<RecyclerView>(Resource.Id.rclTuraLista);
                linProgressRound = viewTuraLista.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
                linGreska = viewTuraLista.FindViewById<LinearLayout>(Resource.Id.linGreska);
                btnPokusajPonovo = viewTuraLista.FindViewById<Button>(Resource.Id.btnPokusajPonovo);
                btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

                // The completion handlers are attached before Podaci starts any remote request, so
                // its result has somewhere to arrive.
                mobile = new Mobile.Mobile();
                mobile.Url = Resources.GetString(Resource.String.url);
                mobile.TuraCompleted += Mobile_TuraCompleted;
                mobile.IzlozbaCompleted += Mobile_IzlozbaCompleted;
                Podaci();
            }
			return viewTuraLista;
		}

        /// <summary>
        /// Both remote completions share this path, and the fragment argument picks the event args
        /// type to read Result from. If the argument and the event disagree, the as cast gives null
        /// and reading Result throws. The catch then shows linGreska, and the finally hides the
        /// spinner in every case.
        /// </summary>
        void PodaciCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_izlozba))
                    ds = (e as IzlozbaCompletedEventArgs).Result;
                else
                    ds = (e as TuraCompletedEventArgs).Result;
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

        /// <summary>
        /// Fills the screen from one of two sources: a DataSet from the remote service, or a tuple
        /// from the local database whose Item1 supplies the header and Item2 the items. The DataSet
        /// is used when its table has rows, and the tuple only otherwise. Callers pass null for the
        /// unused source.
        /// </summary>
        void PodaciPrikaz(DataSet ds, Tuple<List<Tura>, List<TuraItem>> tura)
        {
            // A missing key_frg_id also yields 0, which selects the fixed favourites header below.
            int tura_id = Arguments.GetInt(Resources.GetString(Resource.String.key_frg_id), 0);
            string fotoUri = string.Empty;
            string share = string.Empty;
            string opis = string.Empty;
            string tblnaziv_izgled = string.Empty;
            string tblnaziv_stavke = string.Empty;

            // The table names follow the fragment kind. For example, an izlozba fragment reads its
            // header from Izlozba and its items from IzlozbaStavke, and any other kind reads Tura
            // and TuraStavke.
            if (this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty) == Resources.GetString(Resource.String.action_frg_izlozba))
            {
                tblnaziv_izgled = "Izlozba";
                tblnaziv_stavke = "IzlozbaStavke";
            }
            else
            {
                tblnaziv_izgled = "Tura";
                tblnaziv_stavke = "TuraStavke";
            }

            // With id 0 the header comes from an asset image and resource strings, while the item
            // list below still comes from ds or tura.
            if (tura_id == 0)  // Frg Favoriti
            {
                fotoUri = "file:///android_asset/Slike/Ture/Favoriti.jpg";
                share = Resources.GetString(Resource.String.favoriti_share);
                opis = Resources.GetString(Resource.String.favoriti_opis);
            }
            else
            {
                // The ?. turns a missing table into a null count, so the test fails instead of
                // throwing. Only the first row is used.
                if(ds != null && ds.Tables.Count > 0 && ds.Tables[tblnaziv_izgled]?.Rows.Count > 0)
                {
                    fotoUri = ds.Tables[tblnaziv_izgled].Rows[0]["FotoUri"]?.ToString().Trim();
                    share = ds.Tables[tblnaziv_izgled].Rows[0]["Share"].ToString().Trim();
                    opis = ds.Tables[tblnaziv_izgled].Rows[0]["Opis"].ToString().Trim();
                }
                else if (tura?.Item1.Count > 0)
                {
                    fotoUri = tura.Item1[0].FotoUri;
                    share = tura.Item1[0].Share;
                    opis = tura.Item1[0].Opis;
                }
            }

            if (fotoUri != string.Empty)
            {
                imgTuraLista.Visibility = ViewStates.Visible;
                RequestOptions requestOptions = new RequestOptions();
                // The signature is built from the current time, so each load gets a new cache key
                // and Glide fetches the image again instead of reusing an earlier cached copy.
                ObjectKey key = new ObjectKey(DateTime.Now.ToString(Razno.kulturaEnUs));
                requestOptions.InvokeSignature(key);
                Glide.With(this).Load(fotoUri).Apply(requestOptions).Into(imgTuraLista);
            }

            if (share != string.Empty)
            {
                btnTuraListaShare.Visibility = ViewStates.Visible;
                // The lambda captures share and sends it as plain text through an ACTION_SEND
                // intent.
                btnTuraListaShare.Click += (object _sender, EventArgs _e) =>
                {
                    var intent = new Android.Content.Intent().SetAction(Android.Content.Intent.ActionSend).PutExtra(Android.Content.Intent.ExtraText, share).SetType("text/plain");
                    StartActivity(intent);
                };
            }

            if (opis != string.Empty)
            {
                txtTuraLista.Visibility = ViewStates.Visible;
                // From Android N the one-argument FromHtml is deprecated, and ModeLegacy keeps the
                // same rendering. LinkMovementMethod makes links in the description respond to
                // taps.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    txtTuraLista.SetText(Html.FromHtml(opis, FromHtmlOptions.ModeLegacy), TextView.BufferType.Normal);
                else
                    txtTuraLista.SetText(Html.FromHtml(opis), TextView.BufferType.Normal);
                txtTuraLista.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            }

            List<TuraItem> item = new List<TuraItem>();

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[tblnaziv_stavke]?.Rows.Count > 0)
            {
                foreach (DataRow detalji in ds.Tables[tblnaziv_stavke].Rows)
                {
                    // Rows whose trimmed Naziv is empty are skipped. For example, three rows where
                    // one Naziv is only spaces give two items.
                    if (detalji["Naziv"].ToString().Trim() != string.Empty)
                    {
                        // DBNull in ObjectId or Trajanje becomes null, and the other columns are
                        // read directly.
                        TuraItem tura_item = new TuraItem()
                        {
                            Id = Convert.ToInt32(detalji["Id"]),
                            Oznaka = detalji["Oznaka"].ToString().Trim(),
                            Naziv = detalji["Naziv"].ToString().Trim(),
                            Opis = detalji["Opis"].ToString().Trim(),
                            ObjekatId = detalji["ObjekatId"] == DBNull.Value ? (int?)null : Convert.ToInt32(detalji["ObjekatId"]),
                            Trajanje = detalji["Trajanje"] == DBNull.Value ? (int?)null : Convert.ToInt32(detalji["Trajanje"]),
                            Tip = detalji["Tip"].ToString().Trim(),
                            ThumbnailUri = detalji["ThumbnailUri"].ToString().Trim()
                        };
                        item.Add(tura_item);
                    }
                }
            }
            else if(tura?.Item2.Count > 0)
            {
                // item now refers to the same list object as tura.Item2, so RemoveAll drops
                // entries from that list itself. Only an exactly empty Naziv is removed here,
                // because there is no trimming on this path.
                item = tura?.Item2;
                item.RemoveAll(x => x.Naziv == string.Empty);
            }

            // An empty item list still gets a layout manager and adapter, leaving the list blank.
            rclTuraLista.SetLayoutManager(new LinearLayoutManager(this.Activity));
            rclTuraLista.SetAdapter(new RecyclerAdapterTuraList(this.Activity, item));
            rclTuraLista.NestedScrollingEnabled = false;
            rclTuraLista.AddItemDecoration(new DividerItemDecoration(this.Activity, DividerItemDecoration.Vertical));
        }

        private void Mobile_IzlozbaCompleted(object sender, IzlozbaCompletedEventArgs e)
        {
            PodaciCompleted(sender, e);
        }

        private void Mobile_TuraCompleted(object sender, TuraCompletedEventArgs e)
        {
            PodaciCompleted(sender, e);
        }

        /// <summary>
        /// Swaps the failure panel for the spinner and repeats the whole load, which Podaci again
        /// routes from the arguments.
        /// </summary>
        void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;
            Podaci();
        }

        /// <summary>
        /// Only the izlozba action goes to Izlozba. Every other value, including a missing argument
        /// read as an empty string, goes to Tura.
        /// </summary>
        void Podaci()
        {
            string frgNaziv = this.Arguments.GetString(Resources.GetString(Resource.String.key_frg_naziv), string.Empty);
            if (frgNaziv == Resources.GetString(Resource.String.action_frg_izlozba))
                Izlozba();
            else
                Tura();
        }

        /// <summary>
        /// The method is async void, so an exception thrown inside Task.Run resurfaces at await and
        /// is handled by the catch below.
        /// </summary>
        async void Tura()
        {
            try
            {
                int tura_id = Arguments.GetInt(Resources.GetString(Resource.String.key_frg_id), 0);
                int[] favoriti_id = null;
                // For id 0 the favourite ids are read from the default shared-preferences string
                // set and converted one by one. An empty set gives a zero-length array, and a
                // non-numeric entry throws FormatException into the catch. Any other id leaves
                // favoriti_id null.
                if (tura_id == 0)
                {
                    List<string> favoriti = PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetStringSet(Resources.GetString(Resource.String.favoriti), new string[] { }).ToList();
                    favoriti_id = new int[favoriti.Count];
                    for (int i = 0; i < favoriti.Count; i++)
                    {
                        favoriti_id[i] = Convert.ToInt32(favoriti[i]);
                    }
                }

                // The lokalna_baza resource picks the source. The local query runs on a worker
                // thread, and the code after await runs back on the calling thread, where the
                // views are updated. The remote branch returns right after starting the request,
                // and the spinner stays until PodaciCompleted hides it.
                if (Resources.GetBoolean(Resource.Boolean.lokalna_baza))
                {
                    Tuple<List<Tura>, List<TuraItem>> tura = null;
                    await Task.Run(() =>
                    {
                        tura = Baza.Tura(Resources.GetString(Resource.String.local_filename_baza_ture), Baza.TuraTip.Tura, Arguments.GetInt(Resources.GetString(Resource.String.key_frg_id), 0), favoriti_id, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
                    });

                    PodaciPrikaz(null, tura);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                    mobile.TuraAsync(Resources.GetString(Resource.String.db_name), tura_id, favoriti_id, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
            }
            catch (Exception ex)
            {
                // A failure in either branch ends here, so the spinner is hidden explicitly.
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Same flow as Tura but for an exhibition: there is no favourites lookup, null goes in
        /// place of the id list, and TuraTip.Izlozba is used locally.
        /// </summary>
        async void Izlozba()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.lokalna_baza))
                {
                    Tuple<List<Tura>, List<TuraItem>> tura = null;
                    await Task.Run(() =>
                    {
                        tura = Baza.Tura(Resources.GetString(Resource.String.local_filename_baza_ture), Baza.TuraTip.Izlozba, Arguments.GetInt(Resources.GetString(Resource.String.key_frg_id), 0), null, PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(Context.Resources.GetString(Resource.String.key_ini_file_jezik), Resources.GetString(Resource.String.ini_file_sr_code)));
                    });
                    PodaciPrikaz(null, tura);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                    mobile.IzlozbaAsync(Resources.GetString(Resource.String.db_name), Arguments.GetInt(Resources.GetString(Resource.String.key_frg_id), 0),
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
