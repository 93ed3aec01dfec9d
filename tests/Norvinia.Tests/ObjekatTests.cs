/*
 * Exercises the page of a single museum object, whether an exhibit, a space or a tour item. It
 * covers the page's texts and buttons, neighbour navigation, the favourite flag surviving a
 * restart, audio playback, a space's exhibit list, search and the video picker. Some checks read
 * private members by reflection, notably Signal's SignalSet field, so renaming those fields breaks
 * the tests at run time rather than at compile time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Support.V4.App;
using Shared;
using Device;
using Xunit;

namespace Norvinia.Tests
{
    public class ObjekatTests
    {
        /// <summary>
        /// Content URI prefix for datastore files in the expansion archive; the image, mp3 and mp4
        /// paths are appended to it.
        /// </summary>
        const string Obb = "content://example.norvinia.ZipFileContentProvider/datastore/";

        [Fact]
        public void ExhibitPageShowsItsTextsAndButtons()
        {
            Phone phone = Phones.Start();
            phone.Run("search amf");

            string screen = phone.Run("tap linListaItem 1");
            Assert.Contains("imgObjekat: [" + Obb + "sli/web_s/predmet/amfora_1.jpg 8x6]", screen);
            Assert.Contains("txtObjekatNaziv: \"Amfora\"", screen);
            Assert.Contains("txtObjekatOznaka: \"0001\"", screen);
            Assert.Contains("txtObjekatOpis: \"Glinena amfora za vino.\"", screen);
            Assert.Contains("txtObjekatKolekcija: \"Antička zbirka\"", screen);
            Assert.Contains("txtObjekatProstor: \"Velika sala\"", screen);
            Assert.Contains("btnObjekatVideo: \"Video\"", screen);
            // No tour is open: the neighbours by name; the first exhibit has no previous one.
            Assert.Contains("btnObjekatSledeci: \"Kaciga\"", screen);
            Assert.DoesNotContain("btnObjekatPrethodni", screen);
            // The share intent carries plain text that begins with the object's name.
            Assert.Contains("[intent] android.intent.action.SEND text/plain Amfora iz Muzeja Norvinije", phone.Run("tap btnObjekatShare"));

            screen = phone.Run("tap btnObjekatSledeci");
            Assert.Contains("txtObjekatNaziv: \"Kaciga\"", screen);
            Assert.Contains("btnObjekatPrethodni: \"Amfora\"", screen);
            Assert.Contains("btnObjekatSledeci: \"Perjanica\"", screen);
            Assert.Contains("btnObjekatLista: \"Eksponati (2)\"", screen);
            // An object without a video gets no video button at all.
            Assert.DoesNotContain("btnObjekatVideo", screen);
            Assert.Contains("phtMapa", phone.Run("tap btnObjekatMapa"));
        }

        [Fact]
        public void FavouriteToggleIsKeptInThePreferences()
        {
            Phone phone = Phones.Start("en");
            phone.Run("search amph");
            Assert.Contains("btnObjekatFavorit: \"Favourite\" [@drawable/ic_favorite_unstarred]", phone.Run("tap linListaItem 1"));
            Assert.Contains("[@drawable/ic_favorite_starred]", phone.Run("tap btnObjekatFavorit"));

            // A new start of the app on the same phone finds it starred.
            phone = new Phone(DeviceHost.DataDir);
            // Phones.Start would create a new temporary folder, so the phone is built on the same
            // DeviceHost.DataDir instead, and that is what lets the stored star survive into this
            // second start.
            phone.Start();
            phone.Run("search amph");
            Assert.Contains("[@drawable/ic_favorite_starred]", phone.Run("tap linListaItem 1"));
            // Tapping again unstars the exhibit, so the button toggles rather than only setting
            // the mark.
            Assert.Contains("[@drawable/ic_favorite_unstarred]", phone.Run("tap btnObjekatFavorit"));
        }

        [Fact]
        public void AudioPlaysPausesSeeksAndAnotherObjectPausesIt()
        {
            Phone phone = Phones.Start();
            phone.Run("search amf");

            string screen = phone.Run("tap linListaItem 1");
            // Opening the page starts its audio at once, so the button already shows pause.
            Assert.Contains("ibtnPlayPause: [@drawable/ic_media_pause]", screen);
            Assert.Contains("[audio " + Obb + "mp3/predmet/amfora_sr.mp3 playing 0:0", screen);
            screen = phone.Run("tap ibtnPlayPause");
            Assert.Contains("ibtnPlayPause: [@drawable/ic_media_play]", screen);
            Assert.Contains("amfora_sr.mp3 paused", screen);

            // A drag seeks (and plays on); the bar follows the position.
            screen = phone.Run("seek skbAudio 15000");
            // Seeking to 15000 ms shows as 0:15 of a 0:20 track, which matches the bar's maximum
            // of 20000.
            Assert.Contains("amfora_sr.mp3 playing 0:15/0:20", screen);
            screen = phone.Run("wait 1.2");
            // After 1.2 s of play the bar's value must have moved past the 15000 seek point, which
            // shows that the bar follows the player's position.
            Assert.True(int.Parse(Regex.Match(screen, @"skbAudio: (\d+)/20000").Groups[1].Value) > 15000);
            Assert.Contains("ibtnPlayPause: [@drawable/ic_media_pause]", screen);

            // The amphora of the open tour plays until another object opens.
            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");
            // Tour item 2 is the amphora, whose audio is already playing, and opening it from the
            // tour keeps it playing.
            Assert.Contains("amfora_sr.mp3 playing", phone.Run("tap linListaItem 2"));
            phone.Run("search perj");
            screen = phone.Run("tap linListaItem 1");
            Assert.Contains("txtObjekatNaziv: \"Perjanica\"", screen);
            Assert.Contains("amfora_sr.mp3 paused", screen);

            // A page that is left no longer hears the signal.
            Fragment perjanica = ((FragmentActivity)DeviceHost.TopActivity).SupportFragmentManager.FindFragmentByTag(typeof(FrgObjekat).FullName);
            phone.Run("back");
            // The fragment was looked up by its type's full name before going back. Here the
            // invocation list of the private static SignalSet delegate is read, and the left page
            // must not be among its targets.
            var signal = (Delegate)typeof(Signal).GetField("SignalSet", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.DoesNotContain(perjanica, signal.GetInvocationList().Select(d => d.Target));
        }

        [Fact]
        public void SpaceListsItsExhibitsAndATapOpensOneOrMovesTheTour()
        {
            Phone phone = Phones.Start("en");
            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");

            string screen = phone.Run("tap linListaItem 1");
            Assert.Contains("txtObjekatNaziv: \"Great Hall\"", screen);
            screen = phone.Run("tap btnObjekatLista");
            Assert.Contains("txtListaItem: \"Amphora\"", screen);
            Assert.Contains("txtListaItem: \"Visor\"", screen);
            // The space's list has four rows. Row 4, the visor, is not a tour item, while row 2,
            // the helmet, is.
            Assert.Equal(4, screen.Split("linListaItem").Length - 1);

            // The visor is not in the tour: its page opens; the helmet is: the tour moves to it.
            screen = phone.Run("tap linListaItem 4");
            Assert.Contains("txtObjekatNaziv: \"Visor\"", screen);
            Assert.DoesNotContain("txtTuraPozicija", screen);
            phone.Run("back");
            screen = phone.Run("tap linListaItem 2");
            // The helmet is the tour's third item, so the counter reads 3/5.
            Assert.Contains("txtTuraPozicija: \"3/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Helmet\"", screen);

            // The Small Hall counts a piece that is not on show.
            Assert.Contains("txtObjekatNaziv: \"Walk to the Small Hall\"", phone.Run("tap ibtnTuraSledeca"));
            // Next leads first to the transition and then to the Small Hall, whose list button
            // shows (1) even though its list then shows the empty text.
            Assert.Contains("btnObjekatLista: \"Exhibits (1)\"", phone.Run("tap ibtnTuraSledeca"));
            Assert.Contains("txtLista: \"No exhibits.\"", phone.Run("tap btnObjekatLista"));
        }

        [Fact]
        public void SearchFindsByNameOrDescription()
        {
            Phone phone = Phones.Start("en");

            string screen = phone.Run("search helmet");
            Assert.Contains("txtListaItem: \"Helmet\"", screen);
            Assert.Contains("txtListaItem: \"Plume\"", screen);
            Assert.Contains("txtListaItem: \"Visor\"", screen);
            // Plume and Visor come up for "helmet" although their names differ, so the search also
            // matches descriptions; Amphora matches neither.
            Assert.DoesNotContain("Amphora", screen);
            // A search with no hits repeats the search term in the empty text.
            Assert.Contains("txtLista: \"No results for: sword\"", phone.Run("search sword"));
        }

        [Fact]
        public void VideoDialogOpensActVideo()
        {
            Phone phone = Phones.Start();
            phone.Run("search amf");
            phone.Run("tap linListaItem 1");

            string screen = phone.Run("tap btnObjekatVideo");
            // Carriage returns are removed before matching, so the dialog check holds whatever
            // line endings the title uses.
            Assert.Contains("[dialog] Odaberite video\n  - Kako je nastala amfora", screen.Replace("\r", string.Empty));
            screen = phone.Run("pick Kako je nastala amfora");
            Assert.Contains("== ActVideo ==", screen);
            Assert.Contains("VideoView videoView: [" + Obb + "mp4/predmet/amfora.mp4 playing]", screen);
            // Starting the video pauses the object's audio, and back returns to the same object
            // page.
            Assert.Contains("amfora_sr.mp3 paused", screen);
            Assert.Contains("txtObjekatNaziv: \"Amfora\"", phone.Run("back"));
        }
    }
}
