/*
 * Checks the home page's image and text, and that its location and share buttons hand intents to
 * other apps: a map query with the museum's coordinates and a plain-text share.
 */
using Device;
using Xunit;

namespace Norvinia.Tests
{
    public class StartTests
    {
        [Fact]
        public void HomePageShowsTheMuseumAndStartsItsIntents()
        {
            Phone phone = Phones.Start();

            string screen = phone.Screen();
            Assert.Contains("imgPocetna: [content://example.norvinia.ZipFileContentProvider/tensor/oraaa/muzej.jpg 8x6]", screen);
            Assert.Contains("txtPocetna: \"Muzej Norvinije", screen);
            Assert.Contains("[intent] android.intent.action.VIEW geo:0,0?q=44.8176,20.4569(Muzej Norvinije)", phone.Run("tap btnPocetnaLokacija"));
            Assert.Contains("[intent] android.intent.action.SEND text/plain", phone.Run("tap btnPocetnaShare"));
        }
    }
}
