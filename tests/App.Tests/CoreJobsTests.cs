/*
 * Exercises the Core services of MainApp.Instance the way the screens call them, and checks the
 * outcomes against the Backend Server. Each callback method runs through Call, whose outcome
 * deconstructs into a result and an error. Tests that need other content parse data/sample.json
 * again and edit that copy. WithContent then swaps the copy in by setting ContentValues.JsonObject
 * and calling App.Reset, and restores the sample afterward. Server state a test changes, such as a
 * password, a user ID or the log hook, is put back in a finally block, with the user data changed
 * under Server.SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Core;
using Core.BackendModels;
using Core.Utils;
using Core.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>
    /// The Core jobs, through MainApp.Instance as the screens call them, against the Backend.
    /// </summary>
    public class CoreJobsTests
    {
        static MainApp App => MainApp.Instance;

        [Fact]
        public void NewsAndDownloadsAreReadFromTheContent()
        {
            // This is the same content that SampleContent gives. App.Reset follows the new
            // JsonObject, in the same order WithContent keeps.
            var content = JObject.Parse(File.ReadAllText(Path.Combine(Home, "data", "sample.json")))["content"];
            App.ContentManager.ContentValues.JsonObject = (JObject)content;
            App.Reset();

            var news = Call<IList<NewsModel>>(App.NewsService.GetNews).Result;
            var downloads = Call<IList<NewsModel>>(App.NewsService.GetDownloads).Result;

            // IDs are sorted before comparing, so the order in which the service lists them does
            // not matter.
            Assert.Equal(new[] { 5001, 5002 }, news.Select(n => n.Id).OrderBy(i => i));
            Assert.Equal(5101, Assert.Single(downloads).Id);
        }

        [Fact]
        public void LoginRemembersTheUser()
        {
            Login(Mario, remember: true);

            Assert.Equal(1, AppConfig.UserId);
            Assert.Equal("Mario", App.UserService.CurrentUser.FirstName);
            // A new UserService, apart from the one MainApp holds, still gives back the email and
            // password that Login was given with remember set.
            var restored = new UserService().CurrentUser;
            Assert.Equal(("mario.rossi@example.com", "password1"), (restored.Email, restored.Password));
        }

        [Fact]
        public void WrongPasswordFails()
        {
            // The outcome deconstructs into the result and the error, and a wrong password must
            // give false with some error.
            var (ok, error) = Call<bool>(cb => App.UserService.Login(new UserModel { Email = "mario.rossi@example.com", Password = "wrong" }, false, cb));

            Assert.False(ok);
            Assert.NotNull(error);
        }

        [Fact]
        public void DownloadedContentGivesEventsSpeakersSurveysAndHome()
        {
            Login(Mario);

            var events = Call<EventModel[]>(App.EventAndSpeakersService.GetEvents).Result;
            var speakers = Call<IList<SpeakerModel>>(App.EventAndSpeakersService.GetSpeakers).Result;
            var surveys = Call<SurveyModel[]>(App.EventAndSpeakersService.GetSurveys).Result;
            // Reads the speeches of event 2001, the same event the home model points to.
            var eventSpeakers = Call<EventSpeakerModel[]>(cb => App.EventAndSpeakersService.GetEventSpeakers(2001, cb)).Result;

            Assert.Equal(new[] { 2001, 2002 }, events.Select(e => e.Id).OrderBy(i => i));
            Assert.Equal(2, speakers.Count);
            Assert.Equal(new[] { 301, 302 }, surveys.Select(s => s.Id).OrderBy(i => i));
            Assert.Equal(2, eventSpeakers.Length);
            Assert.Equal(2001, App.ContentService.HomeModel.Event.Id);
        }

        [Fact]
        public void ProfileUpdateReachesTheServer()
        {
            Login(Mario);
            App.UserService.CurrentUser.FirstName = "Marco";

            // Update sends CurrentUser as edited. The server keeps the name with the first name
            // before a comma, here "Marco,".
            Assert.True(Call<bool>(App.UserService.Update).Result);
            Assert.StartsWith("Marco,", Server.FindUser(1).Name);
        }

        [Fact]
        public void RegisterAddsTheUser()
        {
            var user = new UserModel { FirstName = "Anna", LastName = "Verdi", Email = "anna.verdi@example.com", Password = "segreta" };

            // Register must report true, and the server stores the password exactly as given.
            Assert.True(Call<bool>(cb => App.UserService.Register(user, RegisterType.Guess, cb)).Result);
            Assert.Equal("segreta", Server.FindUser("anna.verdi@example.com").Password);
        }

        [Fact]
        public void RecoverPasswordKnowsTheEmail()
        {
            Assert.True(Call<bool>(cb => App.UserService.RecoverPassword("mario.rossi@example.com", cb)).Result);
            // An unknown email gives false.
            Assert.False(Call<bool>(cb => App.UserService.RecoverPassword("nessuno@example.com", cb)).Result);
        }

        /// <summary>Subscribing twice leaves the connections to the server free for the next call.</summary>
        [Fact]
        public void SubscribeToEvents()
        {
            Login(Mario);

            // Both subscriptions to event 2001 must report true, so a repeat is not an error. The
            // password recovery after them is the next call to the server.
            for (var i = 0; i < 2; i++)
                Assert.True(Call<bool>(cb => App.EventAndSpeakersService.SubscribeEvent(2001, cb)).Result);
            Assert.Contains(Server.Subscriptions, s => s.Event == 2001 && s.User == 1);
            Assert.True(Call<bool>(cb => App.UserService.RecoverPassword("mario.rossi@example.com", cb)).Result);
        }

        [Fact]
        public void AProfileSaveWithoutPasswordKeepsTheOneTheUserNowHas()
        {
            Login(Mario);
            try
            {
                // The first Update sets a new password and the second sends an empty one. After
                // both, the server must still hold nuova1.
                App.UserService.CurrentUser.Password = "nuova1";
                Assert.True(Call<bool>(App.UserService.Update).Result);
                App.UserService.CurrentUser.Password = "";
                Assert.True(Call<bool>(App.UserService.Update).Result);

                Assert.Equal("nuova1", Server.FindUser(1).Password);
            }
            finally
            {
                // Puts back password1, the password Login(Mario) logs in with, under the same lock
                // the server data is read with.
                lock (Server.SyncRoot)
                    Server.FindUser(1).Password = "password1";
            }
        }

        [Fact]
        public void SurveyAnswerIsCountedAndAClosedSurveyReportsItsAnswers()
        {
            Login(Mario);
            var survey = Call<SurveyModel[]>(App.EventAndSpeakersService.GetSurveys).Result.Single(s => s.Id == 301);
            // Counts answer index 1 to question 30101 before sending. With 4 there now, 5 is
            // expected after the send.
            var before = Server.CountAnswers(301)[30101][1];
            // Progress that a survey screen saved in this run would make the survey done.
            foreach (var file in Directory.GetFiles(Home, "survey*_301.bin")) File.Delete(file);
            var manager = new SurveyManager(survey);
            var question = survey.Questions.Single(q => q.Id == 30101);
            // Index 1 is the same index at which CountAnswers is read above.
            question.SelectedAnswer = 1;

            Assert.True(Call<bool>(cb => manager.Send(question, cb)).Result);
            Assert.Equal(before + 1, Server.CountAnswers(301)[30101][1]);
            // Survey 301 is still open, while the closed survey 302 gives the answers 30201 and
            // 30202.
            Assert.False(Call<bool>(cb => App.EventAndSpeakersService.IsSurveyClose(301, cb)).Result);
            var answers = Call<SurveyAnswer[]>(cb => App.EventAndSpeakersService.GetSurveyAnswers(302, cb)).Result;
            Assert.Equal(new[] { 30201, 30202 }, answers.Select(a => a.Id).OrderBy(i => i));
        }

        /// <summary>Quotes and backslashes in the texts reach the server as typed.</summary>
        [Fact]
        public void NewChatRequestReplyAndMessages()
        {
            Login(Mario);
            var category = new RequestCategory { Id = 501, Description = "Informazioni" };

            // Request ID -1 asks for a new request, whose ID comes back, and the second call adds
            // to that request. The texts hold a quote and a backslash.
            var id = Call<int>(cb => App.ChatService.SendRequestMsg(-1, 2001, new MessageToSend { Text = "Domanda sul \"badge\"", Images = new TalraFen.ContentManager.Models.ImageInfo[0] }, category, cb)).Result;
            Call<int>(cb => App.ChatService.SendRequestMsg(id, 2001, new MessageToSend { Text = "Seguito in C:\\badge", Images = new TalraFen.ContentManager.Models.ImageInfo[0] }, category, cb));
            var messages = Call<IList<TalraFen.ContentManager.Models.Request>>(cb => App.ChatService.GetRequestMsgs(id, 0, cb)).Result;

            Assert.Equal(1, Server.Requests.Single(r => r.Id == id).UserId);
            // The new request's messages are expected in the order they were sent.
            Assert.Equal(new[] { "Domanda sul \"badge\"", "Seguito in C:\\badge" }, messages.Select(m => m.Msg));
        }

        /// <summary>
        /// Parses the file anew on each call, so every caller edits a copy of its own.
        /// </summary>
        static JObject SampleContent() => (JObject)JObject.Parse(File.ReadAllText(Path.Combine(Home, "data", "sample.json")))["content"];

        /// <summary>
        /// Returns the first module in client_modules with that type. First throws when there is
        /// none.
        /// </summary>
        static JToken Module(JObject content, string type) => content["client_modules"].First(m => (string)m["type"] == type);

        /// <summary>Runs the checks on the given content, then puts the sample content back.</summary>
        static void WithContent(JObject content, Action checks)
        {
            App.ContentManager.ContentValues.JsonObject = content;
            App.Reset();
            try { checks(); }
            finally
            {
                // Restored in finally, so content edited for a failed check does not reach the
                // next test. A fresh parse is needed because the edited object would keep its
                // changes.
                App.ContentManager.ContentValues.JsonObject = SampleContent();
                App.Reset();
            }
        }

        /// <summary>An event without start date, a category without logo and a type without banner, a speech without date: in the
        /// services and on the screens.</summary>
        [Fact]
        public void EventsAndSpeechesWithMissingDatesAndImagesStillLoad()
        {
            var content = SampleContent();
            var fields = Module(content, "events")["fields_content"];
            // The first Italian event loses its start. The first category's logo and the first
            // type's banner become empty arrays, and the first speech loses its date.
            fields["it"]["events"][0]["eventStart"] = null;
            fields["categories"][0]["logo"] = new JArray();
            fields["types"][0]["banner"] = new JArray();
            fields["speeches"][0]["speechDate"] = null;
            // The phone starts on the sample content, and the screens below are opened after the
            // swap.
            var phone = StartAtHome();

            WithContent(content, () =>
            {
                var events = Call<EventModel[]>(App.EventAndSpeakersService.GetEvents).Result;
                var speeches = Call<EventSpeakerModel[]>(cb => App.EventAndSpeakersService.GetEventSpeakers(2001, cb)).Result;

                // The events are not sorted here: 2002 comes before 2001, whose category has no
                // logo.
                Assert.Equal(new[] { 2002, 2001 }, events.Select(e => e.Id));
                Assert.Null(events[1].EventCategory.Logo);
                Assert.Equal(new[] { "Relazione di apertura", "Nuove linee guida" }, speeches.Select(s => s.TitleSpeech));

                // The screens show them too.
                phone.Tap("btnMenu");
                phone.Tap("menuEvents");
                phone.Item("listView", 1);
                phone.Tap("btnEventSpeakers");
                Assert.Contains("\"Relazione di apertura\"", phone.Screen());
                // No errors were raised while the edited event screens were shown.
                Assert.Empty(phone.Errors);
            });
        }

        /// <summary>Without the home module the home fails each time it is read, not only the first.</summary>
        [Fact]
        public void HomeWithoutItsModuleFailsEachRead()
        {
            var content = SampleContent();
            // Removes the home-page module from the copy.
            Module(content, "home-page").Remove();

            WithContent(content, () =>
            {
                Assert.ThrowsAny<Exception>(() => App.ContentService.HomeModel);
                // Read a second time, and this read must throw as well.
                Assert.ThrowsAny<Exception>(() => App.ContentService.HomeModel);
            });
        }

        [Fact]
        public void ChatsAreListedWithoutTheEventsModule()
        {
            Login(Mario);
            // ?.Count > 0 is false while Requests or its list is null. The wait therefore ends
            // only once at least one request has been downloaded.
            RunUntil(() => AppConfig.Requests?.Request?.Count > 0);
            var content = SampleContent();
            Module(content, "events").Remove();

            WithContent(content, () =>
            {
                var chats = Call<IList<ChatModel>>(App.ChatService.GetChats).Result;

                // Without the events module, chat 601 is still listed, but with no title.
                Assert.Contains(chats, c => c.RequestId == 601 && c.Title == null);
            });
        }

        /// <summary>An empty first answer is not offered: the first option shown is answer2.</summary>
        [Fact]
        public void SurveyAnswerIsTheOptionPickedWhenAnEarlierOneIsEmpty()
        {
            Login(Mario);
            var content = SampleContent();
            // Question 30102 of survey 301 gets an empty answer1, and saved survey progress is
            // deleted as in the test above.
            var item = Module(content, "events")["fields_content"]["surveys"].First(s => (int)s["id"] == 301)["items"].First(i => (int)i["id"] == 30102);
            item["answer1"] = "";
            foreach (var file in Directory.GetFiles(Home, "survey*_301.bin")) File.Delete(file);

            WithContent(content, () =>
            {
                var survey = Call<SurveyModel[]>(App.EventAndSpeakersService.GetSurveys).Result.First(s => s.Id == 301);
                var question = survey.Questions.Single(q => q.Id == 30102);
                // Index 0 of the offered answers is "No", which the server records as answer2,
                // because the empty answer1 takes no index.
                question.SelectedAnswer = 0;

                Assert.Equal(new[] { "No" }, question.PossibleAnswers);
                Assert.True(Call<bool>(cb => new SurveyManager(survey).Send(question, cb)).Result);
                // The server's answers are read under its lock.
                lock (Server.SyncRoot)
                    Assert.Equal("answer2", Server.SurveyAnswers.Single(a => a.User == 1 && a.Survey == 301 && a.Question == 30102).Answer);
            });
        }

        /// <summary>Done comes once when the countdown ends, also to a handler added after a second Start.</summary>
        [Fact]
        public void CountdownEndRaisesDoneOnceAfterARestart()
        {
            Login(Mario);
            // Sets up a one-second countdown with a single question. The manager is started,
            // stopped and started again, and the handler is added only after the second Start.
            var survey = new SurveyModel { Id = 301, SurveyOwner = new SurveyOwner(), Countdown = TimeSpan.FromSeconds(1) };
            survey.Questions.Add(new QuestionModel { Id = 1, PossibleAnswers = new List<string> { "Sì" } });
            var manager = new SurveyManager(survey);
            manager.Start();
            manager.Stop();
            manager.Start();
            var done = 0;
            manager.Done += () => done++;

            // Waits for the first Done, and exactly one must have come.
            RunUntil(() => done > 0, 10);
            Assert.Equal(1, done);
        }

        /// <summary>
        /// Login reports (true, no error) without content, and false when the profile and the content then fail,
        /// whichever answer comes last (the server's answer to the other is held back).
        /// </summary>
        [Fact]
        public void LoginReportsItsOutcome()
        {
            // Called with false as the last argument, Login gives true and no error.
            var (ok, error) = Call<bool>(cb => App.UserService.Login(Mario, false, cb, false));
            Assert.True(ok);
            Assert.Null(error);

            var mario = Server.FindUser(1);
            // Runs two rounds: the first slows the content request under /modules/, the second the
            // profile request under /api/user/.
            foreach (var last in new[] { "/modules/", "/api/user/" })
            {
                // Each logged line passes through this hook. After login-user the user's ID
                // becomes 9999 for the requests that follow. The line matching last then waits a
                // second, so its answer comes after the other one.
                Server.Log = new LineWriter(line =>
                {
                    if (line.Contains("login-user")) lock (Server.SyncRoot) mario.Id = 9999;
                    if (line.Contains(last)) System.Threading.Thread.Sleep(1000);
                });
                try
                {
                    (ok, error) = Call<bool>(cb => App.UserService.Login(Mario, false, cb));
                    Assert.False(ok);
                    Assert.NotNull(error);
                }
                finally
                {
                    // The hook is removed and ID 1 restored even if an assertion failed, since
                    // other tests log in as user 1.
                    Server.Log = null;
                    lock (Server.SyncRoot) mario.Id = 1;
                }
            }
        }

        /// <summary>
        /// Only WriteLine(string) reaches the action. TextWriter's other writes end in its
        /// Write(char), which does nothing.
        /// </summary>
        class LineWriter : TextWriter
        {
            readonly Action<string> _line;
            public LineWriter(Action<string> line) { _line = line; }
            public override Encoding Encoding => Encoding.UTF8;
            public override void WriteLine(string value) => _line(value);
        }

        [Fact]
        public void ShuffleLeavesAPairInEitherOrder()
        {
            // Shuffles a pair 64 times. A fair shuffle would give the same order every time with a
            // chance of 2 in 2^64, so both orders must show up.
            var orders = new HashSet<string>();
            for (var i = 0; i < 64; i++)
            {
                var pair = new List<int> { 1, 2 };
                pair.Shuffle();
                orders.Add(string.Join(",", pair));
            }

            Assert.Equal(2, orders.Count);
        }

        /// <summary>A chat notification that names no request is raised all the same, with no chat to open.</summary>
        [Fact]
        public void ChatNotificationWithoutItsRequest()
        {
            Login(Mario);
            NotificationEventArgs raised = null;
            // The handler is removed in finally. Since raised is checked only after the call
            // returns, the event must come during GetEventForNotification.
            EventHandler<NotificationEventArgs> handler = (sender, e) => raised = e;
            App.NotificationManager.OnNotification += handler;
            try
            {
                // Sends a Chat notification that names no request, with null as the second
                // argument.
                App.NotificationManager.GetEventForNotification(new TalraFen.Api.Models.NotificationModel { ModuleId = (int)ScreenType.Chat }, null);
            }
            finally
            {
                App.NotificationManager.OnNotification -= handler;
            }

            Assert.Equal(ScreenType.Chat, raised.ForScreen);
            Assert.Null(raised.Model);
        }

        /// <summary>Urls ending in the same file name keep apart; a failed download is dropped.</summary>
        [Fact]
        public void DownloadsKeepEachUrlApartAndDropAFailedOne()
        {
            // Downloads one URL and waits until the callback hands over its list of files.
            IList<string> Download(string url)
            {
                IList<string> files = null;
                DownloadManager.DownloadFiles(new[] { url }, f => files = f);
                RunUntil(() => files != null);
                return files;
            }

            // An existing image gives one file, while the same file name under a missing path
            // gives none.
            Assert.Single(Download(Server.BaseUrl + "resources/images/evento.png"));
            Assert.Empty(Download(Server.BaseUrl + "resources/missing/evento.png"));
        }
    }
}
