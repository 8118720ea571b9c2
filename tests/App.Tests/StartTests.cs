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
            Assert.Contains("toast: \"Si è verificato un errore", screen);
        }

        [Fact]
        public void EmptyFieldIsRefused()
        {
            var phone = StartPhone();
            phone.Type("editEmail", "");
            phone.Tap("btnLogin");

            Assert.Contains("toast: \"Compila tutti i campi\"", phone.Screen());
        }
    
        [Fact]
        public void MenuBringsAnOpenScreenToTheFront()
        {
            var phone = StartAtHome();
            foreach (var entry in new[] { "menuEvents", "menuSpeakers", "menuEvents" })
            {
                phone.Tap("btnMenu");
                phone.Tap(entry);
            }
            Assert.Contains("== EventsActivity ==", phone.Screen());

            phone.Back();
            Assert.Contains("== SpeakersActivity ==", phone.Screen());
            phone.Back();
            Assert.Contains("== HomeActivity ==", phone.Screen());
        }
    }
}
