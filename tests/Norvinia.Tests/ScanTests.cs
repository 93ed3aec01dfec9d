/*
 * Covers the two ways an object is found: QR codes read on the camera scanner screen, and
 * Bluetooth beacons picked up while the app runs. A known code or beacon id opens its object's
 * page or moves an open tour, while a web link or unmatched text gets a dialog.
 * CameraStandIn.HasTorch is a static switch, so the test that clears it sets it back in a finally
 * block.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Device;
using Xunit;
using ZXing.Mobile;

namespace Norvinia.Tests
{
    public class ScanTests
    {
        [Fact]
        public void DrawerOpensTheScannerWithItsOverlayAndTorch()
        {
            Phone phone = Phones.Start();

            string screen = phone.Run("menu menuSkeniranje");
            Assert.Contains("FrameLayout frmSkeniranjeOverlay:", screen);
            Assert.Contains("ImageButton ibtnSkeniranjeTorch: (dim)", screen);
            Assert.Contains("[camera] scanning QR_CODE\n", screen);
            screen = phone.Run("tap ibtnSkeniranjeTorch");
            Assert.Contains("ImageButton ibtnSkeniranjeTorch:\n", screen);
            Assert.Contains("[camera] scanning QR_CODE, torch on", screen);
            // Each tap toggles the torch, so a second tap turns it off again.
            Assert.Contains("ImageButton ibtnSkeniranjeTorch: (dim)", phone.Run("tap ibtnSkeniranjeTorch"));

            // The switch is reset in finally so a failed assert cannot leave later tests with a
            // camera lacking a torch, since the tests share process state and run one at a time.
            CameraStandIn.HasTorch = false;
            try
            {
                screen = phone.Run("tap ibtnSkeniranjeTorch");
                Assert.Contains("ImageButton ibtnSkeniranjeTorch: (dim)", screen);
                Assert.DoesNotContain("torch on", screen);
            }
            finally
            {
                CameraStandIn.HasTorch = true;
            }

            // Left before the camera's start 300 ms after the screen resumed: the camera does not start behind the next screen.
            phone.Run("menu menuPocetna");
            // The drawer item is picked directly on the NavigationView, and RunPending is then
            // given 50, well short of the 300 ms delay, before the next menu pick leaves the
            // scanner.
            DeviceHost.TopActivity.FindViewById<NavigationView>(Resource.Id.navigationView).Pick("menuSkeniranje");
            Looper.RunPending(0, 50);
            Assert.DoesNotContain("[camera]", phone.Run("menu menuPocetna"));
        }

        [Fact]
        public void QrCodeOfAnExhibitOpensItsPageOrMovesTheOpenTour()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuSkeniranje");

            string screen = phone.Run("scan NORVINIA-E-1");
            Assert.Contains("txtObjekatNaziv: \"Amfora\"", screen);
            Assert.Contains("[tone CdmaAbbrAlert 150ms]", screen);

            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");
            phone.Run("tap linListaItem 1");
            phone.Run("menu menuSkeniranje");
            screen = phone.Run("scan NORVINIA-E-2");
            // With the tour open at its first item, the helmet's code moves the tour to the
            // helmet, its third item, instead of opening a separate page.
            Assert.Contains("txtTuraPozicija: \"3/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Kaciga\"", screen);
        }

        [Fact]
        public void UrlAndTextMatchingNoPatternGiveTheirDialogs()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuSkeniranje");

            string screen = phone.Run("scan https://example.org/katalog");
            Assert.Contains("[dialog] Skenirani QR kod: https://example.org/katalog", screen);
            Assert.Contains("[intent] android.intent.action.VIEW https://example.org/katalog", phone.Run("pick Otvori u pregledaču"));

            // Right after a handled result, a new scan gives no tone; only after a 3 s wait is the
            // same code acted on.
            Assert.DoesNotContain("[tone CdmaAbbrAlert", phone.Run("scan NORVINIA-X-1"));
            phone.Run("wait 3");
            screen = phone.Run("scan NORVINIA-X-1");
            Assert.Contains("[dialog] Skenirani QR kod: NORVINIA-X-1\n  buttons: Zatvori | Kopiraj", screen);
            Assert.Contains("[tone CdmaAbbrAlert 150ms]", screen);
            phone.Run("pick Kopiraj");
            var clipboard = (ClipboardManager)DeviceHost.TopActivity.GetSystemService(Context.ClipboardService);
            Assert.Equal("NORVINIA-X-1", clipboard.PrimaryClip.GetItemAt(0).Text);
        }

        [Fact]
        public void BeaconOfAnExhibitOpensItsPageAndOneBeyondTheIdsIsLogged()
        {
            Phone phone = Phones.Start();

            string screen = phone.Run("beacon 00112233445566778899 FFFFFFFFFFFF");
            // The instance FFFFFFFFFFFF, read big-endian as the next check shows, is 2^48 - 1 =
            // 281474976710655. That is beyond Int32's 2147483647, so the handler logs the overflow
            // message and opens no page.
            Assert.Contains(DeviceHost.Log, l => l.Contains("BeaconManager_BeaconAdded(): Value was either too large or too small for an Int32."));
            Assert.DoesNotContain("txtObjekatNaziv", screen);
            // Worked example: the last byte is the least significant, so {0, 0, 0, 0, 0, 0xAB}
            // reads as 0xAB = 171.
            Assert.Equal(171, Ble.ByteArray2Int64(new byte[] { 0, 0, 0, 0, 0, 0xAB }));

            Assert.Contains("txtObjekatNaziv: \"Amfora\"", phone.Run("beacon 00112233445566778899 000000000001"));
        }

        [Fact]
        public void BluetoothComingOnRestartsTheScan()
        {
            Phone phone = Phones.Start();

            phone.Run("bluetooth off");
            // While Bluetooth is off the beacon is not acted on, and turning it on must restart
            // scanning so that the same beacon then opens the helmet.
            Assert.DoesNotContain("txtObjekatNaziv", phone.Run("beacon 00112233445566778899 000000000002"));
            phone.Run("bluetooth on");
            Assert.Contains("txtObjekatNaziv: \"Kaciga\"", phone.Run("beacon 00112233445566778899 000000000002"));
        }
    }
}
