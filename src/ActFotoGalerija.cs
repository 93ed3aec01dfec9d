/*
 * Shows a photo gallery for one object, one photo at a time. OnCreate either reuses a FotoGalerija
 * kept across a configuration change or asks the web service for the list. The completion handler
 * turns the returned table into (uri, name, description) tuples and shows the first one. The
 * previous and next buttons move FotoIndex, and PostaviFragment then redraws the navigation bar
 * and swaps in a new FrgFoto for the current entry. A progress panel stays visible until loading
 * ends, and an error panel with a retry button appears when the request or its handling throws.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Norvinia.Mobile;
using Android.Support.V7.Preferences;

namespace Norvinia
{
    [Activity(Label = "ActFotoGalerija", Theme = "@style/TemaFullscreen")]
    public class ActFotoGalerija : ActBase
    {
        FrameLayout frmFotoGalerija;
        ImageButton ibtnFotoPrethodna;
        TextView txtFotoPozicija;
        ImageButton ibtnFotoSledeca;

        LinearLayout linProgressRound;

        LinearLayout linGreska;
        Button btnPokusajPonovo;

        /// <summary>
        /// Shared navigation state holding the photo list and the current index; it stays null
        /// until the first successful load.
        /// </summary>
        FotoGalerija fotoGalerija;

        Mobile.Mobile mobile;
        DataSet ds;

        public override Java.Lang.Object OnRetainCustomNonConfigurationInstance()
        {
            base.OnRetainCustomNonConfigurationInstance();
            // Hands the loaded gallery to the next instance after rotation; if nothing has loaded
            // yet this is null and the new instance fetches again.
            return fotoGalerija;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.ActFotoGalerija);

            frmFotoGalerija = FindViewById<FrameLayout>(Resource.Id.frmFotoGalerija);
            ibtnFotoPrethodna = FindViewById<ImageButton>(Resource.Id.ibtnFotoPrethodna);
            txtFotoPozicija = FindViewById<TextView>(Resource.Id.txtFotoPozicija);
            ibtnFotoSledeca = FindViewById<ImageButton>(Resource.Id.ibtnFotoSledeca);

            linProgressRound = FindViewById<LinearLayout>(Resource.Id.linProgressRound);

            linGreska = FindViewById<LinearLayout>(Resource.Id.linLayoutGreska);
            btnPokusajPonovo = FindViewById<Button>(Resource.Id.btnPokusajPonovo);

            ibtnFotoPrethodna.Click += IbtnFotoPrethodna_Click;
            ibtnFotoSledeca.Click += IbtnFotoSledeca_Click;

            btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

            mobile = new Mobile.Mobile();
            mobile.Url = this.Resources.GetString(Resource.String.MobileWebServiceAsmx);
            mobile.FotoGalerijaCompleted += Mobile_FotoGalerijaCompleted;

            // A retained gallery already holds its list and index, so the request is skipped and
            // the spinner is hidden here; otherwise the spinner stays until the finally block in
            // Mobile_FotoGalerijaCompleted.
            fotoGalerija = this.LastCustomNonConfigurationInstance as FotoGalerija;
            if (fotoGalerija == null)
            {
                FotoGalerija();
            }
            else
            {
                PostaviFragment();
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        void BtnPokusajPonovo_Click(object sender, EventArgs e)
        {
            linGreska.Visibility = ViewStates.Gone;
            linProgressRound.Visibility = ViewStates.Visible;

            FotoGalerija();
        }

        void Mobile_FotoGalerijaCompleted(object sender, FotoGalerijaCompletedEventArgs e)
        {
            try
            {
                // Reading Result throws when the call failed, which sends service errors to the
                // catch block below.
                ds = e.Result;

                // The null-conditional gives a null count when the table is missing, and comparing
                // null with 0 is false, so a null result, a missing table or an empty table all
                // take the toast-and-close branch.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables["FotoGalerija"]?.Rows.Count > 0)
                {
                    // A new gallery starts at FotoIndex 0, so the first row is shown first.
                    fotoGalerija = new FotoGalerija();

                    List<Tuple<string, string, string>> lfoto = new List<Tuple<string, string, string>>();
                    foreach (DataRow row in ds.Tables["FotoGalerija"]?.Rows)
                    {
                        // Item1 is the photo URI, Item2 the name and Item3 the description, and
                        // PostaviFragment reads them in that order.
                        lfoto.Add(new Tuple<string, string, string>(row["FotoUri"].ToString(), row["Naziv"].ToString(), row["Opis"].ToString()));
                    }

                    fotoGalerija.Foto = lfoto;

                    PostaviFragment();
                }
                else
                {
                    Toast.MakeText(this, Resource.String.MsgGalerijaFotografijaNemaFotografija, ToastLength.Short).Show();
                    this.OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the rows shows the retry panel; the finally block
                // hides the spinner either way.
                linGreska.Visibility = ViewStates.Visible;

                Shared.Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                linProgressRound.Visibility = ViewStates.Gone;
            }
        }

        void FotoGalerija()
        {
            try
            {
                // The request sends the web method name, the object id from the launching intent
                // (0 if the extra is absent) and the language from preferences; the answer comes
                // back through FotoGalerijaCompleted.
                mobile.FotoGalerijaAsync(
                    this.Resources.GetString(Resource.String.MobileWebMethodGetFotoGalerija),
                    this.Intent.GetIntExtra(this.Resources.GetString(Resource.String.ParamIdObjekat), 0),
                    PreferenceManager.GetDefaultSharedPreferences(this).GetString(this.Resources.GetString(Resource.String.CfgJezikKey), this.Resources.GetString(Resource.String.CfgJezikDefaultValue)),
                    null);
            }
            catch (Exception ex)
            {
                // Only an exception thrown while starting the call lands here; errors during the
                // call surface in the completion handler.
                linProgressRound.Visibility = ViewStates.Gone;
                linGreska.Visibility = ViewStates.Visible;

                Shared.Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }

        void IbtnFotoSledeca_Click(object sender, EventArgs e)
        {
            // The index stays in range because PodesiNavigaciju hides this button on the last
            // photo.
            fotoGalerija.FotoIndex++;

            PostaviFragment();
        }

        void IbtnFotoPrethodna_Click(object sender, EventArgs e)
        {
            // PodesiNavigaciju hides this button at index 0, so the index does not go below zero.
            fotoGalerija.FotoIndex--;

            PostaviFragment();
        }

        void PostaviFragment()
        {
            // Navigation is refreshed first so the label and buttons match the index the fragment
            // below uses.
            PodesiNavigaciju();

            FrgFoto frgFoto = new FrgFoto();

            Bundle noviArguments = new Bundle();
            noviArguments.PutString(this.Resources.GetString(Resource.String.ParamMrId), fotoGalerija.Foto[fotoGalerija.FotoIndex].Item1);
            noviArguments.PutString(this.Resources.GetString(Resource.String.ParamNaslov), fotoGalerija.Foto[fotoGalerija.FotoIndex].Item2);
            noviArguments.PutString(this.Resources.GetString(Resource.String.ParamOpis), fotoGalerija.Foto[fotoGalerija.FotoIndex].Item3);

            frgFoto.Arguments = noviArguments;

            // CommitAllowingStateLoss lets the replace go through even when it runs after the
            // activity has saved its state, for example when a completion callback arrives late.
            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frmFotoGalerija, frgFoto).CommitAllowingStateLoss();
        }

        void PodesiNavigaciju()
        {
            // The label shows a 1-based position: index 2 in a list of 5 passes "3" and "5" to the
            // format string.
            txtFotoPozicija.Text = string.Format(this.Resources.GetString(Resource.String.LblFotoGalerijaPozicija), (fotoGalerija.FotoIndex + 1).ToString(), fotoGalerija.Foto.Count.ToString());
            // Invisible keeps the buttons' space in the layout. With 5 photos, index 0 hides only
            // previous and index 4 hides only next; a single photo hides both.
            ibtnFotoPrethodna.Visibility = fotoGalerija.FotoIndex > 0 ? ViewStates.Visible : ViewStates.Invisible;
            ibtnFotoSledeca.Visibility = fotoGalerija.FotoIndex < fotoGalerija.Foto.Count - 1 ? ViewStates.Visible : ViewStates.Invisible;
        }
    }

    /// <summary>
    /// Objekat koji se cuva pri rotaciji korisnickog interfejsa
    /// </summary>
    class FotoGalerija : Java.Lang.Object
    {
        /// <summary>
        /// Each tuple is (photo URI, name, description); the Java.Lang.Object base lets the whole
        /// object pass through OnRetainCustomNonConfigurationInstance.
        /// </summary>
        public List<Tuple<string, string, string>> Foto { get; set; }
        public int FotoIndex { get; set; }
    }
}
