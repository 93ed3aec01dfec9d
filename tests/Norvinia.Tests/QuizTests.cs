/*
 * Plays through the museum quiz opened from the quizzes menu and checks how questions, answers and
 * the final score are rendered. Answer colours are matched as tint markers in the screen dump,
 * using the two ARGB constants below.
 */
using Device;
using Xunit;

namespace Norvinia.Tests
{
    public class QuizTests
    {
        /// <summary>
        /// Tint markers the dump writes for a right and a wrong answer, both colours fully opaque.
        /// </summary>
        const string Green = "(tint #FF006400)", Red = "(tint #FFFF0000)";

        static Phone OpenQuiz()
        {
            Phone phone = Phones.Start();
            phone.Run("menu menuKvizovi");
            return phone;
        }

        [Fact]
        public void FirstQuestionShowsPhotoPointsAndAnswers()
        {
            string screen = OpenQuiz().Run("tap crdTureItem");

            Assert.Contains("imgKviz: [content://example.norvinia.ZipFileContentProvider/datastore/sli/web_s/tura/pitanje1.jpg", screen);
            Assert.Contains("txtKvizPitanje: \"Za šta se koristila amfora? (bodova: 10)\"", screen);
            Assert.Contains("btnKvizOdgovor1: \"Za oružje\"", screen);
            Assert.Contains("btnKvizOdgovor4: \"Za knjige\"", screen);
            // Before any answer is chosen there is neither a comment nor a next button.
            Assert.DoesNotContain("txtKvizKomentar", screen);
            Assert.DoesNotContain("ibtnKvizSledeci", screen);
        }

        [Fact]
        public void QuizRunsToItsTotalOfTheRightAnswersPoints()
        {
            Phone phone = OpenQuiz();
            phone.Run("tap crdTureItem");

            // Right: green, all answers disabled, the comment and next shown.
            string screen = phone.Run("tap btnKvizOdgovor2");
            Assert.Contains("btnKvizOdgovor2: \"Za vino\" " + Green + " (disabled)", screen);
            Assert.Contains("btnKvizOdgovor1: \"Za oružje\" (disabled)", screen);
            Assert.Contains("txtKvizKomentar: \"Amfora je čuvala vino i ulje.\"", screen);

            // Wrong: the choice red, the right one green.
            Assert.Contains("txtKvizPitanje: \"Od čega je kaciga? (bodova: 20)\"", phone.Run("tap ibtnKvizSledeci"));
            screen = phone.Run("tap btnKvizOdgovor1");
            Assert.Contains("btnKvizOdgovor1: \"Od drveta\" " + Red, screen);
            Assert.Contains("btnKvizOdgovor4: \"Od bronze\" " + Green, screen);

            // The last question's empty fourth answer is hidden.
            screen = phone.Run("tap ibtnKvizSledeci");
            Assert.Contains("txtKvizPitanje: \"Koliko sala ima muzej? (bodova: 30)\"", screen);
            Assert.DoesNotContain("btnKvizOdgovor4", screen);
            phone.Run("tap btnKvizOdgovor1");

            screen = phone.Run("tap ibtnKvizSledeci");
            // Worked example: question 1 is right for 10 points, question 2 is wrong for 0, and
            // question 3 answered with button 1 is right for 30, so 10 + 0 + 30 = 40.
            Assert.Contains("[dialog] Kviz o muzeju: Ukupno osvojenih bodova: 40", screen);
            screen = phone.Run("pick U redu");
            // Confirming closes the dialog and leaves the quiz list showing.
            Assert.DoesNotContain("[dialog]", screen);
            Assert.Contains("txtTureItemNaziv: \"Kviz o muzeju\"", screen);
        }
    }
}
