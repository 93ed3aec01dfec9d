/*
 * Shows the details of one object, whose type (Eksponat, Prostor or Tranzicija) and id come from
 * the fragment's arguments, and plays its audio. OnCreateView inflates the layout once and calls
 * Objekat. Objekat either runs a local Baza query on a background thread or starts an asynchronous
 * web service call whose result arrives in Mobile_ObjekatCompleted. Both paths end in
 * ObjekatPrikaz, which reads the first object record, shows only the views that have data, wires
 * clicks that open other fragments and activities, and creates a MediaPlayer when an audio URI
 * exists. After the player is prepared, a half-second timer drives the seek bar, and OnDestroy
 * stops the timer, releases the player and unsubscribes from Signal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Preferences;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using Norvinia.Mobile;
using Shared;
using SharedBasic;
using Timer = System.Timers.Timer;


namespace Norvinia
{
    /// <summary>
    /// The fragment's arguments must carry the object type string and id under the FRG_ARG_*
    /// resource keys before it is shown. Objekat, ObjekatPrikaz and the click handlers all read
    /// those arguments again rather than caching them.
    /// </summary>
    public class FrgObjekat : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Holds the inflated root so that later OnCreateView calls return the same view tree
        /// instead of inflating and loading again.
        /// </summary>
        View viewObjekat;

        Button btnObjekatPrethodni;
        Button btnObjekatSledeci;
        ImageView imgObjekat;
        TextView txtObjekatNaziv;
        TextView txtObjekatOznaka;
        Button btnObjekatMapa;
        Button btnObjekatVideo;
        Button btnObjekatFavorit;
        Button btnObjekatLista;
        Button btnObjekatShare;
        TextView txtObjekatOpis;
        TextView txtObjekatKolekcija;
        TextView txtObjekatProstor;

        LinearLayout linObjekatPlayer;
        ImageButton ibtnPlayPause;
        SeekBar skbAudio;

        LinearLayout linProgressRound;

        LinearLayout linGreska;
        Button btnPokusajPonovo;

        /// <summary>
        /// Set while the user drags the seek bar, so that Timer_Elapsed stops writing the playback
        /// position into the bar during the drag.
        /// </summary>
        bool trackingTouch = false;

        Norvinia.Mobile.Mobile mobile;
        /// <summary>
        /// Keeps the last DataSet returned by the web service; the local database path never sets
        /// it.
        /// </summary>
        DataSet ds;

        /// <summary>
        /// Filled from the loaded record in ObjekatPrikaz, not from the arguments. The favourite,
        /// map and list handlers read it when clicked, so they rely on loading having finished.
        /// </summary>
        int objekatId;

        /// <summary>
        /// Created only when the loaded object has an audio URI, so every use outside ObjekatPrikaz
        /// either null-checks it or runs after MediaPlayer_Prepared.
        /// </summary>
        MediaPlayer mediaPlayer;
        /// <summary>
        /// A System.Timers timer, so its Elapsed event runs off the UI thread; it exists only after
        /// the player is prepared.
        /// </summary>
        Timer timer;

        /// <summary>
        /// Subscribes in OnCreate and unsubscribes in OnDestroy, so the handler stays attached for
        /// the fragment's whole life, across view recreation.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Signal.SignalSet += Signal_SignalSet;
        }

        /// <summary>
        /// Reacts only to Audio signals, pausing this fragment's player so that two audio sources
        /// do not play at once; other signal types are ignored.
        /// </summary>
        void Signal_SignalSet(object sender, SignalSetEventArgs e)
        {
            if (e.SignalTip == Signal.SignalTip.Audio)
            {
                this.MediaPlayerPause();
            }
        }

        /// <summary>
        /// Reads the stored favourites each time rather than keeping a flag, so the star icon
        /// matches preferences even after another screen has changed them.
        /// </summary>
        void PodesiBtnObjekatFavorit()
        {
             string[] favoriti;
             if (this.JesteFavorit(out favoriti))
             {
                 this.btnObjekatFavorit.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_favorite_starred, 0, 0);
             }
             else
             {
                 this.btnObjekatFavorit.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.ic_favorite_unstarred, 0, 0);
             }
        }

        /// <summary>
        /// Returns whether the current objekatId is in the favourites set and hands back the whole
        /// set, so the click handler can edit and save it without a second read. For example, a
        /// stored set {"12","40"} with objekatId 40 gives true.
        /// </summary>
        bool JesteFavorit(out string[] favoriti)
        {
            var sharedpreferences = PreferenceManager.GetDefaultSharedPreferences(this.Activity);
            // An empty array is the default, so with no saved favourites the result is false
            // rather than an error; the set is copied into an array for LINQ and editing.
            favoriti = sharedpreferences.GetStringSet(this.Resources.GetString(Resource.String.PREF_FAVORITI), new string[0]).ToArray();
            // Ids are stored as strings formatted with the en-US culture, so the comparison must
            // use the same formatting as the add and remove calls in the favourite click handler.
            var nadjen = favoriti.FirstOrDefault(x => x == this.objekatId.ToString(Razno.kulturaEnUs));

            return (nadjen != null);
        }

        /// <summary>
        /// The whole setup, including the service client and the data load, runs only when
        /// viewObjekat is still null. A later call returns the cached view with its state
        /// unchanged.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (viewObjekat == null)
            {
                viewObjekat = inflater.Inflate(Resource.Layout.FrgObjekat, container, false);
                this.btnObjekatPrethodni = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatPrethodni);
                this.btnObjekatSledeci = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatSledeci);
                this.imgObjekat = viewObjekat.FindViewById<ImageView>(Resource.Id.imgObjekat);
                this.txtObjekatNaziv = viewObjekat.FindViewById<TextView>(Resource.Id.txtObjekatNaziv);
                this.txtObjekatOznaka = viewObjekat.FindViewById<TextView>(Resource.Id.txtObjekatOznaka);
                this.btnObjekatMapa = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatMapa);
                this.btnObjekatVideo = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatVideo);
                this.btnObjekatFavorit = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatFavorit);
                this.btnObjekatLista = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatLista);
                this.btnObjekatShare = viewObjekat.FindViewById<Button>(Resource.Id.btnObjekatShare);
                this.txtObjekatOpis = viewObjekat.FindViewById<TextView>(Resource.Id.txtObjekatOpis);
                this.txtObjekatKolekcija = viewObjekat.FindViewById<TextView>(Resource.Id.txtObjekatKolekcija);
                this.txtObjekatProstor = viewObjekat.FindViewById<TextView>(Resource.Id.txtObjekatProstor);

                this.linObjekatPlayer = viewObjekat.FindViewById<LinearLayout>(Resource.Id.linObjekatPlayer);
                this.ibtnPlayPause = viewObjekat.FindViewById<ImageButton>(Resource.Id.ibtnPlayPause);
                this.skbAudio = viewObjekat.FindViewById<SeekBar>(Resource.Id.skbAudio);

                this.linProgressRound = viewObjekat.FindViewById<LinearLayout>(Resource.Id.linProgressRound);

                this.linGreska = viewObjekat.FindViewById<LinearLayout>(Resource.Id.linGreska);
                this.btnPokusajPonovo = viewObjekat.FindViewById<Button>(Resource.Id.btnPokusajPonovo);
                // Retry is the only handler wired before loading; the other buttons get their
                // handlers in ObjekatPrikaz, once it is known which ones apply.
                this.btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

                // The client is created before Objekat runs, because the remote branch calls
                // ObjekatAsync on it and the completion event must already be subscribed.
                this.mobile = new Norvinia.Mobile.Mobile();
                this.mobile.Url = this.Resources.GetString(Resource.String.WEBSERVIS_URL);
                this.mobile.ObjekatCompleted += Mobile_ObjekatCompleted;

                // Starts the load without waiting; the view is returned at once while the progress
                // layout stays visible until loading ends or fails.
                this.Objekat();
            }
            
            return viewObjekat;
        }

        /// <summary>
        /// Hides the error panel and shows progress again before reloading, the reverse of what the
        /// catch block in Objekat sets.
        /// </summary>
        void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            this.linGreska.Visibility = ViewStates.Gone;
            this.linProgressRound.Visibility = ViewStates.Visible;
            this.Objekat();
        }

        /// <summary>
        /// The INTERNO resource flag picks the source: true queries the local database inside the
        /// app, false calls the web service. An exception thrown here, including one from the
        /// awaited background task, hides the progress view and shows the error panel with its
        /// retry button.
        /// </summary>
        async void Objekat()
        {
            try
            {
            // In this branch ObjekatPrikaz runs right after the await, back on the calling
            // context, so it can touch views directly.
            if (this.Resources.GetBoolean(Resource.Boolean.INTERNO))
            {
                Baza.ObjekatTip objekatTip;
                // The type argument is compared with localized resource strings. Any value that is
                // neither Eksponat nor Prostor, including a missing argument, is queried as
                // Tranzicija.
                if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Eksponat))
                {
                    objekatTip = Baza.ObjekatTip.Eksponat;
                }
                else if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Prostor))
                {
                    objekatTip = Baza.ObjekatTip.Prostor;
                }
                else
                {
                    objekatTip = Baza.ObjekatTip.Tranzicija;
                }

                Tuple<List<Objekat>, List<Video>> objekat = null;
                // The database call runs on a thread-pool thread so the UI stays responsive; it
                // captures the id, the MrId argument (0 when absent) and the map language
                // preference, defaulting to the Engleski resource string.
                await Task.Run(() =>
                {
                    objekat = Baza.Objekat(this.Resources.GetString(Resource.String.BAZA_Naziv), objekatTip, this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), 0), this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_MRID), 0), PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(this.Context.Resources.GetString(Resource.String.PREF_MAPA_JEZIK), this.Resources.GetString(Resource.String.Engleski)));
                });
                // Passes null for the DataSet so ObjekatPrikaz takes its list-based branch.
                this.ObjekatPrikaz(null, objekat);
                this.linProgressRound.Visibility = ViewStates.Gone;
            }
            else
            {
                // Records where the screen was opened from, taken from the FRG_ARG_IZVOR argument:
                // a QR scan, a BLE trigger, or plain Android when the value matches neither.
                Izvor izvor;
                var tekst = this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_IZVOR), string.Empty);
                if (tekst == this.Resources.GetString(Resource.String.Qr))
                {
                    izvor = Izvor.AndroidQr;
                }
                else if (tekst == this.Resources.GetString(Resource.String.Ble))
                {
                    izvor = Izvor.AndroidBle;
                }
                else
                {
                    izvor = Izvor.Android;
                }

                // Each branch sends the same request apart from the type value; the call returns
                // at once and the result comes back through Mobile_ObjekatCompleted.
                if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Eksponat))
                {
                    this.mobile.ObjekatAsync(this.Resources.GetString(Resource.String.VERZIJA_SERVISA), 0, this.Resources.GetString(Resource.String.BAZA_Naziv), izvor, ObjekatTip.Eksponat, NivoPublikacije.JavniIInterni, this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), 0), this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_MRID), 0), PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(this.Context.Resources.GetString(Resource.String.PREF_MAPA_JEZIK), this.Resources.GetString(Resource.String.Engleski)));
                }
                else if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Prostor))
                {
                    this.mobile.ObjekatAsync(this.Resources.GetString(Resource.String.VERZIJA_SERVISA), 0, this.Resources.GetString(Resource.String.BAZA_Naziv), izvor, ObjekatTip.Prostor, NivoPublikacije.JavniIInterni, this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), 0), this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_MRID), 0), PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(this.Context.Resources.GetString(Resource.String.PREF_MAPA_JEZIK), this.Resources.GetString(Resource.String.Engleski)));
                }
                else if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Tranzicija))
                {
                    this.mobile.ObjekatAsync(this.Resources.GetString(Resource.String.VERZIJA_SERVISA), 0, this.Resources.GetString(Resource.String.BAZA_Naziv), izvor, ObjekatTip.Tranzicija, NivoPublikacije.JavniIInterni, this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), 0), this.Arguments.GetInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_MRID), 0), PreferenceManager.GetDefaultSharedPreferences(this.Activity).GetString(this.Context.Resources.GetString(Resource.String.PREF_MAPA_JEZIK), this.Resources.GetString(Resource.String.Engleski)));
                }
            }
            }
            catch (Exception ex)
            {
                // Hiding progress here matters for the local path, where no completion event
                // follows. In the remote path only the request start is covered; later failures
                // land in Mobile_ObjekatCompleted.
                this.linProgressRound.Visibility = ViewStates.Gone;
                this.linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(this.Context, this.GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Stores the returned DataSet and renders it. A failure while reading the result or
        /// filling the views shows the error panel, and the finally block hides progress in both
        /// cases.
        /// </summary>
        void Mobile_ObjekatCompleted(object sender, Norvinia.Mobile.ObjekatCompletedEventArgs e)
        {
            try
            {
                this.ds = e.Result;
                this.ObjekatPrikaz(this.ds, null);
            }
            catch (Exception ex)
            {
                this.linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(this.Context, this.GetType(), MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Runs after both success and failure, so the spinner never stays on screen after
                // a response arrives.
                this.linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Takes data from the DataSet when it has tables, otherwise from the tuple; callers pass
        /// exactly one of them. Every value starts as empty or zero, and the checks below show a
        /// view or wire a button only when its value is non-empty or positive, so missing data just
        /// leaves that part hidden.
        /// </summary>
        void ObjekatPrikaz(DataSet ds, Tuple<List<Objekat>, List<Video>> objekat)
        {
            var naziv = string.Empty;
            var oznaka = string.Empty;
            int? idPrethodni = null;
            var nazivPrethodni = string.Empty;
            int? idSledeci = null;
            var nazivSledeci = string.Empty;
            var fotoUri = string.Empty;
            int mrId = 0;
            int x = 0;
            int y = 0;
            var brojEksponata = 0;
            var share = string.Empty;
            var opis = string.Empty;
            var kolekcija = string.Empty;
            var prostor = string.Empty;
            var audioUri = string.Empty;

            // Only the first row of the Objekat table is read; further rows are ignored.
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables["Objekat"]?.Rows.Count > 0)
                {
                    // Id is converted without a fallback, so a DBNull or non-numeric Id throws and
                    // ends up in the caller's error handling.
                    objekatId = Convert.ToInt32(ds.Tables["Objekat"].Rows[0]["Id"]);
                    naziv = ds.Tables["Objekat"].Rows[0]["Naziv"]?.ToString().Trim();
                    oznaka = ds.Tables["Objekat"].Rows[0]["Oznaka"]?.ToString().Trim();
                    idPrethodni = ds.Tables["Objekat"].Rows[0]["IdPrethodni"].TryInt();
                    nazivPrethodni = ds.Tables["Objekat"].Rows[0]["NazivPrethodni"]?.ToString().Trim();
                    idSledeci = ds.Tables["Objekat"].Rows[0]["IdSledeci"].TryInt();
                    nazivSledeci = ds.Tables["Objekat"].Rows[0]["NazivSledeci"]?.ToString().Trim();
                    fotoUri = ds.Tables["Objekat"].Rows[0]["FotoUri"]?.ToString().Trim();
                    mrId = ds.Tables["Objekat"].Rows[0]["MrId"].TryInt() ?? 0;
                    x = ds.Tables["Objekat"].Rows[0]["X"].TryInt() ?? 0;
                    y = ds.Tables["Objekat"].Rows[0]["Y"].TryInt() ?? 0;
                    brojEksponata = ds.Tables["Objekat"].Rows[0]["BrojEksponata"].TryInt() ?? 0;
                    // These cells are read without the null-conditional operator; a DBNull cell
                    // becomes an empty string through ToString and keeps its view hidden.
                    share = ds.Tables["Objekat"].Rows[0]["Share"].ToString().Trim();
                    opis = ds.Tables["Objekat"].Rows[0]["Opis"].ToString().Trim();
                    kolekcija = ds.Tables["Objekat"].Rows[0]["Kolekcija"].ToString().Trim();
                    prostor = ds.Tables["Objekat"].Rows[0]["Prostor"].ToString().Trim();
                    audioUri = ds.Tables["Objekat"].Rows[0]["AudioUri"]?.ToString().Trim();
                }
            }
            else if (objekat?.Item1.Count > 0)
            {
                // In the list branch a missing previous or next id is turned into 0 instead of
                // null, which the later "> 0" checks treat the same as absent.
                objekatId = objekat.Item1[0].Id;
                naziv = objekat.Item1[0].Naziv ?? string.Empty;
                oznaka = objekat.Item1[0].Oznaka ?? string.Empty;
                idPrethodni = objekat.Item1[0].IdPrethodni ?? 0;
                nazivPrethodni = objekat.Item1[0].NazivPrethodni ?? string.Empty;
                idSledeci = objekat.Item1[0].IdSledeci ?? 0;
                nazivSledeci = objekat.Item1[0].NazivSledeci ?? string.Empty;
                fotoUri = objekat.Item1[0].FotoUri ?? string.Empty;
                mrId = objekat.Item1[0].MrId;
                x = objekat.Item1[0].X;
                y = objekat.Item1[0].Y;
                brojEksponata = objekat.Item1[0].BrojEksponata;
                share = objekat.Item1[0].Share ?? string.Empty;
                opis = objekat.Item1[0].Opis ?? string.Empty;
                kolekcija = objekat.Item1[0].Kolekcija ?? string.Empty;
                prostor = objekat.Item1[0].Prostor ?? string.Empty;
                audioUri = objekat.Item1[0].AudioUri ?? string.Empty;
            }

            // The two arrays are grown together, so index i in the name array always matches index
            // i in the URI array; the video chooser depends on this pairing.
            var videoNazivArray = new string[0];
            var videoUriArray = new string[0];
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables["Video"]?.Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables["Video"].Rows)
                    {
                        var videoNaziv = row["Naziv"]?.ToString();
                        var videoUri = row["VideoUri"]?.ToString();
                        // A video is kept only when both its name and its URI differ from an empty
                        // string.
                        if (videoNaziv != string.Empty && videoUri != string.Empty)
                        {
                            var videoNazivList = videoNazivArray.ToList();
                            videoNazivList.Add(videoNaziv);
                            videoNazivArray = videoNazivList.ToArray();

                            var videoUriList = videoUriArray.ToList();
                            videoUriList.Add(videoUri);
                            videoUriArray = videoUriList.ToArray();
                        }
                    }
                }
            }
            else if (objekat?.Item2.Count > 0)
            {
                foreach (var video in objekat.Item2)
                {
                    var videoNaziv = video.Naziv;
                    var videoUri = video.VideoUri;
                    if (videoNaziv != string.Empty && videoUri != string.Empty)
                    {
                        var videoNazivList = videoNazivArray.ToList();
                        videoNazivList.Add(videoNaziv);
                        videoNazivArray = videoNazivList.ToArray();

                        var videoUriList = videoUriArray.ToList();
                        videoUriList.Add(videoUri);
                        videoUriArray = videoUriList.ToArray();
                    }
                }
            }

            // Each text view is made visible only when it has text, leaving its layout visibility
            // otherwise untouched.
            if (naziv != string.Empty)
            {
                this.txtObjekatNaziv.Visibility = ViewStates.Visible;
                this.txtObjekatNaziv.Text = naziv;
            }
            if (oznaka != string.Empty)
            {
                this.txtObjekatOznaka.Visibility = ViewStates.Visible;
                this.txtObjekatOznaka.Text = oznaka;
            }

            // Previous and next navigation is offered only when no fragment tagged with FrgTura's
            // full name is found in the activity's fragment manager.
            var frgTura = this.Activity.SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);
            if (frgTura == null || frgTura.GetType() != typeof(FrgTura))
            {
                // The clicks open a new FrgObjekat of the same type, with the neighbour's id, in
                // the master content container.
                if (idPrethodni != null && idPrethodni > 0)
                {
                    this.btnObjekatPrethodni.Visibility = ViewStates.Visible;
                    if (nazivPrethodni != string.Empty)
                    {
                        this.btnObjekatPrethodni.Text = nazivPrethodni;
                    }
                    // The lambda captures the local idPrethodni, so the click uses the id loaded
                    // at render time.
                    btnObjekatPrethodni.Click += delegate
                    {
                        Bundle argFrgObjekat = new Bundle();
                        argFrgObjekat.PutString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty));
                        argFrgObjekat.PutInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), idPrethodni.Value);
                        Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), argFrgObjekat, true, typeof(FrgObjekat).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgObjekat).FullName);
                    };
                }
                if (idSledeci != null && idSledeci > 0)
                {
                    this.btnObjekatSledeci.Visibility = ViewStates.Visible;
                    if (nazivSledeci != string.Empty)
                    {
                        this.btnObjekatSledeci.Text = nazivSledeci;
                    }
                    btnObjekatSledeci.Click += delegate
                    {
                        Bundle argFrgObjekat = new Bundle();
                        argFrgObjekat.PutString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty));
                        argFrgObjekat.PutInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), idSledeci.Value);
                        Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), argFrgObjekat, true, typeof(FrgObjekat).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgObjekat).FullName);
                    };
                }
                // When only one neighbour exists, the other button becomes Invisible rather than
                // Gone, so it keeps its space and the visible button stays in place.
                if (this.btnObjekatPrethodni.Visibility == ViewStates.Visible && this.btnObjekatSledeci.Visibility != ViewStates.Visible)
                {
                    this.btnObjekatSledeci.Visibility = ViewStates.Invisible;
                }
                else if (this.btnObjekatPrethodni.Visibility != ViewStates.Visible && this.btnObjekatSledeci.Visibility == ViewStates.Visible)
                {
                    this.btnObjekatPrethodni.Visibility = ViewStates.Invisible;
                }
            }
            // Any non-empty FotoUri shows the image; Glide loads it asynchronously into the
            // ImageView.
            if (fotoUri != string.Empty)
            {
                this.imgObjekat.Visibility = ViewStates.Visible;
                var options = new RequestOptions();
                // A signature built from the current time gives each load a new Glide cache key,
                // so an image cached under an earlier key is not reused.
                ObjectKey signature = new ObjectKey(DateTime.Now.ToString(Razno.kulturaEnUs));
                options.InvokeSignature(signature);
                Glide.With(this).Load(fotoUri).Apply(options).Into(imgObjekat);
                // Tapping the photo opens the gallery activity with the object's MrId, for every
                // type except Tranzicija.
                if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) != this.Resources.GetString(Resource.String.Tranzicija))
                {
                    imgObjekat.Click += delegate
                    {
                        var intent = new Intent(this.Activity, typeof(ActFotoGalerija));
                        intent.PutExtra(this.Resources.GetString(Resource.String.FRG_INTENT_EXTRA_MR_ID), mrId);
                        this.StartActivity(intent);
                    };
                }
            }
            // The map button needs a name and both coordinates above zero; an object at X or Y of
            // 0 gets no map button.
            if (naziv != string.Empty && x > 0 && y > 0)
            {
                this.btnObjekatMapa.Visibility = ViewStates.Visible;
                btnObjekatMapa.Click += delegate
                {
                    // Inside a tour, the map shows this item and the following tour items rather
                    // than a single layer. The matching item needs the same ObjekatId and a Tip of
                    // "P" for Prostor or "E" for any other type.
                    if (this.ParentFragment?.GetType() == typeof(FrgTura))
                    {
                        var turaItem = ((FrgTura)this.ParentFragment).listaTuraItem.FirstOrDefault(l => l.ObjekatId == this.objekatId && l.Tip == (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Prostor) ? "P" : "E"));
                        if (turaItem != null)
                        {
                            var index = ((FrgTura)this.ParentFragment).listaTuraItem.IndexOf(turaItem);
                            var listaTuraItemFrgMapa = new List<TuraItem>();
                            // Starting at the matched item, only "E" and "P" entries are
                            // collected, at most 5. For Tips E, T, P, E, P, E, E from that index,
                            // the list becomes E, P, E, P, E and the loop stops.
                            for (int i = index; i < ((FrgTura)this.ParentFragment).listaTuraItem.Count; i++)
                            {
                                if (((FrgTura)this.ParentFragment).listaTuraItem[i].Tip == "E" || ((FrgTura)this.ParentFragment).listaTuraItem[i].Tip == "P")
                                {
                                    listaTuraItemFrgMapa.Add(((FrgTura)this.ParentFragment).listaTuraItem[i]);
                                }

                                if (listaTuraItemFrgMapa.Count >= 5)
                                {
                                    break;
                                }
                            }

                            Bundle argFrgMapa = new Bundle();
                            argFrgMapa.PutParcelableArrayList(this.Resources.GetString(Resource.String.FRG_ARG_FRG_MAPA_LISTA_TURA_ITEM), listaTuraItemFrgMapa.ToArray());
                            Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgMapa(), argFrgMapa, false, typeof(FrgMapa).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgMapa).FullName);
                            // Returning here skips the single-layer map below; it is used when no
                            // matching tour item is found or the parent is not a tour.
                            return;
                        }
                    }

                    // Outside a tour, the map opens the exhibit or space layer centred on this
                    // object; a Tranzicija object matches neither branch, so the click does
                    // nothing.
                    if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Eksponat))
                    {
                        Bundle argFrgMapa = new Bundle();
                        argFrgMapa.PutString(this.Resources.GetString(Resource.String.FRG_ARG_FRG_MAPA_SLOJ_TIP), this.Resources.GetString(Resource.String.mapaSlojEksponati));
                        argFrgMapa.PutInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), this.objekatId);
                        Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgMapa(), argFrgMapa, false, typeof(FrgMapa).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgMapa).FullName);
                    }
                    else if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Prostor))
                    {
                        Bundle argFrgMapa = new Bundle();
                        argFrgMapa.PutString(this.Resources.GetString(Resource.String.FRG_ARG_FRG_MAPA_SLOJ_TIP), this.Resources.GetString(Resource.String.mapaSlojProstori));
                        argFrgMapa.PutInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), this.objekatId);
                        Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgMapa(), argFrgMapa, false, typeof(FrgMapa).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgMapa).FullName);
                    }
                };
            }
            // The video button appears only if at least one named video with a URI survived the
            // filter above.
            if (videoNazivArray.Length != 0)
            {
                this.btnObjekatVideo.Visibility = ViewStates.Visible;
                btnObjekatVideo.Click += delegate
                {
                    // The chooser lists the video names; choosing one pauses any audio, then
                    // starts the video activity with the URI at the same index.
                    new Android.App.AlertDialog.Builder(this.Activity).SetTitle(this.Resources.GetString(Resource.String.VideoOdaberiteVideo)).SetItems(videoNazivArray, delegate (object dialogSender, DialogClickEventArgs args)
                        {
                            this.mediaPlayer?.Pause();
                            var intent = new Intent(this.Activity, typeof(ActVideo));
                            intent.PutExtra(this.Resources.GetString(Resource.String.FRG_INTENT_EXTRA_VIDEO_URI), videoUriArray[args.Which]);
                            this.StartActivity(intent);
                        }).Show();
                };
            }
            // Favourites exist only for Eksponat objects; the icon is set from preferences before
            // the click handler is attached.
            if (this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty) == this.Resources.GetString(Resource.String.Eksponat))
            {
                this.btnObjekatFavorit.Visibility = ViewStates.Visible;
                this.PodesiBtnObjekatFavorit();
                // Each click reads the saved set again, toggles this id, writes the whole array
                // back and refreshes the icon. For example, {"12","40"} with id 40 becomes {"12"},
                // and clicking again gives {"12","40"}.
                btnObjekatFavorit.Click += delegate
                {
                    bool jeFavorit;
                    string[] favoriti;
                    jeFavorit = this.JesteFavorit(out favoriti);
                    var favoritiList = favoriti.ToList();
                    if (jeFavorit)
                    {
                        // List.Remove drops only the first matching entry.
                        favoritiList.Remove(this.objekatId.ToString(Razno.kulturaEnUs));
                    }
                    else
                    {
                        favoritiList.Add(this.objekatId.ToString(Razno.kulturaEnUs));
                    }
                    favoriti = favoritiList.ToArray();
                    Razno.PreferencePut<string[]>(this.Activity, this.Resources.GetString(Resource.String.PREF_FAVORITI), favoriti);
                    this.PodesiBtnObjekatFavorit();
               };
            }
            // The list button opens FrgLista for this object with the same type argument, without
            // a transition animation.
            if (brojEksponata > 0)
            {
                this.btnObjekatLista.Visibility = ViewStates.Visible;
                // The count is added to the button's existing text, so "Lista" with 7 exhibits
                // reads "Lista (7)".
                this.btnObjekatLista.Text += " (" + brojEksponata + ")";
                btnObjekatLista.Click += delegate
                {
                    Bundle argFrgLista = new Bundle();
                    argFrgLista.PutString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), this.Arguments.GetString(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), string.Empty));
                    argFrgLista.PutInt(this.Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), this.objekatId);
                    Razno.PostaviFragment(this.Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgLista(), argFrgLista, false, typeof(FrgLista).FullName, Android.Support.V4.App.FragmentTransaction.TransitNone, true, typeof(FrgLista).FullName);
                };
            }
            // Sharing sends the Share text as plain text through the system's ACTION_SEND intent.
            if (share != string.Empty)
            {
                this.btnObjekatShare.Visibility = ViewStates.Visible;
                btnObjekatShare.Click += delegate
                {
                    // The intent names no target package, so Android resolves it to an app that
                    // accepts plain-text shares.
                    var shareIntent = new Intent().SetAction(Intent.ActionSend).PutExtra(Intent.ExtraText, share).SetType("text/plain");
                    this.StartActivity(shareIntent);
                };
            }
            // The description is HTML. On Android N and later it is parsed with CSS colours
            // enabled; older versions use the single-argument FromHtml overload, which exists only
            // there.
            if (opis != string.Empty)
            {
                this.txtObjekatOpis.Visibility = ViewStates.Visible;
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    this.txtObjekatOpis.SetText(Html.FromHtml(opis, FromHtmlOptions.OptionUseCssColors), TextView.BufferType.Normal);
                }
                else
                {
                    this.txtObjekatOpis.SetText(Html.FromHtml(opis), TextView.BufferType.Normal);
                }
                // LinkMovementMethod makes links in the parsed HTML open when tapped.
                this.txtObjekatOpis.MovementMethod = LinkMovementMethod.Instance;
            }
            if (kolekcija != string.Empty)
            {
                this.txtObjekatKolekcija.Visibility = ViewStates.Visible;
                this.txtObjekatKolekcija.Text = kolekcija;
            }
            if (prostor != string.Empty)
            {
                this.txtObjekatProstor.Visibility = ViewStates.Visible;
                this.txtObjekatProstor.Text = prostor;
            }

            #region Player

            // The Audio signal is sent before the new player is created, so a handler that pauses
            // on Audio, such as Signal_SignalSet, cannot pause the player built below.
            Signal.SetSignal(Signal.SignalTip.Audio);
            if (audioUri != string.Empty)
            {
                // Audio attributes mark the player as music playback; preparation is asynchronous
                // and playback starts in MediaPlayer_Prepared.
                mediaPlayer = new MediaPlayer();
                mediaPlayer.Reset();
                var audioAttributes = new AudioAttributes.Builder().SetFlags(AudioFlags.None).SetLegacyStreamType(global::Android.Media.Stream.Music).Build();
                mediaPlayer.SetAudioAttributes(audioAttributes);

                var uri = Android.Net.Uri.Parse(audioUri);
                if (uri.Scheme == "file" && uri.PathSegments[0] == "android_asset")
                {
                    var putanja = string.Empty;
                    // Segment 0 is the android_asset marker, so the loop starts at 1 and adds a
                    // slash only between later segments.
                    for (int i = 1; i < uri.PathSegments.Count; i++)
                    {
                        putanja += (putanja == string.Empty ? string.Empty : "/") + uri.PathSegments[i];
                    }
                    // OpenFd gives a descriptor into the APK, which SetDataSource uses; it is
                    // closed straight after, once the player has its source.
                    var afd = this.Activity.Assets.OpenFd(putanja);
                    mediaPlayer.SetDataSource(afd);
                    afd.Close();
                }
                else if (uri.Scheme == "http" || uri.Scheme == "https" || uri.Scheme == "content")
                {
                    // Network and content URIs are passed to the player directly, resolved with
                    // the activity as context.
                    mediaPlayer.SetDataSource(this.Activity, uri);
                }
                // Preparation runs in the background; MediaPlayer_Prepared fires when it finishes.
                mediaPlayer.Prepared += MediaPlayer_Prepared;
                mediaPlayer.PrepareAsync();
            }

            #endregion
        }

        /// <summary>
        /// Runs once preparation finishes. It starts playback from the beginning, wires the
        /// controls, sizes the seek bar and starts the position timer, then reveals the player
        /// panel, so the controls are never visible before the duration is known.
        /// </summary>
        void MediaPlayer_Prepared(object sender, EventArgs e)
        {
            mediaPlayer.SeekTo(0);
            mediaPlayer.Start();
            this.PodesiIbtnPlayPause();
            ibtnPlayPause.Click += IbtnPlayPause_Click;
            // The seek bar range is the track length in milliseconds, so its progress value can be
            // passed straight to SeekTo and set from CurrentPosition.
            skbAudio.Max = mediaPlayer.Duration;
            skbAudio.StartTrackingTouch += SkbAudio_StartTrackingTouch;
            skbAudio.StopTrackingTouch += SkbAudio_StopTrackingTouch;
            // Every 500 ms Timer_Elapsed moves the bar and refreshes the play or pause icon, so
            // changes made elsewhere, such as a pause from Signal or the video chooser, appear
            // within half a second.
            timer = new Timer() { Interval = 500 };
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            this.linObjekatPlayer.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Toggles between playing and paused and updates the icon right away, instead of waiting
        /// for the next timer tick.
        /// </summary>
        void IbtnPlayPause_Click(object sender, EventArgs e)
        {
            if (mediaPlayer.IsPlaying)
            {
                mediaPlayer.Pause();
            }
            else
            {
                mediaPlayer.Start();
            }
            this.PodesiIbtnPlayPause();
        }

        /// <summary>
        /// When the drag ends, updates from the timer resume and playback jumps to the dropped
        /// position, which is in milliseconds because Max equals the duration.
        /// </summary>
        void SkbAudio_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            this.trackingTouch = false;
            mediaPlayer.SeekTo(e.SeekBar.Progress);

            // Letting go of the seek bar also resumes paused audio.
            if (!mediaPlayer.IsPlaying)
            {
                mediaPlayer.Start();
            }
        }

        /// <summary>
        /// Only sets the flag; the seek itself happens when the drag ends.
        /// </summary>
        void SkbAudio_StartTrackingTouch(object sender, SeekBar.StartTrackingTouchEventArgs e)
        {
            this.trackingTouch = true;
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so the view updates are posted to
        /// the UI thread.
        /// </summary>
        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The null check on mediaPlayer runs inside the posted action, just before the player
            // is used.
            this.Activity.RunOnUiThread(() =>
            {
            if (!this.trackingTouch && mediaPlayer != null)
            {
                skbAudio.Progress = mediaPlayer.CurrentPosition;
            }
            this.PodesiIbtnPlayPause();
            });
        }

        /// <summary>
        /// Shows the pause icon only while audio is playing; a missing player shows the play icon.
        /// </summary>
        void PodesiIbtnPlayPause()
        {
            this.ibtnPlayPause.SetImageResource(mediaPlayer?.IsPlaying == true ? Resource.Drawable.ic_media_pause : Resource.Drawable.ic_media_play);
        }

        /// <summary>
        /// Playback is not paused here, so audio keeps playing while the fragment is paused;
        /// pausing happens through MediaPlayerPause, the video chooser or an Audio signal.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// The timer is closed first, so no new tick reads the player while it is being released;
        /// the player is then stopped, released and cleared. Each step null-checks, so it is
        /// harmless when no audio was ever loaded.
        /// </summary>
        void MediaPlayerKill()
        {
            timer?.Close();
            timer?.Dispose();
            timer = null;
            mediaPlayer?.Stop();
            mediaPlayer?.Release();
            mediaPlayer = null;
        }

        /// <summary>
        /// Public so code outside this fragment can pause its audio; it does nothing when no player
        /// exists.
        /// </summary>
        public void MediaPlayerPause()
        {
            mediaPlayer?.Pause();
        }

        /// <summary>
        /// Unsubscribes from Signal before releasing the player, so a signal arriving during
        /// teardown no longer reaches this fragment.
        /// </summary>
        public override void OnDestroy()
        {
            Signal.SignalSet -= Signal_SignalSet;
            this.MediaPlayerKill();
            base.OnDestroy();
        }
    }
}
