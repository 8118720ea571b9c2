using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.BackendModels;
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
            var content = JObject.Parse(File.ReadAllText(Path.Combine(Home, "data", "sample.json")))["content"];
            App.ContentManager.ContentValues.JsonObject = (JObject)content;
            App.Reset();

            var news = Call<IList<NewsModel>>(App.NewsService.GetNews).Result;
            var downloads = Call<IList<NewsModel>>(App.NewsService.GetDownloads).Result;

            Assert.Equal(new[] { 5001, 5002 }, news.Select(n => n.Id).OrderBy(i => i));
            Assert.Equal(5101, Assert.Single(downloads).Id);
        }

        [Fact]
        public void LoginRemembersTheUser()
        {
            Login(Mario, remember: true);

            Assert.Equal(1, AppConfig.UserId);
            Assert.Equal("Mario", App.UserService.CurrentUser.FirstName);
            var restored = new UserService().CurrentUser;
            Assert.Equal(("mario.rossi@example.com", "password1"), (restored.Email, restored.Password));
        }

        [Fact]
        public void WrongPasswordFails()
        {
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

            Assert.True(Call<bool>(App.UserService.Update).Result);
            Assert.StartsWith("Marco,", Server.FindUser(1).Name);
        }

        [Fact]
        public void RegisterAddsTheUser()
        {
            var user = new UserModel { FirstName = "Anna", LastName = "Verdi", Email = "anna.verdi@example.com", Password = "segreta" };

            Assert.True(Call<bool>(cb => App.UserService.Register(user, RegisterType.Guess, cb)).Result);
            Assert.Equal("segreta", Server.FindUser("anna.verdi@example.com").Password);
        }

        [Fact]
        public void RecoverPasswordKnowsTheEmail()
        {
            Assert.True(Call<bool>(cb => App.UserService.RecoverPassword("mario.rossi@example.com", cb)).Result);
            Assert.False(Call<bool>(cb => App.UserService.RecoverPassword("nessuno@example.com", cb)).Result);
        }

        /// <summary>Subscribing twice leaves the connections to the server free for the next call.</summary>
        [Fact]
        public void SubscribeToEvents()
        {
            Login(Mario);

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
                App.UserService.CurrentUser.Password = "nuova1";
                Assert.True(Call<bool>(App.UserService.Update).Result);
                App.UserService.CurrentUser.Password = "";
                Assert.True(Call<bool>(App.UserService.Update).Result);

                Assert.Equal("nuova1", Server.FindUser(1).Password);
            }
            finally
            {
                lock (Server.SyncRoot)
                    Server.FindUser(1).Password = "password1";
            }
        }

        [Fact]
        public void SurveyAnswerIsCountedAndAClosedSurveyReportsItsAnswers()
        {
            Login(Mario);
            var survey = Call<SurveyModel[]>(App.EventAndSpeakersService.GetSurveys).Result.Single(s => s.Id == 301);
            var before = Server.CountAnswers(301)[30101][1];
            // Progress that a survey screen saved in this run would make the survey done.
            foreach (var file in Directory.GetFiles(Home, "survey*_301.bin")) File.Delete(file);
            var manager = new SurveyManager(survey);
            var question = survey.Questions.Single(q => q.Id == 30101);
            question.SelectedAnswer = 1;

            Assert.True(Call<bool>(cb => manager.Send(question, cb)).Result);
            Assert.Equal(before + 1, Server.CountAnswers(301)[30101][1]);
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

            var id = Call<int>(cb => App.ChatService.SendRequestMsg(-1, 2001, new MessageToSend { Text = "Domanda sul \"badge\"", Images = new TalraFen.ContentManager.Models.ImageInfo[0] }, category, cb)).Result;
            Call<int>(cb => App.ChatService.SendRequestMsg(id, 2001, new MessageToSend { Text = "Seguito in C:\\badge", Images = new TalraFen.ContentManager.Models.ImageInfo[0] }, category, cb));
            var messages = Call<IList<TalraFen.ContentManager.Models.Request>>(cb => App.ChatService.GetRequestMsgs(id, 0, cb)).Result;

            Assert.Equal(1, Server.Requests.Single(r => r.Id == id).UserId);
            Assert.Equal(new[] { "Domanda sul \"badge\"", "Seguito in C:\\badge" }, messages.Select(m => m.Msg));
        }
    }
}
