/*
 * Steps through a tour, a list of TuraItem taken from the arguments, showing one item at a time in
 * a child container. PostaviFragment is the single path for every index change: the previous and
 * next buttons and PostaviIndex (used by the scanner) all call it. It refreshes the navigation
 * labels, replaces the child with a FrgObjekat whose arguments are built from the item's type
 * code, and restarts a countdown based on the item's Trajanje in seconds. A System.Timers timer
 * ticks every 500 ms on a background thread and posts the elapsed time to the UI thread, then
 * plays a tone when the time runs out.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Runtime;
using Android.Graphics.Drawables.Shapes;
using UniversalBeacon.Library.Core;
using UniversalBeacon.Library.Core.Entities;
using UniversalBeacon.Library.Core.Interfaces;
using UniversalBeacon.Library.Core.Enums;
using UniversalBeacon.Library.Core.Parsing.DataSection;
using UniversalBeacon.Library.Core.AdTypes;
using System.Timers;
using System.Data.SqlTypes;

namespace Norvinia
{
    public class FrgTura : Android.Support.V4.App.Fragment
    {
        View viewTura;

        ImageButton ibtnTuraPrethodna;
        ImageButton ibtnTuraSledeca;
        TextView txtTuraPozicija;
        TextView txtTrajanjeTrenutno;
        TextView txtTrajanjeTotal;

        /// <summary>
        /// Public because FrgSkeniranje searches it for a scanned item's index.
        /// </summary>
        public List<TuraItem> listaTuraItem;

        /// <summary>
        /// Kept within 0..Count-1 by the buttons and PostaviIndex; the starting value comes from
        /// the arguments.
        /// </summary>
        private int turaIndex;

        private Android.Support.V4.App.Fragment fragment;

        Toast toast;

        Timer timer;

        /// <summary>
        /// The current item's full duration and the moment it ends. Both are set in PostaviFragment
        /// and read by the timer thread.
        /// </summary>
        TimeSpan timeSpan;
        DateTime endTime;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Ažurira postojeći view svaki put kada se fragment ponovo učita
            if (viewTura == null)
            {
                viewTura = inflater.Inflate(Resource.Layout.layout_tura, container, false);

                ibtnTuraPrethodna = viewTura.FindViewById<ImageButton>(Resource.Id.ibtnTuraPrethodna);
                ibtnTuraSledeca = viewTura.FindViewById<ImageButton>(Resource.Id.ibtnTuraSledeca);
                txtTuraPozicija = viewTura.FindViewById<TextView>(Resource.Id.txtTuraPozicija);
                txtTrajanjeTrenutno = viewTura.FindViewById<TextView>(Resource.Id.txtTrajanjeTrenutno);
                txtTrajanjeTotal = viewTura.FindViewById<TextView>(Resource.Id.txtTrajanjeTotal);

                ibtnTuraPrethodna.Click += IbtnTuraPrethodna_Click;
                ibtnTuraSledeca.Click += IbtnTuraSledeca_Click;

                // Each element is cast to TuraItem as it is copied into the list.
                var turaPodaci = Arguments.GetParcelableArrayList(Activity.Resources.GetString(Resource.String.tura_podatak));
                listaTuraItem = new List<TuraItem>();
                foreach (TuraItem item in turaPodaci)
                {
                    listaTuraItem.Add(item);
                }

                turaIndex = Arguments.GetInt(Activity.Resources.GetString(Resource.String.tura_podatak_index));

                #region Timer

                // A half-second interval keeps the seconds display from lagging by up to a full
                // second. Elapsed is raised on a thread-pool thread.
                timer = new Timer(500);
                timer.Elapsed += Timer_Elapsed;

                #endregion

                PostaviFragment();
            }
            return viewTura;
        }

        private void IbtnTuraSledeca_Click(object sender, EventArgs e)
        {
            // Moving forward steps one item at a time, transition ("T") items included.
            if (turaIndex < listaTuraItem.Count - 1)
            {
                turaIndex++;

                PostaviFragment();
            }
        }

        private void IbtnTuraPrethodna_Click(object sender, EventArgs e)
        {
            if (turaIndex > 0)
            {
                turaIndex--;

                // Moving back skips transition items but stops at index 0. With [E, T, T, P] at
                // index 3, it goes to 2 and then 1, both T, ending on 0 (E).
                while (turaIndex > 0 && listaTuraItem[turaIndex].Tip == "T")
                {
                    turaIndex--;
                }

                PostaviFragment();
            }
        }

        public void PostaviIndex(int index, string izvor = null)
        {
            // An out-of-range index is ignored. So is the current index, so scanning the item
            // already shown does not reload it or restart its timer.
            if (0 <= index && index < listaTuraItem.Count && turaIndex != index)
            {
                turaIndex = index;

                PostaviFragment(izvor);
            }
        }

        private void PostaviFragment(string izvor = null)
        {
            // Posted via RunOnUiThread, so the labels are set on the UI thread whichever thread
            // called this method.
            PodesiNavigaciju();

            Bundle bundle = new Bundle();

            if (izvor != null)
            {
                bundle.PutString(Resources.GetString(Resource.String.posljednji_objekat_izvor), izvor);
            }

            // "E" loads from the objekat database and "P" from the eksponat database, each with
            // ObjekatId and the tour entry Id. "T" uses the tour entry's own Id as the object id.
            // Any other code leaves the previous child in place, but the timer is still reset.
            // CommitAllowingStateLoss lets the replace go through even after the activity has
            // saved its state.
            if (listaTuraItem[turaIndex].Tip.Equals("E", StringComparison.InvariantCultureIgnoreCase))
            {
                bundle.PutString(Resources.GetString(Resource.String.posljednji_objekat_db), Resources.GetString(Resource.String.db_objekat));
                bundle.PutInt(Resources.GetString(Resource.String.followup_objekatid), (int)listaTuraItem[turaIndex].ObjekatId);
                bundle.PutInt(Resources.GetString(Resource.String.followup_turaQueId), listaTuraItem[turaIndex].Id);
                fragment = new FrgObjekat();
                fragment.Arguments = bundle;
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.frmTuraChildContainer, fragment).CommitAllowingStateLoss();
            }
            else if (listaTuraItem[turaIndex].Tip.Equals("P", StringComparison.InvariantCultureIgnoreCase))
            {
                bundle.PutString(Resources.GetString(Resource.String.posljednji_objekat_db), Resources.GetString(Resource.String.db_eksponat));
                bundle.PutInt(Resources.GetString(Resource.String.followup_objekatid), (int)listaTuraItem[turaIndex].ObjekatId);
                bundle.PutInt(Resources.GetString(Resource.String.followup_turaQueId), listaTuraItem[turaIndex].Id);
                fragment = new FrgObjekat();
                fragment.Arguments = bundle;
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.frmTuraChildContainer, fragment).CommitAllowingStateLoss();
            }
            else if (listaTuraItem[turaIndex].Tip.Equals("T", StringComparison.InvariantCultureIgnoreCase))
            {
                bundle.PutString(Resources.GetString(Resource.String.posljednji_objekat_db), Resources.GetString(Resource.String.db_tranzicija));
                bundle.PutInt(Resources.GetString(Resource.String.followup_objekatid), listaTuraItem[turaIndex].Id);
                fragment = new FrgObjekat();
                fragment.Arguments = bundle;
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.frmTuraChildContainer, fragment).CommitAllowingStateLoss();
            }

            //Timer
            timeSpan = new TimeSpan(0, 0, listaTuraItem[turaIndex].Trajanje ?? 0);
            if (timeSpan.TotalSeconds > 0)
            {
                txtTrajanjeTrenutno.Text = string.Empty;
                txtTrajanjeTotal.Text = TimeSpanFormat(timeSpan);

                endTime = DateTime.Now.Add(timeSpan);

                timer.Enabled = true;
                timer.Start();
            }
            else
            {
                txtTrajanjeTrenutno.Text = string.Empty;
                txtTrajanjeTotal.Text = string.Empty;

                timer.Stop();
                timer.Enabled = false;            
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;

            Activity.RunOnUiThread(() =>
            {
                // Elapsed time is the total minus the time remaining. With a 95 s item and 30 s
                // left, this shows 65 s as "1:05".
                txtTrajanjeTrenutno.Text = TimeSpanFormat(timeSpan - (endTime - now));
            });

            // The timer stops at the first tick at or after endTime, so the tone plays once per
            // item.
            if (now >= endTime)
            {
                timer.Stop();

                Shared.Razno.GenerisiZvuk(Stream.System, ToneGenerator.MaxVolume, Tone.CdmaAbbrIntercept, 350);
            }
        }

        private string TimeSpanFormat(TimeSpan timeSpan)
        {
            // Minutes are not wrapped into hours, and seconds are padded to two digits: 125 s
            // gives "2:05" and 3700 s gives "61:40".
            return $"{Math.Floor(timeSpan.TotalMinutes)}:{timeSpan.Seconds.ToString("D2")}";
        }

        private void PodesiNavigaciju()
        {
            //Pristup u ui thread-u
            Activity.RunOnUiThread(() =>
            {
                // The position is shown 1-based: index 0 of 5 items passes "1" and "5" to the
                // format string.
                txtTuraPozicija.Text = string.Format(Resources.GetString(Resource.String.tura_navigacija_index), (turaIndex + 1).ToString(), listaTuraItem.Count.ToString());

                // Invisible rather than Gone, so the remaining controls keep their places at
                // either end of the list.
                ibtnTuraPrethodna.Visibility = turaIndex > 0 ? ViewStates.Visible : ViewStates.Invisible;
                ibtnTuraSledeca.Visibility = turaIndex < listaTuraItem.Count - 1 ? ViewStates.Visible : ViewStates.Invisible;
            });
        }

        public void MediaPlayerPause()
        {
            // Forwards the pause only when the current child is a FrgObjekat.
            if (fragment != null && fragment.GetType() == typeof(FrgObjekat))
            {
                ((FrgObjekat)fragment).MediaPlayerPause();
            }
        }

        public override void OnDestroy()
        {
            // Stops the ticks so Timer_Elapsed no longer updates views or plays the tone after the
            // fragment is destroyed.
            timer?.Stop();
            base.OnDestroy();
        }
    }
}
