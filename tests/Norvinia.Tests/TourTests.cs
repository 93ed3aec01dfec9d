/*
 * Tests the drawer lists of tours, exhibitions and quizzes, a tour's item list, and the Favourites
 * card filled by starred exhibits. It also walks a tour item by item with its timer. The last test
 * builds the adapters directly over Baza data and binds one view holder to several items in turn,
 * counting Click handlers through a private field, to check that rebinding replaces listeners
 * rather than adding to them.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using Android.App;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Device;
using Xunit;

namespace Norvinia.Tests
{
    public class TourTests
    {
        [Fact]
        public void DrawerListsToursExhibitionsAndQuizzes()
        {
            Phone phone = Phones.Start();

            string screen = phone.Run("menu menuTure");
            Assert.Contains("txtTureItemCena: \"300\"", screen);
            Assert.Contains("txtTureItemNaziv: \"Obilazak muzeja\"", screen);
            // The labels the tour has, then the count of its exhibits and spaces (not the transition).
            Assert.Contains("txtTureItemPodnaslov: \"Audio vodič | Znakovni jezik | (4)\"", screen);
            Assert.Contains("imgTureItem: [file:///android_asset/Slike/Ture/Favoriti.jpg", screen);
            // Carriage returns are dropped so that the two-line match holds whatever line endings
            // the dump uses.
            Assert.Contains("txtTureItemNaziv: \"Favoriti\"\n        TextView txtTureItemPodnaslov: \"(0)\"", screen.Replace("\r", string.Empty));
            Assert.Contains("[intent] android.intent.action.SEND text/plain Obilazak Muzeja Norvinije", phone.Run("tap ibtnTureItemShare"));

            screen = phone.Run("menu menuIzlozba");
            Assert.Contains("txtTureItemNaziv: \"Antičko nasleđe\"", screen);
            Assert.Contains("txtTureItemPodnaslov: \"(3)\"", screen);
            Assert.DoesNotContain("txtTureItemCena", screen);
            // Trying again after an error loads the exhibition once more.
            phone.Run("tap crdTureItem");
            // The retry button is clicked on the view itself, and "wait 0" then renders the
            // reloaded list, which must contain the visor.
            DeviceHost.TopActivity.FindViewById<Button>(Resource.Id.btnPokusajPonovo).PerformClick();
            Assert.Contains("txtListaItem: \"Vizir\"", phone.Run("wait 0"));
            phone.Run("back");
            phone.Run("menu menuPocetna");
            // The home page's exhibitions button leads to the same list as the drawer item.
            Assert.Contains("txtTureItemNaziv: \"Antičko nasleđe\"", phone.Run("tap btnPocetnaIzlozbe"));

            screen = phone.Run("menu menuKvizovi");
            Assert.Contains("txtTureItemNaziv: \"Kviz o muzeju\"", screen);
            Assert.Contains("txtTureItemPodnaslov: \"Tri pitanja o muzeju.\"", screen);
            Assert.Contains("txtKvizPitanje", phone.Run("tap crdTureItem"));
        }

        [Fact]
        public void TourPageListsItsItemsAndFavouritesShowTheMarkedExhibits()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuTure");

            string screen = phone.Run("tap crdTureItem 1");
            Assert.Contains("imgTuraLista: [content://example.norvinia.ZipFileContentProvider/datastore/sli/web_s/tura/obilazak.jpg", screen);
            Assert.Contains("txtTuraLista: \"Kratak obilazak obe sale.\"", screen);
            Assert.Contains("txtListaItem: \"Velika sala\"", screen);
            Assert.Contains("txtListaItem: \"Prelaz u Malu salu\"", screen);
            Assert.Contains("txtListaItem: \"Mala sala\"", screen);
            Assert.Contains("[intent] android.intent.action.SEND text/plain Obilazak Muzeja Norvinije", phone.Run("tap btnTuraListaShare"));

            phone.Run("menu menuTure");
            screen = phone.Run("tap crdTureItem 2");
            Assert.Contains("txtTuraLista: \"Eksponati koje ste označili kao omiljene.\"", screen);
            Assert.DoesNotContain("linListaItem", screen);

            // Marked on the exhibit's page, counted on the card, listed in Favourites.
            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");
            phone.Run("tap linListaItem 2");
            Assert.Contains("ic_favorite_starred", phone.Run("tap btnObjekatFavorit"));
            // The star was set from tour item 2, the amphora, so the Favourites card, the second
            // one, now counts (1) and lists only that exhibit.
            Assert.Contains("txtTureItemNaziv: \"Favoriti\"\n        TextView txtTureItemPodnaslov: \"(1)\"", phone.Run("menu menuTure").Replace("\r", string.Empty));
            screen = phone.Run("tap crdTureItem 2");
            Assert.Contains("txtListaItem: \"Amfora\"", screen);
            Assert.DoesNotContain("Kaciga", screen);
            Assert.Contains("txtObjekatNaziv: \"Amfora\"", phone.Run("tap linListaItem"));
        }

        [Fact]
        public void TourWalkShowsEachItemsPageAndTimesIt()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuTure");
            phone.Run("tap crdTureItem 1");

            // The transition: its own page, and a timer that counts up to its duration and beeps.
            string screen = phone.Run("tap linListaItem 4");
            Assert.Contains("txtTuraPozicija: \"4/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Prelaz u Malu salu\"", screen);
            Assert.DoesNotContain("btnObjekatMapa", screen);
            Assert.Contains("txtTrajanjeTotal: \"0:03\"", screen);
            Assert.DoesNotContain("[tone", screen);
            // Worked example: the transition lasts 0:03, so after a 4 s wait the current time
            // reads 0:03 and the tone marks that the end was reached.
            screen = phone.Run("wait 4");
            Assert.Contains("txtTrajanjeTrenutno: \"0:03\"", screen);
            Assert.Contains("[tone CdmaAbbrIntercept 350ms]", screen);

            screen = phone.Run("tap ibtnTuraSledeca");
            Assert.Contains("txtTuraPozicija: \"5/5\"", screen);
            Assert.Contains("txtObjekatOznaka: \"S2\"", screen);
            Assert.Contains("txtTrajanjeTotal: \"0:05\"", screen);
            // Item 5 is the last one, so there is no next button.
            Assert.DoesNotContain("ibtnTuraSledeca", screen);

            // Previous skips back over the transition.
            screen = phone.Run("tap ibtnTuraPrethodna");
            Assert.Contains("txtTuraPozicija: \"3/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Kaciga\"", screen);
            // Landing on the helmet brings back the favourite button, which the transition page
            // did not need.
            Assert.Contains("btnObjekatFavorit", screen);

            phone.Run("tap ibtnTuraPrethodna");
            // Two more steps go from 3 to 2 to 1, and the first item has no previous button.
            screen = phone.Run("tap ibtnTuraPrethodna");
            Assert.Contains("txtTuraPozicija: \"1/5\"", screen);
            Assert.Contains("txtObjekatNaziv: \"Velika sala\"", screen);
            Assert.DoesNotContain("ibtnTuraPrethodna", screen);

            // Leaving the walk stops the timer of its item.
            var tura = ((FragmentActivity)DeviceHost.TopActivity).SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);
            // The fragment was taken by its type's full name while it was still on top. After
            // back, its private timer field is read by reflection and must be stopped.
            phone.Run("back");
            Assert.False(((Timer)typeof(FrgTura).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tura)).Enabled);
        }

        /// <summary>
        /// Counts the handlers attached to a view's Click event by reading the private backing
        /// field; when no handler is attached the field is null and the count is 0.
        /// </summary>
        static int ClickHandlers(View view)
        {
            var click = (System.Delegate)typeof(View).GetField("Click", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            return click?.GetInvocationList().Length ?? 0;
        }

        [Fact]
        public void ARowBoundAgainActsOnlyForItsNewItem()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuTure");
            Activity activity = DeviceHost.TopActivity;
            List<Tura> ture = Baza.Ture("NORVINIA", Baza.TuraTip.Tura, "sr-Latn");
            // Favourites is added by hand with Id 0 and an empty Share, so binding position 1
            // exercises a card whose share button must be hidden.
            ture.Add(new Tura { Id = 0, Naziv = "Favoriti", Share = string.Empty, Favorit = true });

            // A scrolled list binds a row's views to another item: a card with no share text hides the button.
            var adapterTure = new RecyclerAdapterTure(activity, ture, activity.Resources.GetString(Resource.String.action_frg_favoriti));
            var kartica = (ViewHolderTure)adapterTure.OnCreateViewHolder(null, 0);
            adapterTure.OnBindViewHolder(kartica, 0);
            // Binding item 0, then 1, then 0 again to one holder mimics scrolling. Afterwards each
            // view must hold exactly one handler, so a click fires one share intent instead of one
            // per bind.
            adapterTure.OnBindViewHolder(kartica, 1);
            Assert.Equal(ViewStates.Gone, kartica.ibtnTureItemShare.Visibility);
            adapterTure.OnBindViewHolder(kartica, 0);
            Assert.Equal((1, 1), (ClickHandlers(kartica.crdTureItem), ClickHandlers(kartica.ibtnTureItemShare)));
            kartica.ibtnTureItemShare.PerformClick();
            Assert.Single(DeviceHost.ExternalIntents);

            var adapterTuraList = new RecyclerAdapterTuraList(activity, Baza.Tura("NORVINIA", Baza.TuraTip.Tura, 1, null, "sr-Latn").Item2);
            var stavka = (ViewHolderTuraList)adapterTuraList.OnCreateViewHolder(null, 0);
            adapterTuraList.OnBindViewHolder(stavka, 0);
            adapterTuraList.OnBindViewHolder(stavka, 1);
            // The items in Baza.Tura's second tuple element feed the tour list adapter, and two
            // binds must leave the row with a single click handler.
            Assert.Equal(1, ClickHandlers(stavka.LinListaItem));

            // The list view's adapter gives a new row for a recycled one.
            var adapter = new AdapterTure(activity, ture, activity.Resources.GetString(Resource.String.tura_tip_pojedinacna));
            // The view built for position 0 is passed back as convertView for position 1, and the
            // returned row must show item 1's name, Favoriti.
            View red = adapter.GetView(1, adapter.GetView(0, null, null), null);
            Assert.Equal("Favoriti", red.FindViewById<TextView>(Resource.Id.tvObjNaziv).Text);

            // A search result's row: a tap opens its new exhibit alone.
            var adapterLista = new RecyclerAdapterLista(activity, Baza.Pretraga("NORVINIA", "a", "sr-Latn"));
            var rezultat = (ViewHolderLista)adapterLista.OnCreateViewHolder(null, 0);
            adapterLista.OnBindViewHolder(rezultat, 0);
            adapterLista.OnBindViewHolder(rezultat, 1);
            rezultat.LinListaItem.PerformClick();
            // The click after the rebind must open the exhibit named in the holder's text, and
            // back must leave no object page, which shows that only one page was opened.
            Assert.Contains("txtObjekatNaziv: \"" + rezultat.TxtListaItem.Text + "\"", phone.Run("wait 0"));
            Assert.DoesNotContain("txtObjekatNaziv", phone.Run("back"));
        }
    }
}
