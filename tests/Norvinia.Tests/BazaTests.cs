/*
 * Checks the Baza queries that the screens use against the bundled sample database, and checks the
 * app's error panels when that database is gone. SampleDatabase runs once per language. It copies
 * Norvinia.sqlite from the test output's Assets folder into a fresh temporary home, then asserts
 * the ids, counts, item order, translated names and content URIs that each query returns. The
 * error test drives the app through Phones.Start and Phone.Run, deletes the database file, and
 * reads the printed screens. The last test covers the Try conversion extensions on null, DBNull
 * and a numeric string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Device;
using SharedBasic;
using Xunit;

namespace Norvinia.Tests
{
    /// <summary>
    /// Every Baza query the screens make, on the sample database (src/Data/Norvinia.sql), in both languages.
    /// </summary>
    public class BazaTests
    {
        private const string Muzej = "NORVINIA";

        [Theory]
        [InlineData("sr-Latn", "Muzej Norvinije", "Amfora", "Velika sala")]
        [InlineData("en", "Norvinia Museum", "Amphora", "Great Hall")]
        public void SampleDatabase(string jezik, string muzej, string amfora, string sala)
        {
            // Baza.FilePath is Environment.GetFolderPath(Personal): $XDG_DOCUMENTS_DIR, else $HOME/Documents.
            string home = Path.Combine(Path.GetTempPath(), "norvinia-baza-" + Guid.NewGuid().ToString("N"));
            // A new GUID folder for each run keeps File.Copy, which throws if the target exists,
            // from meeting an earlier copy.
            Directory.CreateDirectory(home);
            // Both variables point to the new folder so that Baza.FilePath resolves there; they
            // change the whole test process, so any later test that reads that path gets the same
            // folder.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "Norvinia.sqlite"), Baza.FilePath);

            // Home page.
            List<Ustanova> ustanova = Baza.Ustanova(Muzej, jezik);
            Assert.Equal(muzej, ustanova.Single(u => u.DopOznaka == "031").Prevod);
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/tensor/oraaa/muzej.jpg", ustanova[0].FotoUri);

            // Lists of tours, exhibitions, quizzes.
            Tura tura = Baza.Ture(Muzej, Baza.TuraTip.Tura, jezik).Single();
            // The six fields are compared as one tuple: tour 1 has Cena 300, Broj 4, Audio and
            // Znakovna true, and Decija false; the (int?) cast makes the expected tuple's type
            // match the nullable Broj.
            Assert.Equal((1, 300d, (int?)4, true, false, true), (tura.Id, tura.Cena, tura.Broj, tura.Audio, tura.Decija, tura.Znakovna));
            Assert.Equal((2, 0d, (int?)3), Baza.Ture(Muzej, Baza.TuraTip.Izlozba, jezik).Select(t => (t.Id, t.Cena, t.Broj)).Single());
            Assert.Equal((3, (int?)3), Baza.Ture(Muzej, Baza.TuraTip.Kviz, jezik).Select(t => (t.Id, t.Broj)).Single());

            // A tour, an exhibition, a quiz, the favourites.
            Tuple<List<Tura>, List<TuraItem>> stavke = Baza.Tura(Muzej, Baza.TuraTip.Tura, 1, null, jezik);
            Assert.Equal(tura.Naziv, stavke.Item1.Single().Naziv);
            // Tour 1 has five items in this order; the T item has no ObjekatId, and ids repeat
            // across types (P 2 and E 2).
            Assert.Equal(new[] { "P", "E", "E", "T", "P" }, stavke.Item2.Select(s => s.Tip));
            Assert.Equal(new int?[] { 2, 1, 2, null, 3 }, stavke.Item2.Select(s => s.ObjekatId));
            Assert.Equal(new int?[] { 4, 3, 3, 3, 5 }, stavke.Item2.Select(s => s.Trajanje));
            // Item 0 is the P with id 2, and its name is the hall, the same name that space 2
            // gives below.
            Assert.Equal(sala, stavke.Item2[0].Naziv);
            Assert.Equal(new int?[] { 1, 2, 4 }, Baza.Tura(Muzej, Baza.TuraTip.Izlozba, 2, null, jezik).Item2.Select(s => s.ObjekatId));
            List<TuraItem> kviz = Baza.Tura(Muzej, Baza.TuraTip.Kviz, 3, null, jezik).Item2;
            // These are quiz 3's questions as (TacanOdgovor, Bodovi) pairs, in order; the third
            // question has an empty string, not null, as Odgovor4.
            Assert.Equal(new[] { (2, 10), (4, 20), (1, 30) }, kviz.Select(k => (k.TacanOdgovor, k.Bodovi)));
            Assert.Equal(string.Empty, kviz[2].Odgovor4);
            // Id 0 with a list of ids returns no Tura row, only the items for objects 1 and 3.
            Tuple<List<Tura>, List<TuraItem>> favoriti = Baza.Tura(Muzej, Baza.TuraTip.Tura, 0, new[] { 1, 3 }, jezik);
            Assert.Empty(favoriti.Item1);
            Assert.Equal(new int?[] { 1, 3 }, favoriti.Item2.Select(s => s.ObjekatId));

            // An exhibit (alone and as a tour item), a parent exhibit, a space, a transition.
            Tuple<List<Objekat>, List<Video>> eksponat = Baza.Objekat(Muzej, Baza.ObjekatTip.Eksponat, 1, 0, jezik);
            Objekat e = eksponat.Item1.Single();
            // Exhibit 1 sits in the hall at 12,10, with no previous exhibit and exhibit 2 as the
            // next one.
            Assert.Equal((amfora, sala, 12, 10, (int?)null, (int?)2), (e.Naziv, e.Prostor, e.X, e.Y, e.IdPrethodni, e.IdSledeci));
            // The audio file takes the suffix en for English and sr for sr-Latn, while the video
            // has one file for both languages.
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/datastore/mp3/predmet/amfora_" + (jezik == "en" ? "en" : "sr") + ".mp3", e.AudioUri);
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/datastore/mp4/predmet/amfora.mp4", eksponat.Item2.Single().VideoUri);
            // With 2 instead of 0 as the fourth argument, exhibit 1 gives the same Opis as item 1
            // of tour 1, which is that exhibit.
            Assert.Equal(stavke.Item2[1].Opis, Baza.Objekat(Muzej, Baza.ObjekatTip.Eksponat, 1, 2, jezik).Item1.Single().Opis);
            Assert.Equal(2, Baza.Objekat(Muzej, Baza.ObjekatTip.Eksponat, 2, 0, jezik).Item1.Single().BrojEksponata);
            Tuple<List<Objekat>, List<Video>> prostor = Baza.Objekat(Muzej, Baza.ObjekatTip.Prostor, 2, 1, jezik);
            Assert.Equal((sala, 4), (prostor.Item1.Single().Naziv, prostor.Item1[0].BrojEksponata));
            Assert.Equal(5, Baza.Objekat(Muzej, Baza.ObjekatTip.Prostor, 1, 0, jezik).Item1.Single().BrojEksponata);
            Assert.Empty(prostor.Item2);
            Assert.Equal(stavke.Item2[3].Naziv, Baza.Objekat(Muzej, Baza.ObjekatTip.Tranzicija, 4, 4, jezik).Item1.Single().Naziv);

            // The whole map, and the map of one exhibit.
            Tuple<List<Mapa>, List<Prostor>, List<Eksponat>> mapa = Baza.Mapa(Muzej, null, jezik);
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/tensor/oraaa/mapa.png", mapa.Item1.Single().MapaUri);
            Assert.Equal(new[] { (1, 0, 0), (2, 10, 8), (3, 30, 20) }, mapa.Item2.Select(p => (p.Id, p.X, p.Y)));
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/tensor/lokac/sala1_overlay.png", mapa.Item2[1].OverlayUri);
            Assert.Equal("content://example.norvinia.ZipFileContentProvider/datastore/photosphere/lokac/sala1_panorama.jpg", mapa.Item2[1].PanoramaUri);
            // The map of exhibit 1 alone gives no spaces and only that exhibit, at the same 12,10
            // as above.
            mapa = Baza.Mapa(Muzej, new List<Mobile.ObjekatId> { new Mobile.ObjekatId { ObjekatTip = Mobile.ObjekatTip.Eksponat, Id = 1 } }, jezik);
            Assert.Empty(mapa.Item2);
            Assert.Equal((1, amfora, 12, 10), mapa.Item3.Select(p => (p.Id, p.Naziv, p.X, p.Y)).Single());

            // Search, the exhibits of a space and of a parent exhibit.
            Assert.Equal(amfora, Baza.Pretraga(Muzej, amfora.Substring(0, 3), jezik).Single().Naziv);
            Assert.Empty(Baza.Pretraga(Muzej, "zzz", jezik));
            Assert.Equal(4, Baza.Pretraga(Muzej, "0004S", jezik).Single().Id);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Baza.EksponatiObjekat(Muzej, Baza.ObjekatTip.Prostor, 1, jezik).Select(l => l.Id));
            // Space 3 has no exhibits and gives an empty list.
            Assert.Empty(Baza.EksponatiObjekat(Muzej, Baza.ObjekatTip.Prostor, 3, jezik));
            Assert.Equal(new[] { 3, 4 }, Baza.EksponatiObjekat(Muzej, Baza.ObjekatTip.Eksponat, 2, jezik).Select(l => l.Id));
        }

        [Fact]
        public void ADatabaseThatCannotBeReadShowsEachScreensErrorPanel()
        {
            Phone phone = Phones.Start();
            phone.Run("search kaciga");
            phone.Run("tap linListaItem");
            // The database is deleted only after the app has started and opened a list item, so
            // each later command runs its query against the missing file.
            File.Delete(Baza.FilePath);

            // Phone.Screen prints a view's id name followed by a colon only for visible views, so
            // "linGreska:" in the output means the error panel is on screen.
            Assert.Contains("linGreska:", phone.Run("tap btnObjekatLista"));
            Assert.Contains("linGreska:", phone.Run("menu menuPocetna"));
            Assert.Contains("linGreska:", phone.Run("menu menuTure"));
            Assert.Contains("linGreska:", phone.Run("search amfora"));
        }

        [Fact]
        public void TryConversionsGiveTheDefaultForNullOrAValueThatIsNotOne()
        {
            object nista = null;
            // Null gives the default when one is passed and null when none is: TryInt(5) is 5, and
            // TryInt() is null.
            Assert.Equal((5, (int?)null, (double?)1.5, (bool?)true), (nista.TryInt(5).Value, nista.TryInt(), nista.TryDouble(1.5), nista.TryBool(true)));
            // DBNull also gives the default (7), while the string "12" converts to 12.
            Assert.Equal((7, (long?)12), (DBNull.Value.TryInt(7).Value, "12".TryLong()));
        }
    }
}
