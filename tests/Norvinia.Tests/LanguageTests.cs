/*
 * Checks how the app picks its UI language: on first start from the phone's UI culture, and later
 * from the language preference. Changing that preference must bring the home screen back in the
 * new language.
 */
using Android.App;
using Device;
using Xunit;

namespace Norvinia.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void FirstStartChoosesTheLanguageOfTheUICulture()
        {
            Assert.Contains("txtPocetna: \"The Norvinia Museum", Phones.Start("en").Screen());
            Assert.Contains("txtPocetna: \"Muzej Norvinije", Phones.Start("sr-Latn-RS").Screen());
            // sr-Latn-RS gives the Serbian text while plain sr-RS, which has no script tag, gives
            // the English one.
            Assert.Contains("txtPocetna: \"The Norvinia Museum", Phones.Start("sr-RS").Screen());
        }

        [Fact]
        public void ChangingTheLanguageRestartsTheAppInIt()
        {
            Phone phone = Phones.Start();
            Activity before = DeviceHost.TopActivity;
            Assert.Contains("btnPocetnaLokacija: \"Lokacija\"", phone.Screen());
            Assert.Contains("txtPocetna: \"Muzej Norvinije", phone.Screen());

            string settings = phone.Run("menu menuPodesavanja");
            Assert.Contains("pref Jezik:\n     TextView \"Jezik aplikacije\"\n     TextView \"Srpski (latinica)\"", settings);
            Assert.Contains("[dialog] Jezik aplikacije\n  - Srpski (latinica)\n  - English", phone.Run("pref Jezik"));
            Assert.Contains("TextView \"English\"", phone.Run("pick English"));

            string home = phone.Run("back");
            // After back from settings there must be exactly one activity, and it must not be the
            // one from before, so the texts checked below come from a recreated screen.
            Assert.NotSame(before, DeviceHost.TopActivity);
            Assert.Single(DeviceHost.Activities);
            Assert.Contains("btnPocetnaLokacija: \"Location\"", home);
            Assert.Contains("txtPocetna: \"The Norvinia Museum keeps objects from antiquity.", home);
            Assert.Contains("txtTureItemNaziv: \"Museum tour\"", phone.Run("menu menuTure"));
        }
    }
}
