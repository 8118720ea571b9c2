/*
 * Drives the app on the test host through the side menu into the events and speakers screens, and
 * checks each screen by matching text in the host's screen dump. Every test except the image one
 * signs in fresh through Open, so tests share no screens but do share the one in-process Backend
 * and its sample data. The checks cover the event rows and details, the opened link and map
 * address, the optional credits and partner rows, image scaling, an event's speeches, the speaker
 * search and letter index, and speaker details.
 */
using System.IO;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Droid;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>Events list and details, event speakers, the speakers directory and a speaker, from the side menu.</summary>
    public class EventsAndSpeakersTests
    {
        /// <summary>
        /// Returns a signed-in host already on the chosen screen: menu is the view id of a
        /// side-menu entry, tapped once btnMenu has opened the menu.
        /// </summary>
        static Phone.Host Open(string menu)
        {
            var phone = StartAtHome();
            phone.Tap("btnMenu");
            phone.Tap(menu);
            return phone;
        }

        [Fact]
        public void EventsListOpensEachEventAndItsLink()
        {
            var phone = Open("menuEvents");
            var list = phone.Screen();
            // Each row is matched as quoted cells joined by " | ": day / month, year, title, city.
            Assert.Contains("\"12 / 6\" | \"2025\" | \"Congresso Nazionale 2025\" | \"Roma\"", list);
            Assert.Contains("\"20 / 3\" | \"2025\" | \"Workshop di primavera\" | \"Milano\"", list);

            // Item taps row 0 of the view with id listView, opening the first event's details.
            phone.Item("listView", 0);
            var screen = phone.Screen();
            Assert.Contains("txtEventTitle TextView \"Congresso Nazionale 2025\"", screen);
            // The span shows day/month/year without leading zeros and 24-hour times, start then
            // end.
            Assert.Contains("\"12/6/2025 09:00 - 13/6/2025 18:00\"", screen);
            Assert.Contains("evento.png", screen);
            // The "\n  " in the expected text requires the body title to sit on the line just
            // above the body text, not merely both to be present.
            Assert.Contains("txtEventBodyTitle TextView \"Programma\"\n  txtEventBodyText TextView \"Due giornate di relazioni e confronto.\"", screen);
            Assert.Contains("txtEventCredits TextView \"Crediti: 8\"", screen);
            // Only the "img:" prefix of the partner image is matched, so any image source passes
            // as long as the image line follows the partner text.
            Assert.Contains("txtEventPartner TextView \"In collaborazione con Fondazione Salute\"\n    imgEventPartner ImageView img:", screen);
            phone.Tap("txtEventLink");
            // The dump records the tapped URL after "opened:".
            Assert.Contains("opened: https://example.com/congresso", phone.Screen());
            phone.Back();
            phone.Tap("txtEventAddress");
            // The address becomes a maps query with spaces as %20 and commas as %2C.
            Assert.Contains("opened: http://maps.google.co.in/maps?q=Via%20dei%20Congressi%2C%20Roma%2C%20RM", phone.Screen());

            // The list stores each chosen event under the same key: the second one must show.
            phone.Back();
            // The first Back left the opened map, this one leaves the details for the list.
            phone.Back();
            phone.Item("listView", 1);
            Assert.Contains("txtEventTitle TextView \"Workshop di primavera\"", phone.Screen());
            // The second event has no credits and no partner, so those views are absent from the
            // dump, not shown empty.
            Assert.DoesNotContain("txtEventCredits", phone.Screen());
            Assert.DoesNotContain("lyEventPartner", phone.Screen());
            // Errors collects failures the host met; it must stay empty across both detail
            // openings.
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void AnImageLoadedWithAMaxWidthAndHeightFitsBoth()
        {
            // No login is needed here: the host is started so that Application.Context exists.
            StartPhone();
            var img = new ImageView(Application.Context);
            // The 128x64 event picture.
            img.LoadWithPicasso(Path.Combine(Home, "data", "images", "evento.png"), 64, 16);
            // Loading is asynchronous, so RunUntil pumps the main queue until the drawable is set,
            // or throws TimeoutException after 30 seconds.
            RunUntil(() => img.Drawable != null);

            var bitmap = ((BitmapDrawable)img.Drawable).Bitmap;
            // The 2:1 picture must fit 64 wide and 16 high: width 64 would need height 32, too
            // tall, so the height limits it and the width becomes 16 × 2 = 32.
            Assert.Equal((32, 16), (bitmap.Width, bitmap.Height));
        }

        [Fact]
        public void EventSpeakersListTheSpeechesOfTheEvent()
        {
            var phone = Open("menuEvents");
            phone.Item("listView", 0);
            phone.Tap("btnEventSpeakers");

            var screen = phone.Screen();
            Assert.Contains("== EventSpeakersActivity ==", screen);
            // Each row carries speaker, event title and speech title, so both rows name the first
            // event.
            Assert.Contains("\"Luca Bianchi\" | \"Congresso Nazionale 2025\" | \"Relazione di apertura\"", screen);
            Assert.Contains("\"Anna Verdi\" | \"Congresso Nazionale 2025\" | \"Nuove linee guida\"", screen);
        }

        [Fact]
        public void SpeakersSearchAndIndex()
        {
            var phone = Open("menuSpeakers");
            // "BIAN" matches "Luca Bianchi" regardless of case, leaving one row.
            phone.Type("editSearch", "BIAN");
            var found = phone.Screen();
            Assert.Contains("listSpeakers ListView 1 rows", found);
            Assert.Contains("\"Luca Bianchi\"", found);
            // Clearing the search restores the full list before the index is tried.
            phone.Type("editSearch", "");

            // The index column's letters have no ids: "L" is the 12th.
            ((ViewGroup)phone.Find("lyIndex")).GetChildAt(11).PerformClick();
            // RunUntilIdle lets the scroll queued by the click run before the dump is read.
            phone.RunUntilIdle();
            // On the full two-row list "L" scrolls to row 1; row 0 is Anna Verdi.
            Assert.Contains("listSpeakers ListView 2 rows (scrolled to 1)", phone.Screen());
        }

        [Fact]
        public void SpeakersSearchFiltersAtOnceAndStaysAfterAReload()
        {
            var phone = Open("menuSpeakers");
            // Typing filters on the main thread, before the host runs anything else.
            ((EditText)phone.Find("editSearch")).Text = "BIAN";
            // The count is read right after setting Text, with no queue run in between, so the
            // filter must apply while the text changes.
            Assert.Equal(1, ((ListView)phone.Find("listSpeakers")).Adapter.Count);

            // Back from another screen of the menu, the speakers load again under the same search.
            phone.Tap("btnMenu");
            phone.Tap("menuEvents");
            phone.Tap("btnMenu");
            phone.Tap("menuSpeakers");
            ((ViewGroup)phone.Find("lyIndex")).GetChildAt(11).PerformClick();
            phone.RunUntilIdle();
            // With only the filtered row left, "L" scrolls to row 0, so the index works on the
            // filtered list.
            Assert.Contains("listSpeakers ListView 1 rows (scrolled to 0)", phone.Screen());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void SpeakerDetailsShowEachChosenSpeaker()
        {
            var phone = Open("menuSpeakers");
            // Row 1 is opened before row 0 so that a details screen keeping the earlier speaker
            // would fail.
            phone.Item("listSpeakers", 1);
            Assert.Contains("text_details TextView \"Presidente dell'associazione.\"", phone.Screen());

            phone.Back();
            phone.Item("listSpeakers", 0);
            var screen = phone.Screen();
            Assert.Contains("text_name TextView \"Anna Verdi\"", screen);
            // A speaker with no photo shows the nopic drawable.
            Assert.Contains("image_speaker ImageView img:@drawable/nopic", screen);
        }
    }
}
