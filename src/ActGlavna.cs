/*
 * The app's launcher activity: on first run it copies the database asset to its file path, then
 * sets up the navigation drawer and the search box, which swap fragments into one content
 * container through Razno.PostaviFragment. Each fragment gets its arguments in a Bundle. It also
 * starts BLE beacon scanning and registers a Bluetooth state receiver that is handed this
 * activity, so scanning can be restarted through the public BluetoothProviderStart. A detected
 * Eddystone UID beacon becomes an exhibit id. That id either moves an open tour to the matching
 * item or opens the exhibit's own fragment. OnDestroy undoes what OnCreate set up: it stops the
 * scanner and unregisters the receiver.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using UniversalBeacon.Library;
using UniversalBeacon.Library.Core.Entities;
using UniversalBeacon.Library.Core.Interfaces;
using Shared;

namespace Norvinia
{
    [Activity(Label = "Norvinia", MainLauncher = true)]
    public class ActGlavna : ActBase
    {
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        EditText txtPretraga;

        /// <summary>
        /// This is null until the first successful start. Each call to BluetoothProviderStart
        /// replaces it, and OnDestroy stops it.
        /// </summary>
        BeaconManager beaconManager;
        BluetoothStateChangedReceiver bluetoothStateChangedReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Prvo pokretanje: kopiranje baze iz assets-a
            if (!File.Exists(Baza.FilePath))
            {
                // The copy runs only when the file is absent, so a database already on the device
                // is never overwritten by the asset.
                Razno.KopirajIzAssets(this, Assets, Baza.FileName, Baza.FilePath);
            }

            // The layout must be set before the FindViewById calls below, or they find nothing.
            SetContentView(Resource.Layout.ActGlavna);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);
            txtPretraga = FindViewById<EditText>(Resource.Id.txtPretraga);

            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
            txtPretraga.EditorAction += TxtPretraga_EditorAction;

            // A non-null state means the activity is being recreated and its fragments are
            // restored by the fragment manager, so adding the home fragment again would put a
            // second copy on top.
            if (savedInstanceState == null)
            {
                // These are the same arguments as the menuPocetna branch, so the first screen
                // matches the one the Home menu item opens.
                Razno.PostaviFragment(this, SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgPocetna(), null, false, typeof(FrgPocetna).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, false, typeof(FrgPocetna).FullName);
                navigationView.SetCheckedItem(Resource.Id.menuPocetna);
            }

            // The receiver is registered for ACTION_STATE_CHANGED and gets this activity. The
            // matching UnregisterReceiver is in OnDestroy.
            bluetoothStateChangedReceiver = new BluetoothStateChangedReceiver(this);
            RegisterReceiver(bluetoothStateChangedReceiver, new IntentFilter(BluetoothAdapter.ActionStateChanged));

            // Scanning is attempted right away, whatever the current Bluetooth state. Any failure
            // is logged inside the method.
            BluetoothProviderStart();
        }

        protected override void OnDestroy()
        {
            // The null-conditional covers a manager that was never created because
            // BluetoothProviderStart failed on the first try.
            beaconManager?.Stop();
            UnregisterReceiver(bluetoothStateChangedReceiver);

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // While the drawer is open, Back only closes it. Only with the drawer closed does Back
            // reach the normal activity or back-stack handling.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// The handler maps the chosen drawer item to a fragment and its arguments, marks the item
        /// checked and closes the drawer. An id matching no branch is still checked and closes the
        /// drawer, but the content stays unchanged.
        /// </summary>
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            int itemId = e.MenuItem.ItemId;

            if (itemId == Resource.Id.menuPocetna)
            {
                Razno.PostaviFragment(this, SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgPocetna(), null, false, typeof(FrgPocetna).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, false, typeof(FrgPocetna).FullName);
            }
            else if (itemId == Resource.Id.menuTure || itemId == Resource.Id.menuIzlozba || itemId == Resource.Id.menuKvizovi)
            {
                // Tours, exhibition and quizzes share FrgTure. The string stored under
                // key_frg_naziv picks the list it shows, and menuTure passes the
                // action_frg_favoriti value.
                Bundle bundle = new Bundle();
                if (itemId == Resource.Id.menuTure)
                {
                    bundle.PutString(Resources.GetString(Resource.String.key_frg_naziv), Resources.GetString(Resource.String.action_frg_favoriti));
                }
                else if (itemId == Resource.Id.menuIzlozba)
                {
                    bundle.PutString(Resources.GetString(Resource.String.key_frg_naziv), Resources.GetString(Resource.String.action_frg_izlozba));
                }
                else
                {
                    bundle.PutString(Resources.GetString(Resource.String.key_frg_naziv), Resources.GetString(Resource.String.action_frg_kvizovi));
                }
                Razno.PostaviFragment(this, SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgTure(), bundle, false, typeof(FrgTure).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgTure).FullName);
            }
            else if (itemId == Resource.Id.menuMapa)
            {
                Bundle bundle = new Bundle();
                // The map fragment gets its varTipMape argument set to the vrtmpInterni string.
                bundle.PutString(Resources.GetString(Resource.String.varTipMape), Resources.GetString(Resource.String.vrtmpInterni));
                Razno.PostaviFragment(this, SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgMapa(), bundle, false, typeof(FrgMapa).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgMapa).FullName);
            }
            else if (itemId == Resource.Id.menuSkeniranje)
            {
                Razno.PostaviFragment(this, SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgSkeniranje(), null, false, typeof(FrgSkeniranje).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgSkeniranje).FullName);
            }
            else if (itemId == Resource.Id.menuPodesavanja)
            {
                Razno.PostaviFragment(this, SupportFragmentManager, true, Resource.Id.frgOsnovaMasterContent, new FrgPodesavanja(), null, false, typeof(FrgPodesavanja).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgPodesavanja).FullName);
            }

            // The checked state is set here for every item, even when no branch matched, so the
            // drawer highlight follows the tap rather than the displayed fragment.
            navigationView.SetCheckedItem(itemId);
            drawerLayout.CloseDrawer(GravityCompat.Start);
            e.Handled = true;
        }

        /// <summary>
        /// Only the keyboard's Search action is consumed. Any other action is left unhandled so the
        /// EditText keeps its default behaviour.
        /// </summary>
        private void TxtPretraga_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Search)
            {
                // The text is trimmed, so " vaza " searches for "vaza" and a box holding only
                // spaces becomes empty.
                string pretraga = txtPretraga.Text.Trim();
                if (pretraga != string.Empty)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString(Resources.GetString(Resource.String.bundle_Pretraga), pretraga);
                    Razno.PostaviFragment(this, SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgLista(), bundle, false, typeof(FrgLista).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgLista).FullName);
                    drawerLayout.CloseDrawer(GravityCompat.Start);
                }
                // An empty search still consumes the Search action; it just opens nothing and
                // leaves the drawer open.
                e.Handled = true;
            }
            else
            {
                // Marking the action unhandled lets the system apply the editor's default
                // behaviour.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Pokreće skeniranje beacon-a (ponovo, kada se Bluetooth uključi).
        /// </summary>
        public void BluetoothProviderStart()
        {
            // Failures are logged, not rethrown, so OnCreate or the receiver carries on with
            // scanning off.
            try
            {
                // The old manager is stopped before it is replaced so two scanners never run at
                // once.
                beaconManager?.Stop();

                // The second argument runs any action it is given through RunOnUiThread. That
                // gives BeaconManager a way to deliver its events on the UI thread, where the
                // handler below touches fragments.
                beaconManager = new BeaconManager(new AndroidBluetoothPacketProvider(this), action => RunOnUiThread(action));
                beaconManager.BeaconAdded += BeaconManager_BeaconAdded;
                beaconManager.Start();
            }
            catch (Exception ex)
            {
                Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }

        private void BeaconManager_BeaconAdded(object sender, Beacon beacon)
        {
            try
            {
                // Only Eddystone UID frames are used, and only the first if a beacon reports
                // several. A beacon without one is ignored.
                UidEddystoneFrame uidFrame = beacon.BeaconFrames.OfType<UidEddystoneFrame>().FirstOrDefault();
                if (uidFrame != null)
                {
                    // Convert.ToInt32 on the 64-bit value throws OverflowException above int
                    // range, for example for 2147483648. The exception is caught and logged below,
                    // so such a beacon opens nothing.
                    OtvoriEksponat(Convert.ToInt32(Ble.ByteArray2Int64(uidFrame.InstanceId)));
                }
            }
            catch (Exception ex)
            {
                Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Otvara eksponat beacon-a, ili pomera otvorenu turu na njega.
        /// </summary>
        private void OtvoriEksponat(int id)
        {
            // The tour fragment is looked up by a tag equal to its full type name. The type check
            // below keeps an unrelated fragment with that tag from being cast.
            Android.Support.V4.App.Fragment fragment = SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);

            if (fragment != null && fragment.GetType() == typeof(FrgTura))
            {
                // The search looks for a tour item of type "E" whose ObjekatId is the beacon's id.
                // FindIndex gives -1 when the tour has no such exhibit.
                int index = ((FrgTura)fragment).listaTuraItem.FindIndex(x => x.Tip == "E" && x.ObjekatId == id);
                if (index > -1)
                {
                    // With flags 0 this pops every transaction above the back-stack entry named
                    // after FrgTura, leaving the tour on top. PostaviIndex then moves the tour to
                    // the found item with the Ble source, and the return skips opening a separate
                    // exhibit screen.
                    SupportFragmentManager.PopBackStack(typeof(FrgTura).FullName, 0);
                    ((FrgTura)fragment).PostaviIndex(index, Resources.GetString(Resource.String.Ble));
                    return;
                }
            }

            // When no open tour contains the exhibit, its own FrgObjekat screen opens with source
            // Ble, type Eksponat and the beacon's id.
            Bundle bundle = new Bundle();
            bundle.PutString(Resources.GetString(Resource.String.FRG_ARG_IZVOR), Resources.GetString(Resource.String.Ble));
            bundle.PutString(Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_TIP), Resources.GetString(Resource.String.Eksponat));
            bundle.PutInt(Resources.GetString(Resource.String.FRG_ARG_OBJEKAT_ID), id);

            Razno.PostaviFragment(this, SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), bundle, true, typeof(FrgObjekat).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgObjekat).FullName);
        }
    }
}
