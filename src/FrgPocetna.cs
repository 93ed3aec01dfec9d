/*
 * Builds the home screen from one set of Ustanova records: a photo, a map button, a share button
 * and an HTML description. OnCreateView inflates the layout once, wires the web-service completion
 * event and the button handlers, then calls Ustanova. Ustanova reads either the local Baza on a
 * background task or the web service, depending on the mod_lokalne_baze resource flag. Both routes
 * end in UstanovaPrikaz, which pulls the same fields from a DataSet or a list keyed by DopOznaka
 * and reveals only the widgets whose data is present. Failures show the error panel, and its retry
 * button loads again.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Graphics;
using Android.Support.V7.Preferences;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using SharedBasic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norvinia
{
    public class FrgPocetna : Android.Support.V4.App.Fragment
    {
        View viewPocetna;
        ImageView imgPocetna;
        Button btnPocetnaLokacija;
        Button btnPocetnaIzlozbe;
        Button btnPocetnaShare;
        TextView txtPocetna;
        LinearLayout linProgressRound;
        LinearLayout linGreska;
        Button btnPokusajPonovo;
        Mobile.Mobile mobile;
        System.Data.DataSet ds;
        /// <summary>
        /// Name of the table that UstanovaPrikaz reads from the web-service DataSet.
        /// </summary>
        const string tableNameUstanova = "Ustanova";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Only the first call inflates, wires handlers and loads. Later calls return the same
            // view without reloading.
            if (viewPocetna == null)
            {
                viewPocetna = inflater.Inflate(Resource.Layout.FrgPocetna, container, false);

                #region Deklaracija

                imgPocetna = viewPocetna.FindViewById<ImageView>(Resource.Id.imgPocetna);
                btnPocetnaLokacija = viewPocetna.FindViewById<Button>(Resource.Id.btnPocetnaLokacija);
                btnPocetnaIzlozbe = viewPocetna.FindViewById<Button>(Resource.Id.btnPocetnaIzlozbe);
                btnPocetnaShare = viewPocetna.FindViewById<Button>(Resource.Id.btnPocetnaShare);
                txtPocetna = viewPocetna.FindViewById<TextView>(Resource.Id.txtPocetna);
                linProgressRound = viewPocetna.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
                linGreska = viewPocetna.FindViewById<LinearLayout>(Resource.Id.linGreska);
                btnPokusajPonovo = viewPocetna.FindViewById<Button>(Resource.Id.btnPokusajPonovo);

                mobile = new Mobile.Mobile();
                mobile.Url = Resources.GetString(Resource.String.ws_url);
                mobile.UstanovaCompleted += Mobile_UstanovaCompleted;

                btnPocetnaIzlozbe.Click += BtnPocetnaIzlozbe_Click;
                btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

                #endregion

                Ustanova();
            }
            return viewPocetna;
        }

        private void BtnPocetnaIzlozbe_Click(object sender, EventArgs e)
        {
            // Opens FrgTure with the tour type set to const_tipTureStalna. The ?. call then checks
            // the matching drawer menu item, and is skipped if the activity has no navigationView.
            Bundle data = new Bundle();
            data.PutString(Resources.GetString(Resource.String.bundle_TuraTip), Resources.GetString(Resource.String.const_tipTureStalna));
            Shared.Razno.PostaviFragment(Context, Activity.SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgTure(), data, false, typeof(FrgTure).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, false, typeof(FrgTure).FullName);
            Activity.FindViewById<NavigationView>(Resource.Id.navigationView)?.SetCheckedItem(Resource.Id.menuIzlozba);
        }

        private void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;
            Ustanova();
        }

        /// <summary>
        /// Because this method is async void, its errors are handled only by this catch. Local mode
        /// runs the Baza query on a pool thread and resumes on the UI thread to render.
        /// </summary>
        private async void Ustanova()
        {
            try
            {
                if (Resources.GetBoolean(Resource.Boolean.mod_lokalne_baze))
                {
                    System.Collections.Generic.List<Ustanova> ustanova = null;

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        ustanova = Baza.Ustanova(Resources.GetString(Resource.String.aplikacija_oznaka), PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)));
                    });

                    UstanovaPrikaz(null, ustanova);
                    linProgressRound.Visibility = ViewStates.Gone;
                }
                else
                {
                    // This only starts the request. Mobile_UstanovaCompleted renders the result
                    // and hides the progress indicator.
                    mobile.UstanovaAsync(Resources.GetString(Resource.String.ws_username), 0, Resources.GetString(Resource.String.aplikacija_oznaka), PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(Context.Resources.GetString(Resource.String.pref_Lang), Resources.GetString(Resource.String.jezik_lat)), null);
                }
            }
            catch (Exception ex)
            {
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;
                Shared.Razno.LogError(Context, this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);
            }
        }

        private void Mobile_UstanovaCompleted(object sender, Mobile.UstanovaCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the call failed, so the error panel is shown
                // instead. The finally block hides the indicator in both cases.
                ds = e.Result;
                UstanovaPrikaz(ds, null);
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
        /// Collects the fields from whichever source is non-null, starting from empty strings and
        /// null coordinates. Each widget is then shown only when its field has a value; otherwise
        /// it keeps its layout state.
        /// </summary>
        private void UstanovaPrikaz(System.Data.DataSet ds, System.Collections.Generic.List<Ustanova> ustanova)
        {
            string foto = string.Empty;
            double? lat = null;
            double? lng = null;
            string naziv = string.Empty;
            string share = string.Empty;
            string opis = string.Empty;

            if (ds != null && ds.Tables.Count > 0)
            {
                // The ?. makes a missing Ustanova table count as having no rows. The photo and GPS
                // values come from the first row. naziv and share take Prevod from the first row
                // whose DopOznaka matches, and stay empty when none does.
                if (ds.Tables[tableNameUstanova]?.Rows.Count > 0)
                {
                    System.Data.DataRow[] drTemp;
                    foto = ds.Tables[tableNameUstanova].Rows[0]["FotoUri"].ToString().Trim();
                    lat = ds.Tables[tableNameUstanova].Rows[0]["GpsN"].TryDouble();
                    lng = ds.Tables[tableNameUstanova].Rows[0]["GpsE"].TryDouble();
                    drTemp = ds.Tables[tableNameUstanova].Select("DopOznaka='031'");
                    naziv = drTemp.Length == 0 ? string.Empty : drTemp[0]["Prevod"].ToString();
                    drTemp = ds.Tables[tableNameUstanova].Select("DopOznaka='048'");
                    share = drTemp.Length == 0 ? string.Empty : drTemp[0]["Prevod"].ToString();
                    // The description joins the Prevod of every row carrying one of the six codes,
                    // in table order, with a blank line between them. For example, '032'="A" and
                    // '034'="B" give "A<br/><br/>B".
                    drTemp = ds.Tables[tableNameUstanova].Select("DopOznaka IN ('032', '033', '034', '035', '036', '037')");
                    foreach (System.Data.DataRow dr in drTemp)
                    {
                        opis += (opis == string.Empty ? string.Empty : "<br/><br/>") + dr["Prevod"].ToString();
                    }
                }
            }
            else if (ustanova?.Count > 0)
            {
                foto = ustanova[0].FotoUri;
                lat = ustanova[0].GpsN;
                lng = ustanova[0].GpsE;
                // The same selection for the local list: FirstOrDefault gives null when nothing
                // matches, and ?? turns that into an empty string.
                naziv = ustanova.FirstOrDefault(x => x.DopOznaka == "031")?.Prevod ?? string.Empty;
                share = ustanova.FirstOrDefault(x => x.DopOznaka == "048")?.Prevod ?? string.Empty;
                foreach (Ustanova u in ustanova.Where(x => x.DopOznaka == "032" || x.DopOznaka == "033" || x.DopOznaka == "034" || x.DopOznaka == "035" || x.DopOznaka == "036" || x.DopOznaka == "037"))
                {
                    opis += (opis == string.Empty ? string.Empty : "<br/><br/>") + u.Prevod;
                }
            }

            // \r\n is replaced before \n so that each Windows line ending becomes a single <br/>.
            // In the other order, "x\r\ny" would become "x\r<br/>y" rather than "x<br/>y".
            opis = opis.Replace("\r\n", "<br/>");
            opis = opis.Replace("\n", "<br/>");

            if (foto != string.Empty)
            {
                imgPocetna.Visibility = ViewStates.Visible;
                RequestOptions options = new RequestOptions();
                // The signature key is the current time, so every load gets a new cache key, and
                // Glide fetches the image again instead of reusing a cached copy.
                ObjectKey key = new ObjectKey(DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                options.InvokeSignature(key);
                Glide.With(this).Load(foto).Apply(options).Into(imgPocetna);
            }
            // The map button needs both coordinates and a name. Coordinates are formatted with
            // kulturaEnUs, so lat 44.8, lng 20.46 and naziv X give "geo:0,0?q=44.8,20.46(X)".
            if (lat.HasValue && lng.HasValue && naziv != string.Empty)
            {
                btnPocetnaLokacija.Visibility = ViewStates.Visible;
                btnPocetnaLokacija.Click += (_sender, _e) =>
                {
                    string map = "geo:0,0?q={0},{1}({2})";
                    Android.Net.Uri geoLocation = Android.Net.Uri.Parse(string.Format(map, Convert.ToDouble(lat).ToString(Shared.Razno.kulturaEnUs), Convert.ToDouble(lng).ToString(Shared.Razno.kulturaEnUs), naziv));
                    Intent mapIntent = new Intent(Intent.ActionView, geoLocation);
                    StartActivity(mapIntent);
                };
            }
            if (share != string.Empty)
            {
                btnPocetnaShare.Visibility = ViewStates.Visible;
                btnPocetnaShare.Click += (_sender, _e) =>
                {
                    // Sends the share text as plain text with ACTION_SEND, and the system resolves
                    // the receiving app.
                    Intent intent = new Intent().SetAction(Intent.ActionSend).PutExtra(Intent.ExtraText, share).SetType("text/plain");
                    StartActivity(intent);
                };
            }
            if (opis != string.Empty)
            {
                txtPocetna.Visibility = ViewStates.Visible;
                // The FromHtml overload that takes flags exists only from API 24 (N). Older
                // devices use the one-argument form.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    txtPocetna.SetText(Html.FromHtml(opis, FromHtmlOptions.OptionUseCssColors), TextView.BufferType.Normal);
                }
                else
                {
                    txtPocetna.SetText(Html.FromHtml(opis), TextView.BufferType.Normal);
                }
                // LinkMovementMethod makes the links in the HTML description respond to taps.
                txtPocetna.MovementMethod = LinkMovementMethod.Instance;
            }
        }
    }
}
