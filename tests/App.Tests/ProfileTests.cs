/*
 * Drives the profile form of a signed-in member or guest and checks the toast, the dump and the
 * Backend's user record. OpenProfile opens the user entry of the side menu on a host already
 * signed in. The saving test changes the shared sample user 1, so it snapshots the user as JSON
 * first and, in finally, writes the snapshot back and deletes the saved photo, keeping later tests
 * on the sample data.
 */
using System.IO;
using Newtonsoft.Json;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>The profile: editing and saving with a photo, a refused save, a guest's form.</summary>
    public class ProfileTests
    {
        static Phone.Host OpenProfile(Phone.Host phone)
        {
            phone.Tap("btnMenu");
            phone.Tap("menuUser");
            return phone;
        }

        [Fact]
        public void EditedProfileAndPhotoAreSaved()
        {
            var phone = StartAtHome();
            var mario = Server.FindUser(1);
            // Snapshot of user 1 before any edit.
            var before = JsonConvert.SerializeObject(mario);
            var photo = Path.Combine(Home, "data", "images", "persona.png");
            try
            {
                OpenProfile(phone);
                // The saved Name becomes "Marco,Rossi": only the first part of the comma-joined
                // name is edited.
                phone.Type("editName", "Marco");
                phone.Tap("checkMembership");
                // Row 1 of lvFilters sets Telberel to "Praticante".
                phone.Item("lvFilters", 1);
                phone.Tap("txtEditImgProfile");
                phone.Pick(photo);
                phone.Tap("switchNotification");
                phone.Tap("btnSave");

                var screen = phone.Screen();
                Assert.Contains("toast: \"Profilo aggiornato\"", screen);
                Assert.Contains("imgsSpeaker ImageView img:file://" + photo, screen);
                // Password stays "password1" because the password fields were left empty.
                Assert.Equal(("Marco,Rossi", "Praticante", false, "password1"), (mario.Name, mario.Telberel, mario.EnabledNotifications, mario.Password));
                // The picked photo is copied byte for byte to image.png in the files folder.
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(Home, "image.png")));
            }
            finally
            {
                // PopulateObject writes the snapshot back into the same server object, so holders
                // of it see the restored values.
                JsonConvert.PopulateObject(before, mario);
                File.Delete(Path.Combine(Home, "image.png"));
            }
        }

        [Fact]
        public void DifferentPasswordsAreRefused()
        {
            var phone = OpenProfile(StartAtHome());
            phone.Type("editPassword", "nuova1");
            phone.Type("editConfPass", "nuova2");
            phone.Tap("btnSave");

            // Mismatched passwords give the same toast as missing fields, and the Backend password
            // is unchanged.
            Assert.Contains("toast: \"Compila tutti i campi\"", phone.Screen());
            Assert.Equal("password1", Server.FindUser(1).Password);
        }

        [Fact]
        public void GuestSavesWithoutTheMemberRows()
        {
            var phone = StartPhone();
            phone.Type("editEmail", "giulia.bianchi@example.com");
            phone.Type("editPassword", "password2");
            phone.Tap("btnLogin");
            // The guest saves the form untouched; it shows no registration number or membership
            // rows.
            OpenProfile(phone).Tap("btnSave");

            var screen = phone.Screen();
            Assert.DoesNotContain("editNrRegistration", screen);
            Assert.DoesNotContain("checkMembership", screen);
            Assert.Contains("toast: \"Profilo aggiornato\"", screen);
        }
    }
}
