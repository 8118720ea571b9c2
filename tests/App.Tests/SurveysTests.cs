/*
 * Opens surveys from the side menu and checks filtering by search text and by a chosen day,
 * answering question by question with progress saved to a file and counted on the Backend, a
 * failed send, and the results chart of a closed survey. The answering tests delete the progress
 * file of survey 301 before and after, and compare the Backend's answer counts with counts read
 * first, since answers add up across tests. For the failed send the Backend is stopped and a
 * listener on its address answers 500, then the Backend is started again.
 */
using System.IO;
using System.Net;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>Surveys: the list with its filters, answering a survey, the results of a closed one.</summary>
    public class SurveysTests
    {
        static Phone.Host OpenSurveys()
        {
            var phone = StartAtHome();
            phone.Tap("btnMenu");
            phone.Tap("menuSurvey");
            return phone;
        }

        [Fact]
        public void ListFiltersByOwnerTitleAndByDay()
        {
            var phone = OpenSurveys();
            // "congresso" matches one survey by its title.
            phone.Type("editSearch", "congresso");
            var screen = phone.Screen();
            // The dump is kept first; the day filter then applies to the cleared search.
            phone.Type("editSearch", "");
            phone.Tap("imgFilter");
            phone.Type("default_date_picker", "2025-06-12");
            phone.Tap("btnOk");

            Assert.Contains("listView ListView 1 rows", screen);
            Assert.Contains("Gradimento del congresso", screen);
            screen = phone.Screen();
            Assert.Contains("listView ListView 1 rows", screen);
            Assert.Contains("Valutazione della relazione", screen);
        }

        [Fact]
        public void AnsweringEachQuestionCountsItAndEndsWithTheEndMessage()
        {
            // The saved progress of survey 301, removed before and after: other tests answer it too.
            var saved = Path.Combine(Home, "survey2001_-1_301.bin");
            File.Delete(saved);
            // Counts indexed by question id, then option index.
            var before = Server.CountAnswers(301);
            var phone = OpenSurveys();
            // Row 0 is opened and left unanswered; row 1 is the survey whose answers are counted.
            phone.Item("listView", 0);
            phone.Back();
            phone.Item("listView", 1);
            // An open survey has no results button.
            Assert.DoesNotContain("btnResult", phone.Screen());
            // Option 2 of the first question is chosen; tapping lyCheck sends it.
            phone.Item("radiogroup", 2);
            phone.Tap("lyCheck");
            phone.Back();

            // A new start reads the progress saved on leaving the survey.
            phone = OpenSurveys();
            phone.Item("listView", 1);
            // After a new start the sent option shows chosen and disabled.
            Assert.Contains("Sufficiente\" [x] [disabled]", phone.Screen());
            // Page 1 holds the second question.
            phone.Page("viewPager", 1);
            phone.Item("radiogroup", 0);
            phone.Tap("lyCheck");

            Assert.Contains("\"Grazie per le risposte!\"", phone.Screen());
            // Each answered option gained exactly one count.
            Assert.Equal(before[30101][2] + 1, Server.CountAnswers(301)[30101][2]);
            Assert.Equal(before[30102][0] + 1, Server.CountAnswers(301)[30102][0]);
            Assert.Empty(phone.Errors);
            File.Delete(saved);
        }

        [Fact]
        public void AFailedSendLeavesTheAnswerOpenForAnotherTry()
        {
            var saved = Path.Combine(Home, "survey2001_-1_301.bin");
            File.Delete(saved);
            var before = Server.CountAnswers(301)[30101][3];
            var phone = OpenSurveys();
            phone.Item("listView", 1);
            // Option 3, "Scarsa".
            phone.Item("radiogroup", 3);
            // The Backend is down for the send: another server in its place answers 500.
            Server.Stop();
            var down = new HttpListener();
            down.Prefixes.Add(Server.BaseUrl);
            down.Start();
            // The listener takes one request, answers status 500 and closes the response.
            down.GetContextAsync().ContinueWith(t => { t.Result.Response.StatusCode = 500; t.Result.Response.Close(); });
            // finally closes the listener and restarts the Backend even if the tap throws, so the
            // retry and later tests reach it.
            try { phone.Tap("lyCheck"); }
            finally { down.Close(); Server.Start(); }

            var screen = phone.Screen();
            Assert.Contains("toast: \"Si è verificato un errore", screen);
            // The "\n" requires that no [disabled] follows: the option stays chosen but open.
            Assert.Contains("Scarsa\" [x]\n", screen);
            phone.Tap("lyCheck");
            Assert.Contains("Scarsa\" [x] [disabled]", phone.Screen());
            // Only the retry counted: the failed send added nothing.
            Assert.Equal(before + 1, Server.CountAnswers(301)[30101][3]);
            File.Delete(saved);
        }

        [Fact]
        public void ClosedSurveyShowsTheResultsOfTheQuestionPicked()
        {
            var phone = OpenSurveys();
            // Row 0 is the closed survey; page 1 is its second question.
            phone.Item("listView", 0);
            phone.Page("viewPager", 1);
            phone.Tap("btnResult");

            var screen = phone.Screen();
            Assert.Contains("MessageAlert TextView \"Durata della relazione?\"", screen);
            // The bars are matched in the listed order, answer 3 first.
            Assert.Contains("PlotView bars: Risposta 3=50, Risposta 2=50, Risposta 1=0", screen);
        }
    }
}
