/*
 * Shows a museum map image in a zoomable PhotoView, with room (Prostor) and exhibit (Eksponat)
 * thumbnails placed over it as buttons, and opens object details or a VR panorama from them. Map
 * data comes from one of two places: a local database query run on a background thread when the
 * SkriptaObb resource flag is set, or the MapaV2 web service otherwise, which reports back through
 * Mobile_MapaV2Completed. MapaPrikaz loads the map picture. Each zoom or pan raises
 * PhtMapa_MatrixChange. That handler creates the buttons once and then moves them to follow the
 * image. Tapping a button opens a dialog whose choices either return to the tour fragment, open
 * FrgObjekat, or connect a GoogleApiClient whose OnConnected callback launches the panorama
 * viewer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Panorama;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Preferences;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using Norvinia.Mobile;
using ImageViews.Photo;
using SharedBasic;
using Shared;

namespace Norvinia
{
    public class FrgMapa : Android.Support.V4.App.Fragment, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        #region Control-e

        private View viewMapa;
        private PhotoView phtMapa;
        private PhotoView phtMapaOverlay;
        private RelativeLayout relMapa;
        private LinearLayout linProgressRound;
        private LinearLayout linGreska;
        private Button btnPokusajPonovo;

        #endregion

        /// <summary>
        /// Map kind read from the fragment arguments in OnCreate; Mapa compares it with resource
        /// strings to decide which objects to request.
        /// </summary>
        private string ArgTipMapeValue = null;
        private Mobile.Mobile mobile;
        private DataSet ds = null;
        /// <summary>
        /// Map rows, rooms and exhibits. Set by the local query in SkriptaObb mode. Otherwise
        /// PhtMapa_MatrixChange rebuilds it from ds with a null first item.
        /// </summary>
        private Tuple<List<Mapa>, List<Prostor>, List<Eksponat>> mapa = null;
        /// <summary>
        /// Button size in raw pixels, used both for the layout params and for the half-size offset
        /// that centres a button on its map point.
        /// </summary>
        private const int imageButtonWidth = 100;
        private const int imageButtonHeight = 100;
        /// <summary>
        /// One entry per placed button: the point in bitmap pixels, the button itself, and its tour
        /// position (int.MaxValue when not in the tour). It stays null until the first matrix
        /// change builds it, so buttons are created only once.
        /// </summary>
        private List<Tuple<Android.Graphics.Point, ImageButton, int>> lstImageButton = null;
        private List<TuraItem> listTuraItem = null;
        private GoogleApiClient googleApiClient;
        /// <summary>
        /// Panorama path chosen in the dialog, kept here because OnConnected receives only a Bundle
        /// and must read the path from the fragment.
        /// </summary>
        private string panoramaUriGlobal;

        /// <summary>
        /// Runs after the Panorama client built in the dialog connects. It copies the panorama into
        /// a fixed temp file on external storage, asks the Panorama API about that local file, and
        /// then drops the connection whatever the result.
        /// </summary>
        public async void OnConnected(Bundle connectionHint)
        {
            Android.Net.Uri panoramaUri = Android.Net.Uri.Parse(panoramaUriGlobal);
            string fileName = "norvinia_panorama_temp.jpg";
            // The temp name is fixed, so a leftover copy from an earlier viewing is deleted first
            // and each viewing overwrites the same file.
            FileInfo fileInfo = new FileInfo($"{Android.OS.Environment.ExternalStorageDirectory}/{fileName}");
            if (fileInfo.Exists)
                fileInfo.Delete();
            // In SkriptaObb mode the URI path is used as an entry name inside the expansion
            // archive, so a leading slash is stripped, for example "/pano/a.jpg" becomes
            // "pano/a.jpg"; otherwise the URI is copied through the asset manager.
            if (Resources.GetBoolean(Resource.Boolean.SkriptaObb))
                Razno.KopirajIzObb<ZipFileContentProvider>(Context, panoramaUri.Path.StartsWith("/") ? panoramaUri.Path.Remove(0, 1) : panoramaUri.Path, fileInfo.FullName);
            else
                Razno.KopirajSaUri(Context, Activity.Assets, panoramaUri, fileInfo.FullName);
            Android.Net.Uri panoramaLocalUri = Android.Net.Uri.Parse($"file://{fileInfo.FullName}");
            IPanoramaApiPanoramaResult result = await PanoramaClass.PanoramaApi.LoadPanoramaInfoAsync(googleApiClient, panoramaLocalUri);
            googleApiClient.Disconnect();
            // Both a failed status and a success without a viewer intent end in the same "panorama
            // unavailable" toast, posted to the UI thread because this continues after an await.
            if (result.Status.IsSuccess)
            {
                if (result.ViewerIntent != null)
                    StartActivity(result.ViewerIntent);
                else
                    Activity.RunOnUiThread(() => { Toast.MakeText(Activity, Resource.String.msg_nedostupna_panorama, ToastLength.Short).Show(); });
            }
            else
                Activity.RunOnUiThread(() => { Toast.MakeText(Activity, Resource.String.msg_nedostupna_panorama, ToastLength.Short).Show(); });
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // An empty string is the default, and it matches none of the map kinds in Mapa, so it
            // leads to the ArgumentException there unless a tour list was passed.
            ArgTipMapeValue = Arguments.GetString(Resources.GetString(Resource.String.varTipMape), string.Empty);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is cached in a field. When the fragment view is recreated, for
            // example on return from the back stack, the same view, event subscriptions and loaded
            // map are reused instead of requesting the map again.
            if (viewMapa == null)
            {
                viewMapa = inflater.Inflate(Resource.Layout.frgMapa, container, false);
                phtMapa = viewMapa.FindViewById<PhotoView>(Resource.Id.phtMapa);
                phtMapaOverlay = viewMapa.FindViewById<PhotoView>(Resource.Id.phtMapaOverlay);
                relMapa = viewMapa.FindViewById<RelativeLayout>(Resource.Id.relMapa);
                linProgressRound = viewMapa.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
                linGreska = viewMapa.FindViewById<LinearLayout>(Resource.Id.linGreska);
                btnPokusajPonovo = viewMapa.FindViewById<Button>(Resource.Id.btnPokusajPonovo);
                mobile = new Mobile.Mobile();
                mobile.Url = Resources.GetString(Resource.String.norviniaDBWSUrl);
                // In web mode the results arrive only through this event, so it must be subscribed
                // before Mapa issues the request.
                mobile.MapaV2Completed += Mobile_MapaV2Completed;
                phtMapa.MatrixChange += PhtMapa_MatrixChange;
                btnPokusajPonovo.Click += BtnPokusajPonovo_Click;
                Mapa();
            }
            return viewMapa;
        }

        /// <summary>
        /// Retry after a failed load: swaps the error panel back for the progress indicator and
        /// repeats the whole request.
        /// </summary>
        private void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;
            Mapa();
        }

        /// <summary>
        /// Builds the list of objects the map should highlight, then fetches the map either locally
        /// or from the web service. Any exception, including the ArgumentException for an unknown
        /// map kind, hides the progress indicator, shows the error panel and is logged.
        /// </summary>
        private async void Mapa()
        {
            try
            {
                List<ObjekatId> objektiId = null;
                // A tour list in the arguments takes priority over the map kind. Its items are
                // also kept in listTuraItem so the buttons can be stacked in tour order later.
                var turaPodaci = Arguments.GetParcelableArrayList(Activity.Resources.GetString(Resource.String.varTuraList));
                if (turaPodaci != null)
                {
                    listTuraItem = new List<TuraItem>();
                    objektiId = new List<ObjekatId>();
                    foreach (TuraItem turaItem in turaPodaci)
                    {
                        listTuraItem.Add(turaItem);
                        // Tour type "P" maps to a room and any other value to an exhibit. A
                        // missing id becomes 0.
                        objektiId.Add(new ObjekatId() { ObjekatTip = turaItem.Tip == "P" ? ObjekatTip.Prostor : ObjekatTip.Eksponat, Id = turaItem.ObjekatId ?? 0 });
                    }
                }
                else if (ArgTipMapeValue == Resources.GetString(Resource.String.vrtmpInterni))
                { }
                else if (ArgTipMapeValue == Resources.GetString(Resource.String.vrtmpOvaj))
                    objektiId = new List<ObjekatId> { new ObjekatId() { ObjekatTip = ObjekatTip.Eksponat, Id = Arguments.GetInt(Resources.GetString(Resource.String.varEksponatId)) } };
                else if (ArgTipMapeValue == Resources.GetString(Resource.String.vrtmpProstorija))
                    objektiId = new List<ObjekatId> { new ObjekatId() { ObjekatTip = ObjekatTip.Prostor, Id = Arguments.GetInt(Resources.GetString(Resource.String.varEksponatId)) } };
                else
                    throw new ArgumentException();
                // Local mode: the database call runs on a worker thread, and after the await the
                // display and the progress panel are updated from the calling context.
                if (Resources.GetBoolean(Resource.Boolean.SkriptaObb))
                {
                    await Task.Run(() =>
                    {
                        // The culture passed to the query is read from the default shared
                        // preferences, with the resource default used when nothing is stored.
                        mapa = Baza.Mapa(Resources.GetString(Resource.String.opisMapaObj), objektiId, Android.Support.V7.Preferences.PreferenceManager.GetDefaultSharedPreferences(Context).GetString(Context.Resources.GetString(Resource.String.prstKulturaTag), Context.Resources.GetString(Resource.String.prstKulturaValue)));
                    });
                    MapaPrikaz(null, mapa);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Web mode returns at once. The progress panel is hidden later in
                    // Mobile_MapaV2Completed's finally block. A null id list is passed through as
                    // null.
                    mobile.MapaV2Async(Resources.GetString(Resource.String.norviniaReferenceHash), 0, Resources.GetString(Resource.String.opisMapaObj), NivoPublikacije.JavniIInterni, objektiId?.ToArray(), Android.Support.V7.Preferences.PreferenceManager.GetDefaultSharedPreferences(Context).GetString(Context.Resources.GetString(Resource.String.prstKulturaTag), Context.Resources.GetString(Resource.String.prstKulturaValue)));
                }
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Completion handler of the web request. It keeps the DataSet in the ds field because
        /// PhtMapa_MatrixChange reads its Prostori and Eksponati tables on every zoom. The progress
        /// indicator is hidden whether or not display fails.
        /// </summary>
        private void Mobile_MapaV2Completed(object sender, MapaV2CompletedEventArgs e)
        {
            try
            {
                // e.Result throws if the request failed, which lands in the catch and shows the
                // error panel.
                ds = e.Result;
                MapaPrikaz(ds, null);
            }
            catch (Exception ex)
            {
                linGreska.Visibility = ViewStates.Visible;
                Razno.LogError(Context, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Takes the map picture URI from the DataSet when one is given, otherwise from the first
        /// map of the local tuple, and loads it into phtMapa. With no URI nothing is loaded, so no
        /// matrix change follows and no buttons appear.
        /// </summary>
        private void MapaPrikaz(DataSet ds, Tuple<List<Mapa>, List<Prostor>, List<Eksponat>> mapa)
        {
            #region Uzimanje linkova za učitavanje
            string uri = String.Empty;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables["Mapa"].Rows.Count > 0)
                uri = ds.Tables[0].Rows[0]["MapaUri"].ToString().Trim();
            else if (mapa?.Item1.Count > 0)
                uri = mapa.Item1[0].MapaUri;
            #endregion
            #region Učitavanje slike mape
            if (uri != String.Empty)
            {
                RequestOptions opcije = new RequestOptions();
                // A signature built from the current time gives each load a new cache key, so
                // Glide won't reuse a copy it cached for the same URL.
                ObjectKey signature = new ObjectKey(DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                // int.MinValue is Glide's SIZE_ORIGINAL value, so the map is decoded at full size.
                // Button coordinates are in pixels of that bitmap.
                opcije.InvokeSignature(signature).Override(int.MinValue, int.MinValue); //ČIŠĆENJE KEŠIRANE (NE MOŽE DA SE FORSIRA UČITAVANJE SA INTERNETA) GLIDE KOPIJE SLIKE NA OSNOVU URLa
                Glide.With(this).Load(uri).Apply(opcije).Into(phtMapa);
                // The overlay view is disabled, so it doesn't handle touch itself; it only follows
                // phtMapa through the matrix copy in PhtMapa_MatrixChange.
                phtMapaOverlay.Enabled = false;
            }
            #endregion
        }

        /// <summary>
        /// Runs whenever phtMapa's matrix changes, after the first image load and on each zoom or
        /// pan. It keeps the overlay aligned, creates the point buttons on the first call, and
        /// repositions all buttons by scaling their bitmap coordinates into the displayed rectangle
        /// e.Rect.
        /// </summary>
        private void PhtMapa_MatrixChange(object sender, MatrixChangedEventArgs e)
        {
            // overlay the matrix
            phtMapaOverlay.ImageMatrix = phtMapa.ImageMatrix;
        
            //do the math to place the image button
            
            // this gets us the image width/height which is probably the same as the imageview width/height
            float bitmapWidth = ((BitmapDrawable)phtMapa.Drawable).Bitmap.Width;
            float bitmapHeight = ((BitmapDrawable)phtMapa.Drawable).Bitmap.Height;
            // these should change, giving us our new width and height
            float orgBitmapWidth = e.Rect.Right - e.Rect.Left;
            float orgBitmapHeight = e.Rect.Bottom - e.Rect.Top;
            // In web mode the tuple is rebuilt from the DataSet tables on every call, before the
            // null check below. Only the first rebuild is used for creating buttons.
            if (!Resources.GetBoolean(Resource.Boolean.SkriptaObb))
            {
                List<Prostor> prostori = new List<Prostor>();
                List<Eksponat> eksponati = new List<Eksponat>();
                foreach (DataRow row in ds.Tables["Prostori"].Rows)
                    prostori.Add(new Prostor()
                    {
                        Id = row["Id"].TryInt(0).Value
                        ,
                        Oznaka = row["Oznaka"].ToString()
                        ,
                        Naziv = row["Naziv"].ToString()
                        ,
                        X = row["X"].TryInt(0).Value
                        ,
                        Y = row["Y"].TryInt(0).Value
                        ,
                        ThumbnailUri = row["ThumbnailUri"].ToString()
                        ,
                        OverlayUri = row["OverlayUri"].ToString()
                        ,
                        PanoramaUri = row["PanoramaUri"].ToString()
                    });
                // Exhibits use the same columns as rooms, so both become MapaTacka-compatible
                // points.
                foreach (DataRow row in ds.Tables["Eksponati"].Rows)
                    eksponati.Add(new Eksponat()
                    {
                        Id = row["Id"].TryInt(0).Value
                        ,
                        Oznaka = row["Oznaka"].ToString()
                        ,
                        Naziv = row["Naziv"].ToString()
                        ,
                        X = row["X"].TryInt(0).Value
                        ,
                        Y = row["Y"].TryInt(0).Value
                        ,
                        ThumbnailUri = row["ThumbnailUri"].ToString()
                        ,
                        OverlayUri = row["OverlayUri"].ToString()
                        ,
                        PanoramaUri = row["PanoramaUri"].ToString()
                    });
                mapa = new Tuple<List<Mapa>, List<Prostor>, List<Eksponat>>(null, prostori, eksponati);
            }
            // Buttons are built only once, and only when map data exists. Later calls reuse them
            // and just reposition them.
            if (lstImageButton == null && mapa != null)
            {
                lstImageButton = new List<Tuple<Android.Graphics.Point, ImageButton, int>>();
                // Rooms are processed before exhibits, so their buttons are added to relMapa
                // first.
                foreach (List<MapaTacka> mapaTacke in new List<MapaTacka>[] { mapa.Item2.Cast<MapaTacka>().ToList(), mapa.Item3.Cast<MapaTacka>().ToList() })
                    foreach (MapaTacka mp in mapaTacke)
                        if ((mp.Naziv ?? string.Empty) != string.Empty && mp.X > 0 && mp.Y > 0)
                        {
                            ImageButton imageButton = new ImageButton(Activity);
                            #region Kreiranje image buttona za nadmapu
                            // The 4 dp elevation raises the buttons above the map and overlay
                            // views in the same layout.
                            imageButton.Elevation = Razno.dp2px(Resources, 4);
                            ViewGroup.LayoutParams lp = new ViewGroup.LayoutParams(imageButtonWidth, imageButtonHeight);
                            imageButton.LayoutParameters = lp;
                            RequestOptions opcije = new RequestOptions();
                            ObjectKey signature = new ObjectKey(DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                            opcije.InvokeSignature(signature);  //ČIŠĆENJE KEŠIRANE (NE MOŽE DA SE FORSIRA UČITAVANJE SA INTERNETA) GLIDE KOPIJE SLIKE NA OSNOVU URLa
                            Glide.With(this).Load(mp.ThumbnailUri).Apply(opcije).Into(imageButton);

                            imageButton.ClipToOutline = true;
                            // Hidden until the positioning loop below first places the button, so
                            // it never shows at its default position.
                            imageButton.Visibility = ViewStates.Gone;
                            imageButton.SetBackgroundResource(Resource.Drawable.btnOblikPostaviBoju_backgroundcorners);
                            imageButton.SetAdjustViewBounds(true);
                            imageButton.SetScaleType(ImageView.ScaleType.CenterCrop);
                            imageButton.SetPadding(0, 0, 0, 0);
                            imageButton.Click += delegate
                            {
                                // A tapped button is raised above the others, which overrides the
                                // tour stacking set below.
                                imageButton.BringToFront();
                                // Rooms get a dialog with an optional overlay and up to two
                                // choices; exhibits get only the "view" choice.
                                if (mp.GetType() == typeof(Prostor))
                                {
                                    // A room with an overlay URI loads it into phtMapaOverlay at
                                    // original size; otherwise any earlier overlay is cleared.
                                    if ((mp.OverlayUri ?? String.Empty) != String.Empty)
                                    {
                                        RequestOptions opcije2 = new RequestOptions();
                                        ObjectKey signature2 = new ObjectKey(DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                                        opcije2.InvokeSignature(signature2).Override(int.MinValue, int.MinValue); //ČIŠĆENJE KEŠIRANE (NE MOŽE DA SE FORSIRA UČITAVANJE SA INTERNETA) GLIDE KOPIJE SLIKE NA OSNOVU URLa
                                        Glide.With(this).Load(mp.OverlayUri).Listener(new MapOverlayListener(phtMapa, phtMapaOverlay)).Apply(opcije2).Into(phtMapaOverlay);
                                    }
                                    else
                                        phtMapaOverlay.SetImageBitmap(null);
                                    // Menu entries are added conditionally, so an entry's index
                                    // varies. The click handler therefore compares the entry's
                                    // text, not its index. A room with id 0 and no panorama gets a
                                    // dialog with an empty list.
                                    string[] items = new string[0];
                                    if (mp.Id > 0)
                                    {
                                        List<string> listaStavki = items.ToList();
                                        listaStavki.Add(Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_pogledaj));
                                        items = listaStavki.ToArray();
                                    }
                                    if ((mp.PanoramaUri ?? String.Empty) != String.Empty)
                                    {
                                        List<string> listaStavki = items.ToList();
                                        listaStavki.Add(Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_vr));
                                        items = listaStavki.ToArray();
                                    }
                                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity).SetTitle(mp.Naziv).SetItems(items, ((object __sender, DialogClickEventArgs __e) =>
                                    {
                                        if (items[__e.Which] == Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_pogledaj))
                                        {
                                            bool turaUredu = false;
                                            Bundle args = new Bundle();
                                            //UZIMANJE REFERENCE ZA FRAGMENT IZ BACKSTACKA IZ BACKSTACKA, KAKO BI SA SE PROVERIO DA LI MU JE TRENUTNO KORISNKOM PODEŠENA TURES
                                            Android.Support.V4.App.Fragment fragment = Activity.SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);
                                            // If a tour fragment is registered under its type name
                                            // and contains this room, the back stack is popped
                                            // back to that tour (flag 0 keeps the tour entry) and
                                            // the tour moves to the room's position instead of a
                                            // new detail screen being opened.
                                            if (fragment != null && fragment.GetType() == typeof(FrgTura))
                                            {
                                                List<TuraItem> listaTuraItem = ((FrgTura)fragment).listaTuraItem;
                                                int indVTuraProstor = listaTuraItem.FindIndex(l => l.Tip == "P" && l.ObjekatId == mp.Id);
                                                if (indVTuraProstor > -1)
                                                {
                                                    this.Activity.SupportFragmentManager.PopBackStack(typeof(FrgTura).FullName, 0);
                                                    ((FrgTura)fragment).PostaviIndex(indVTuraProstor);
                                                    turaUredu = true;
                                                }
                                            }
                                            if (!turaUredu)
                                            {
                                                // Otherwise a room detail fragment is pushed, tagged
                                                // with the type name plus the room suffix so it is
                                                // told apart from exhibit detail entries.
                                                args.PutString(Resources.GetString(Resource.String.varObjekat), Resources.GetString(Resource.String.varProstor));
                                                args.PutInt(Resources.GetString(Resource.String.varEksponatId), mp.Id);
                                                Razno.PostaviFragment(Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), args, true, $"{typeof(FrgObjekat).FullName}{Resources.GetString(Resource.String.varProstor)}",
                                                    Android.Support.V4.App.FragmentTransaction.TransitFragmentFade, true, $"{typeof(FrgObjekat).FullName}{Resources.GetString(Resource.String.varProstor)}");
                                            }
                                        }
                                        else if (items[__e.Which] == Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_vr))
                                        {
														// The chosen panorama is stored before connecting
														// because the connection result comes back later
														// through OnConnected on this fragment, which is
														// passed as both callback listeners.
														panoramaUriGlobal = mp.PanoramaUri;
														// Connect with full options.
														googleApiClient = new GoogleApiClient.Builder(Activity, this, this).AddApi(PanoramaClass.API).Build();
														googleApiClient.Connect();
                                        }
                                    }));
                                    builder.Show();
                                }
                                else if (mp.GetType() == typeof(Eksponat))
                                {
                                    string[] items = new string[0];
                                    if (mp.Id > 0)
                                    {
                                        List<string> listaStavki = items.ToList();
                                        listaStavki.Add(Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_pogledaj));
                                        items = listaStavki.ToArray();
                                    }
                                    // Same flow as for rooms, except tour items are matched with
                                    // type "E" and there is no panorama choice.
                                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity).SetTitle(mp.Naziv).SetItems(items, ((object __sender, DialogClickEventArgs __e) =>
                                            {
                                                if (items[__e.Which] == Resources.GetString(Resource.String.stavka_kontekstnog_izbornika_pogledaj))
                                                {
                                                    bool turaUredu = false;
                                                    Bundle args = new Bundle();
                                                    //UZIMANJE REFERENCE ZA FRAGMENT IZ BACKSTACKA IZ BACKSTACKA, KAKO BI SA SE PROVERIO DA LI MU JE TRENUTNO KORISNKOM PODEŠENA TURES
                                                    Android.Support.V4.App.Fragment fragment = Activity.SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);
                                                    if (fragment != null && fragment.GetType() == typeof(FrgTura))
                                                    {
                                                        List<TuraItem> listaTuraItem = ((FrgTura)fragment).listaTuraItem;
                                                        int indVTuraEksponat = listaTuraItem.FindIndex(l => l.Tip == "E" && l.ObjekatId == mp.Id);
                                                        if (indVTuraEksponat > -1)
                                                        {
                                                            this.Activity.SupportFragmentManager.PopBackStack(typeof(FrgTura).FullName, 0);
                                                            ((FrgTura)fragment).PostaviIndex(indVTuraEksponat);
                                                            turaUredu = true;
                                                        }
                                                    }
                                                    if (!turaUredu)
                                                    {
                                                        args.PutString(Resources.GetString(Resource.String.varObjekat), Resources.GetString(Resource.String.varEksponat));
                                                        args.PutInt(Resources.GetString(Resource.String.varEksponatId), mp.Id);
                                                        // Exhibit details use the plain type name as tag and
                                                        // back stack name.
                                                        Razno.PostaviFragment(Context, Activity.SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), args, true, typeof(FrgObjekat).FullName,
                                                            Android.Support.V4.App.FragmentTransaction.TransitFragmentFade, true, typeof(FrgObjekat).FullName);
                                                    }
                                                }
                                            }));
                                    builder.Show();
                                }
                            };
                            //SET BOUNDS: http://stackoverflow.com/questions/18686303/android-programmatically-added-buttons-doesnt-show-on-screen
                            relMapa.AddView(imageButton);
                            #endregion
                            // Tour position of this point. A point missing from the tour, or a
                            // failed search, keeps int.MaxValue; FindIndex's -1 is also mapped to
                            // int.MaxValue below.
                            int turaIndex = int.MaxValue;
                            if (listTuraItem != null)
                                try
                                {
                                    turaIndex = listTuraItem.FindIndex(l =>
                                        l.ObjekatId == mp.Id &&
                                        l.Tip == (mp.GetType() == typeof(Prostor) ? "P" : "E"));
                                }
                                catch { }
                            lstImageButton.Add(new Tuple<Android.Graphics.Point, ImageButton, int>(new Android.Graphics.Point(mp.X, mp.Y), imageButton, turaIndex < 0 ? int.MaxValue : turaIndex));
                        }
                // Raising the buttons in descending tour order leaves the lowest index on top:
                // indices 0, 2 and int.MaxValue are raised as int.MaxValue, 2, 0, so tour step 0
                // ends on top and non-tour points sit lowest.
                foreach (var item in lstImageButton.OrderByDescending(l => l.Item3))
                    item.Item2.BringToFront();
            }
            // Runs on every matrix change, including the first, so buttons follow the zoom and
            // pan.
            if (lstImageButton != null)
                foreach (Tuple<Android.Graphics.Point, ImageButton, int> imageButtonPoint in lstImageButton)
                {
                    ImageButton btn = imageButtonPoint.Item2;
                    if (btn != null)
                    {
                        btn.Visibility = ViewStates.Visible;
                        #region Setangle slika nadmape na poziciju X-a i Y-a učitane slike jpge

                        // now apply to the XY of our coordinates
                        float X = imageButtonPoint.Item1.X;
                        float Y = imageButtonPoint.Item1.Y;
                        // Scales bitmap pixels to screen pixels. With a 1000 px wide bitmap shown
                        // 500 px wide, X = 400 gives orgX = 400 * 500 / 1000 = 200.
                        float orgX = X * orgBitmapWidth / bitmapWidth;
                        float orgY = Y * orgBitmapHeight / bitmapHeight;

                        // set the X and Y location

                        btn.SetX(orgX + e.Rect.Left - imageButtonWidth / 2f);

                        // image Button Location = orginal x-axis location * actual X / original X axis + zoomed in X axis

                        btn.SetY(orgY + e.Rect.Top - imageButtonHeight / 2f);
                        #endregion
                    }
                }
        }
    }
}
