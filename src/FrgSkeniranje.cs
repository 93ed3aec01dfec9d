/*
 * Runs a QR scanner on the camera and routes each decoded code to the matching screen. OnResume
 * builds a new ZXing scanner child fragment, attaches it after a short delay and starts continuous
 * scanning, and OnPause turns the torch off and stops scanning. Each result goes to ObradiQr,
 * which matches the text against a list of patterns. When a pattern yields a numeric id, it either
 * jumps to that item in an open tour (FrgTura) or opens a FrgObjekat for it. Text that matches no
 * pattern is shown in a dialog that offers to open it in a browser or copy it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.OS;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.Constraints;
using Android.Views;
using Android.Widget;
using Android.Hardware.Camera2;
using Android.Hardware;
using ZXing.Mobile;
using ZXing;

namespace Norvinia
{
    public class FrgSkeniranje : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Cached across view recreations, so the layout is inflated and its handlers are attached
        /// only once per fragment instance.
        /// </summary>
        View viewSkeniranje;
        ConstraintLayout conSkeniranje;
        FrameLayout frmSkeniranjeConstrained;

        /// <summary>
        /// Replaced with a new instance on every OnResume, and null until the first resume, which
        /// is why OnPause and the torch code check it for null.
        /// </summary>
        ZXingScannerFragment zxingScannerFragment = null;
        MobileBarcodeScanningOptions scanningOptions;

        ImageButton ibtnSkeniranjeTorch;

        /// <summary>
        /// The last dialog shown for an unrecognised code. It is dismissed before a new one is
        /// built, so repeated scans never stack dialogs.
        /// </summary>
        AlertDialog alert;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Ažurira postojeći view svaki put kada se fragment ponovo učita
            if (viewSkeniranje == null)
            {
                viewSkeniranje = inflater.Inflate(Resource.Layout.layout_skeniranje, container, false);

                conSkeniranje = viewSkeniranje.FindViewById<ConstraintLayout>(Resource.Id.conSkeniranje);

                frmSkeniranjeConstrained = viewSkeniranje.FindViewById<FrameLayout>(Resource.Id.frmSkeniranje);

                ibtnSkeniranjeTorch = viewSkeniranje.FindViewById<ImageButton>(Resource.Id.ibtnSkeniranjeTorch);
                // Subscribed inside the null-view branch, so a returning view does not get a
                // second handler and one tap toggles the torch only once.
                ibtnSkeniranjeTorch.Click += IbtnSkeniranjeTorch_Click;
            }
            return viewSkeniranje;
        }

        public override async void OnResume()
        {
            base.OnResume();

            //Inicijalizacija kamere za skeniranje qr koda
            zxingScannerFragment = new ZXingScannerFragment();
            // Only QR codes are decoded, with extra effort and inverted codes allowed. The 3000 ms
            // gap between continuous results keeps a code held in front of the camera from firing
            // ObradiQr on every frame.
            scanningOptions = new MobileBarcodeScanningOptions()
            {
                PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE },
                TryHarder = true,
                TryInverted = true,
                DelayBetweenContinuousScans = 3000
            };
            zxingScannerFragment.UseCustomOverlayView = true;
            // Inflated with a null parent because the scanner fragment, not this layout, decides
            // where the overlay is placed.
            var customOverlay = Activity.LayoutInflater.Inflate(Resource.Layout.layout_skeniranjeoverlay, null);
            zxingScannerFragment.CustomOverlayView = customOverlay;

            //Inicijalizacija zxing kamere frame traje oko pola sekunde
            await System.Threading.Tasks.Task.Delay(300);
            // The fragment can be paused during the delay, and committing the transaction or
            // starting the camera after that point would act on a fragment that is no longer in
            // front.
            if (!IsResumed)
                return;
            // CommitNow attaches the scanner synchronously, so the StartScanning call on the next
            // line finds the scanner already in place.
            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.frmSkeniranjeConstrained, zxingScannerFragment).CommitNow();

            Skeniranje();

            //Podešavanje dugmeta za paljenje/gašenje Torcha
            PodesiIbtnSkeniranjeTorch();
        }

        public override void OnPause()
        {
            // The torch is switched off before scanning stops, and the button alpha is refreshed
            // so it shows the torch as off when the user returns.
            if (zxingScannerFragment != null && zxingScannerFragment.HasTorch)
            {
                zxingScannerFragment.Torch(false);
                PodesiIbtnSkeniranjeTorch();
            }
            
            // The null-conditional handles a pause that comes before any resume has created the
            // scanner.
            zxingScannerFragment?.StopScanning();

            base.OnPause();
        }

        protected void Skeniranje()
        {
            // The callback receives every decoded result. The sound plays before processing, so it
            // plays even when ObradiQr only shows a dialog.
            zxingScannerFragment.StartScanning((zxResult) =>
            {
                // Empty or missing results are dropped without a sound or any other action.
                if (zxResult == null || string.IsNullOrEmpty(zxResult.Text))
                    return;

                //Zvučna notifikacija.
                Shared.Razno.GenerisiZvuk(Stream.System, ToneGenerator.MaxVolume, Tone.CdmaAbbrAlert, 150);

                ObradiQr(zxResult.Text);
            }, scanningOptions);
        }

        /// <summary>
        /// The first pattern that yields an integer decides the outcome, and later patterns are not
        /// tried. Any exception is logged and reported with a short toast instead of being rethrown
        /// into the scanner callback.
        /// </summary>
        public void ObradiQr(string qr)
        {
            try
            {
                // Provera da da li je QR kod URL ili broj -> Objekat ili Eksponat
                qr = qr.Trim();

                // Each entry pairs a database name with a regex. The four single patterns are
                // tried first, then the objekat array, then the eksponat array, and this order
                // matters because the first match wins.
                List<Tuple<string, string>> listaTipova = new List<Tuple<string, string>>();

                //Objekat custom url
                listaTipova.Add(new Tuple<string, string> (Resources.GetString(Resource.String.db_objekat), Resources.GetString(Resource.String.regex_objekat_qr)));

                //Objekat sklonjeni url
                listaTipova.Add(new Tuple<string, string> (Resources.GetString(Resource.String.db_objekat), Resources.GetString(Resource.String.regex_objekat_sklonjeniurl)));

                //Eksponat custom url
                listaTipova.Add(new Tuple<string, string>(Resources.GetString(Resource.String.db_eksponat), Resources.GetString(Resource.String.regex_eksponat_qr)));

                //Eksponat sklonjeni url
                listaTipova.Add(new Tuple<string, string>(Resources.GetString(Resource.String.db_eksponat), Resources.GetString(Resource.String.regex_eksponat_sklonjeniurl)));

                //Objekat regex iz strings.xml
                foreach (string regex in Resources.GetStringArray(Resource.Array.regex_objekat))
                {
                    listaTipova.Add(new Tuple<string, string>(Resources.GetString(Resource.String.db_objekat), regex));
                }

                //Eksponat regex iz strings.xml
                foreach (string regex in Resources.GetStringArray(Resource.Array.regex_eksponat))
                {
                    listaTipova.Add(new Tuple<string, string>(Resources.GetString(Resource.String.db_eksponat), regex));
                }

                //Provera QR koda sa svim regex uzorcima
                foreach (var tip in listaTipova)
                {
                    int id;
                    // Groups[0] is the Match object itself, so the exact-type filter skips it and
                    // takes the first capture group. If a pattern captures "42", id becomes 42. A
                    // failed match, or a pattern with no capture group, gives an empty or null
                    // value, so TryParse returns false and the next pattern is tried.
                    if (int.TryParse(new Regex(tip.Item2, RegexOptions.IgnoreCase).Match(qr)?.Groups.Cast<Group>()?.FirstOrDefault(x => x.GetType() == typeof(Group))?.Value, out id))
                    {
                        string objekatDb = tip.Item1;

                        // The type codes match FrgTura's items: "P" for eksponat and "E" for every
                        // other database.
                        string sTip = objekatDb == Resources.GetString(Resource.String.db_eksponat) ? "P" : "E";

                        // Removes the top back-stack entry before navigating on.
                        Activity.SupportFragmentManager.PopBackStack();

                        Bundle bundle = new Bundle();

                        // Looks for a tour already held by the fragment manager, so a scanned item
                        // that belongs to it is shown in place instead of as a separate screen.
                        Android.Support.V4.App.Fragment fragment = Activity.SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);

                        if (fragment != null && fragment.GetType() == typeof(FrgTura))
                        {
                            // Both the type code and the id must match. An item with the right id
                            // but the other type is not counted as the same item.
                            int index = ((FrgTura)fragment).listaTuraItem.FindIndex(x => x.Tip == sTip && x.ObjekatId == id);
                            if (index > -1)
                            {
                                // Flag 0 pops every entry above the tour's entry but keeps that
                                // entry, which leaves the tour on top. PostaviIndex then switches
                                // to the item, or does nothing if it is already showing.
                                Activity.SupportFragmentManager.PopBackStack(typeof(FrgTura).FullName,0);
                                ((FrgTura)fragment).PostaviIndex(index);
                                return;
                            }
                        }

                        // The database name and id are what FrgObjekat reads to load the item.
                        bundle.PutString(Resources.GetString(Resource.String.posljednji_objekat_db), objekatDb);
                        bundle.PutInt(Resources.GetString(Resource.String.followup_objekatid), id);

                        Shared.Razno.PostaviFragment(
                            Context,
                            Activity.SupportFragmentManager,
                            false,
                            Resource.Id.frgOsnovaMasterContent,
                            new FrgObjekat(),
                            bundle,
                            true,
                            typeof(FrgObjekat).FullName,
                            Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen,
                            true,
                            typeof(FrgObjekat).FullName);

                        // Stops at the first matching pattern, so no dialog is shown for a
                        // recognised code.
                        return;
                    }
                }
                //Sve QR koduve koje ne pripadaju LocationBeacon-u, prikaži skeniran tekst.
                alert?.Dismiss();

                //Provera da li je validan HTTP/HTTPS URL
                if (Uri.TryCreate(qr, UriKind.Absolute, out Uri qrUri) && (qrUri.Scheme == Uri.UriSchemeHttp || qrUri.Scheme == Uri.UriSchemeHttps))
                {
                    // Only an absolute URI with an http or https scheme gets the browser option;
                    // any other text gets the copy option. The previous dialog was dismissed just
                    // before this, and both dialogs are built through RunOnUiThread, so they are
                    // created on the UI thread whatever thread delivers the scan.
                    Activity.RunOnUiThread(() =>
                    {
                        alert = new AlertDialog.Builder(Activity)
                            //Skenirajte QR code
                            .SetTitle(Resources.GetString(Resource.String.alert_naslov_skeniranje))
                            .SetMessage(qr)
                            //Otvori u browseru
                            .SetPositiveButton(Resources.GetString(Resource.String.alert_ok_OtvoriInternet), (alert_sender, alert_args) =>
                            {
                                // Opens the scanned text exactly as it was trimmed, not the parsed
                                // Uri.
                                Shared.Razno.OtvoriUrl(Activity, qr);
                            })
                            //Zatvori
                            .SetNegativeButton(Resource.String.alert_cancel, (alert_sender, alert_args) =>
                            {
                            })
                            .Show();
                    });
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        alert = new AlertDialog.Builder(Activity)
                            //Skenirajte QR code
                            .SetTitle(Resources.GetString(Resource.String.alert_naslov_skeniranje))
                            .SetMessage(qr)
                            //Kopiraj u clipboard
                            .SetPositiveButton(Resource.String.alert_ok_KopirajUClipboard, (alert_sender, alert_args) =>
                            {
                                // Puts the scanned text on the clipboard as plain text, labelled
                                // with the dialog title string.
                                ClipboardManager clipboardManager = (ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                                ClipData clipData = ClipData.NewPlainText(Resources.GetString(Resource.String.alert_naslov_skeniranje), qr);
                                clipboardManager.PrimaryClip = clipData;
                            })
                            //Zatvori
                            .SetNegativeButton(Resource.String.alert_cancel, (alert_sender, alert_args) =>
                            {
                            })
                            .Show();
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures from resource lookups, regex construction or navigation, so
                // that one bad code does not end the scanning session.
                Shared.Razno.LogError(Context, this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod(), ex);

                Activity.RunOnUiThread(() =>
                {
                    //Nepoznat QR kod
                    Toast.MakeText(Activity, Resource.String.toast_nepoznat_qr, ToastLength.Short).Show();
                });
            }
        }

        protected void PodesiIbtnSkeniranjeTorch()
        {
            // The button is fully opaque only when a torch exists and is on; otherwise it is
            // dimmed to 0.2. This includes devices without a torch, where the button stays dimmed.
            ibtnSkeniranjeTorch.Alpha = (zxingScannerFragment != null && zxingScannerFragment.HasTorch && zxingScannerFragment.IsTorchOn) ? 1f : 0.2f;
        }

        private void IbtnSkeniranjeTorch_Click(object sender, EventArgs e)
        {
            // On a device without a torch, a tap changes nothing except refreshing the alpha.
            if (zxingScannerFragment != null && zxingScannerFragment.HasTorch)
            {
                zxingScannerFragment.ToggleTorch();
            }

            PodesiIbtnSkeniranjeTorch();
        }
    }
}
