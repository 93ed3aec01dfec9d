/*
 * Drives the photo gallery through the Phone harness's text commands and checks the rendered
 * screen dumps, each test starting from a fresh phone with an exhibit page already open. The first
 * two tests run inside a using block around MobileServer.Start, so the server is disposed when the
 * block ends. The third opens the gallery before any server exists and starts one only for the
 * retry.
 */
using Device;
using Server;
using Xunit;

namespace Norvinia.Tests
{
    public class GalleryTests
    {
        /// <summary>
        /// Starts the app, searches for the name and taps the first result row, which leaves that
        /// exhibit's page on top. It needs no running server, and the third test relies on that.
        /// </summary>
        static Phone OpenExhibit(string name)
        {
            Phone phone = Phones.Start();
            phone.Run("search " + name);
            phone.Run("tap linListaItem");
            return phone;
        }

        [Fact]
        public void PhotoOpensTheGalleryThatPagesThroughThePhotosWithCaptions()
        {
            using (MobileServer.Start())
            {
                Phone phone = OpenExhibit("Amfora");

                string screen = phone.Run("tap imgObjekat");
                Assert.Contains("== ActFotoGalerija ==", screen);
                Assert.Contains("phtFoto: [content://example.norvinia.ZipFileContentProvider/datastore/sli/web_s/predmet/amfora_1.jpg", screen);
                Assert.Contains("txtFoto: \"Amfora spreda\r\\nAmfora gledana spreda.\"", screen);
                Assert.Contains("txtFotoPozicija: \"1/3\"", screen);
                // On the first of three photos the previous button is absent from the screen
                // altogether, not merely disabled.
                Assert.DoesNotContain("ibtnFotoPrethodna", screen);

                screen = phone.Run("tap ibtnFotoSledeca");
                Assert.Contains("amfora_2.jpg", screen);
                Assert.Contains("txtFoto: \"Amfora sa strane\r\\nAmfora gledana sa strane.\"", screen);
                Assert.Contains("txtFotoPozicija: \"2/3\"", screen);
                Assert.Contains("ibtnFotoPrethodna", screen);
                Assert.Contains("ibtnFotoSledeca", screen);

                screen = phone.Run("tap ibtnFotoSledeca");
                Assert.Contains("txtFotoPozicija: \"3/3\"", screen);
                // At 3/3 the next button disappears in turn, and tapping previous from there goes
                // back to photo 2.
                Assert.DoesNotContain("ibtnFotoSledeca", screen);

                Assert.Contains("amfora_2.jpg", phone.Run("tap ibtnFotoPrethodna"));
            }
        }

        [Fact]
        public void AnObjectWithoutPhotosSaysSoAndGoesBack()
        {
            using (MobileServer.Start())
            {
                Phone phone = OpenExhibit("Kaciga");

                string screen = phone.Run("tap imgObjekat");
                Assert.Contains("[toast] Nema fotografija.", screen);
                Assert.Contains("== ActGlavna ==", screen);
                Assert.Contains("txtObjekatNaziv: \"Kaciga\"", screen);
            }
        }

        [Fact]
        public void AServerThatCannotBeReachedShowsTheErrorAndRetryAsksAgain()
        {
            Phone phone = OpenExhibit("Amfora");

            string screen = phone.Run("tap imgObjekat");
            Assert.Contains("btnPokusajPonovo", screen);
            Assert.DoesNotContain("txtFotoPozicija: \"", screen);

            // The same phone stays on its error screen while the server is started only now, so a
            // passing retry shows that the button sends the request again rather than reusing the
            // failed result.
            using (MobileServer.Start())
            {
                screen = phone.Run("tap btnPokusajPonovo");
                Assert.DoesNotContain("btnPokusajPonovo", screen);
                Assert.Contains("txtFotoPozicija: \"1/3\"", screen);
            }
        }
    }
}
