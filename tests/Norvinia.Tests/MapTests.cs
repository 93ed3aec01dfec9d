/*
 * Checks the map screen: which pins it draws and where, what a pin's dialog offers, and the
 * panorama handed to an outside viewer. It also checks the narrower map opened from an exhibit
 * page or from inside a tour. Positions are compared as exact pixel offsets in the screen dump, so
 * a change to the map, screen or pin size changes every expected coordinate.
 */
using System;
using System.IO;
using System.IO.Compression;
using Android.App;
using Device;
using Xunit;

namespace Norvinia.Tests
{
    /// <summary>
    /// The map is mapa.png (40x30) fitted into the 1080x1920 screen: 27 px a map pixel, from y 555.
    /// A 100x100 pin is centred on (X * 27, 555 + Y * 27).
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Prefix of the content URIs the app gives out for files inside its .obb expansion
        /// archive; both tensor/ and datastore/ paths are appended to it.
        /// </summary>
        private const string Obb = "content://example.norvinia.ZipFileContentProvider/";

        [Fact]
        public void WholeMapShowsAPinForEachPlacedSpaceAndExhibit()
        {
            Phone phone = Phones.Start();

            string screen = phone.Run("menu menuMapa");
            // The scale follows from fitting 40x30 into a 1080 px width: 1080 / 40 = 27, the map
            // is then 30 * 27 = 810 px tall, and (1920 - 810) / 2 = 555 centres it vertically.
            Assert.Contains("phtMapa: [" + Obb + "tensor/oraaa/mapa.png 40x30]", screen);
            // Great Hall (10, 8), Small Hall (30, 20), then the four placed exhibits; the building (0, 0) has no pin.
            Assert.Contains("ImageButton [" + Obb + "datastore/sli/ema_s/lokac/sala1.jpg 4x3] @220,721", screen);
            // Worked example: the Small Hall at (30, 20) is centred on (810, 555 + 540) = (810,
            // 1095), so the corner of its 100x100 pin is @760,1045. The Great Hall at (10, 8)
            // gives 270 - 50 = 220 and 555 + 216 - 50 = 721.
            Assert.Contains("ImageButton [" + Obb + "datastore/sli/ema_s/lokac/sala2.jpg 4x3] @760,1045", screen);
            Assert.Contains("ImageButton [" + Obb + "datastore/sli/ema_s/predmet/amfora_1.jpg 4x3] @274,775", screen);
            // Splitting on the pin marker yields one more piece than there are pins, so 6 means
            // two spaces plus four exhibits.
            Assert.Equal(6, screen.Split("ImageButton [").Length - 1);
        }

        [Fact]
        public void SpacePinShowsItsOverlayAndOpensTheSpace()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuMapa");

            string screen = phone.Run("pin 1");
            Assert.Contains("phtMapaOverlay: [" + Obb + "tensor/lokac/sala1_overlay.png 40x30]", screen);
            Assert.Contains("[dialog] Velika sala\n  - Pogledaj\n  - Panorama 360°", screen);
            Assert.Contains("txtObjekatNaziv: \"Velika sala\"", phone.Run("pick Pogledaj"));
        }

        [Fact]
        public void VrStartsTheViewerOnThePanoramaCopiedOutOfTheObb()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuMapa");
            phone.Run("pin 1");

            string panorama = Path.Combine(DeviceHost.DataDir, "external", "norvinia_panorama_temp.jpg");
            Assert.Contains("[intent] android.intent.action.VIEW file://" + panorama, phone.Run("pick Panorama 360°"));
            using (ZipArchive obb = ZipFile.OpenRead(Path.Combine(AppContext.BaseDirectory, "main.1.example.norvinia.obb")))
            using (var expected = new MemoryStream())
            {
                obb.GetEntry("datastore/photosphere/lokac/sala1_panorama.jpg").Open().CopyTo(expected);
                Assert.Equal(expected.ToArray(), File.ReadAllBytes(panorama));
            }
        }

        [Fact]
        public void PageMapShowsTheExhibitOrTheNextTourItems()
        {
            Phone phone = Phones.Start();
            phone.Run("search amfora");
            phone.Run("tap linListaItem");

            string screen = phone.Run("tap btnObjekatMapa");
            Assert.Contains("ImageButton [" + Obb + "datastore/sli/ema_s/predmet/amfora_1.jpg 4x3] @274,775", screen);
            Assert.Equal(1, screen.Split("ImageButton [").Length - 1);
            Assert.Contains("[dialog] Amfora\n  - Pogledaj\n", phone.Run("pin 1"));

            // Inside the tour: its space and exhibit items from here on, the current one on top; a pin moves the tour.
            phone = Phones.Start();
            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");
            phone.Run("tap linListaItem 1");
            screen = phone.Run("tap btnObjekatMapa");
            // The transition has no pin, and the Great Hall, the current item, comes last in the
            // dump. Pins are numbered in dump order, so pin 1 is the Small Hall, and opening it
            // moves the tour to 5/5.
            Assert.Contains("sala2.jpg 4x3] @760,1045\n     ImageButton [" + Obb + "datastore/sli/ema_s/predmet/kaciga.jpg 4x3] @490,910\n     ImageButton [" + Obb + "datastore/sli/ema_s/predmet/amfora_1.jpg 4x3] @274,775\n     ImageButton [" + Obb + "datastore/sli/ema_s/lokac/sala1.jpg 4x3] @220,721", screen);
            phone.Run("pin 1");
            screen = phone.Run("pick Pogledaj");
            Assert.Contains("txtTuraPozicija: \"5/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Mala sala\"", screen);
        }
    }
}
