/*
 * Checks the way into the app: a sign-in that reaches home, a wrong password and an empty field
 * kept on the login screen with a toast, services pointed at a closed port that report errors
 * while the main queue keeps turning, and menu navigation that brings an open screen forward
 * instead of stacking another.
 */
using System;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>The start: login to home, a failed login, and the side menu.</summary>
    public class StartTests
    {
        [Fact]
        public void LoginOpensHome()
        {
            // StartAtHome itself asserts HomeActivity; home must also show the first event's
            // title.
            var screen = StartAtHome().Screen();

            Assert.Contains("Congresso Nazionale 2025", screen);
            Assert.Empty(StartPhone().Errors);
        }

        [Fact]
        public void FailedLoginShowsTheError()
        {
            var phone = StartPhone();
            phone.Type("editEmail", "mario.rossi@example.com");
            phone.Type("editPassword", "sbagliata");
            phone.Tap("btnLogin");

            var screen = phone.Screen();
            Assert.Contains("== LoginActivity ==", screen);
            // Only the start of the error toast is matched.
            Assert.Contains("toast: \"Si è verificato un errore", screen);
        }

        /// <summary>A server that can't be reached: the login and the content download report it, and the connectivity
        /// check after the download's last try keeps off the main thread.</summary>
        [Fact]
        public void AnUnreachableServerIsReportedWithoutHoldingTheMainThread()
        {
            // Port 1 on loopback refuses connections, so both calls fail.
            const string down = "http://127.0.0.1:1/";
            TalraFen.Api.WebService.ServiceError loginError = null, contentError = null;
            // The services are built directly on the dead URL; each callback keeps only the error.
            new TalraFen.Api.WebService.UserService(99, down).Login(new TalraFen.Api.Models.UserModel { Email = "mario.rossi@example.com", Password = "password1" }, (ok, error) => loginError = error);
            new TalraFen.Api.WebService.ContentService(down, 99, 1).GetContent((content, error) => contentError = error);
            // last and longest track the widest gap between RunUntil's checks; each check follows
            // one main-queue item or a 50 ms wait, so a long gap means the main thread was
            // blocked.
            var last = DateTime.UtcNow;
            var longest = TimeSpan.Zero;

            RunUntil(() =>
            {
                var now = DateTime.UtcNow;
                if (now - last > longest) longest = now - last;
                last = now;
                return loginError != null && contentError != null;
            });
            Assert.True(longest < TimeSpan.FromSeconds(1), "the main thread was held for " + longest);
        }

        [Fact]
        public void EmptyFieldIsRefused()
        {
            var phone = StartPhone();
            // The email is emptied and no password is typed.
            phone.Type("editEmail", "");
            phone.Tap("btnLogin");

            Assert.Contains("toast: \"Compila tutti i campi\"", phone.Screen());
        }
    
        [Fact]
        public void MenuBringsAnOpenScreenToTheFront()
        {
            var phone = StartAtHome();
            // Events, Speakers, then Events again: the second Events tap finds that screen already
            // open.
            foreach (var entry in new[] { "menuEvents", "menuSpeakers", "menuEvents" })
            {
                phone.Tap("btnMenu");
                phone.Tap(entry);
            }
            Assert.Contains("== EventsActivity ==", phone.Screen());

            // Back goes to speakers and then home, so only one events screen remains: the open one
            // was moved forward.
            phone.Back();
            Assert.Contains("== SpeakersActivity ==", phone.Screen());
            phone.Back();
            Assert.Contains("== HomeActivity ==", phone.Screen());
        }
    }
}
