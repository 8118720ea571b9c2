/*
 * Signs in, opens the news, downloads and notifications screens, and feeds push payloads to the
 * host to check what the app shows and what it reports to the Backend. Push builds the payload,
 * Badge reads the unread count from the open menu's dump, and Server exposes the Backend's users
 * and stored notifications, so tests can check the delivered and read dates. Badge checks compare
 * against a count read first, because unread notifications left by other tests stay in the shared
 * store. One test drives the notification store directly and polls its saved file.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Widget;
using PushNotification.Plugin;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>News and downloads to their details and link; push notifications to the list, the badge and their screen.</summary>
    public class NewsTests
    {
        /// <summary>
        /// The message field is itself a JSON string, so inner quotes are escaped twice: with 9101,
        /// 1109 and "Nuovo download" it holds {"notification":9101,"module":1109,"title":"Nuovo
        /// download","body":"Testo"}. sub goes inside that inner object before its closing brace,
        /// so it must start with an escaped comma.
        /// </summary>
        static string Push(int id, int module, string title, string sub = "") =>
            "{\"message\":\"{\\\"notification\\\":" + id + ",\\\"module\\\":" + module + ",\\\"title\\\":\\\"" + title + "\\\",\\\"body\\\":\\\"Testo\\\"" + sub + "}\"}";

        static Phone.Host OpenMenu(string entry)
        {
            var phone = StartAtHome();
            phone.Tap("btnMenu");
            phone.Tap(entry);
            return phone;
        }

        [Fact]
        public void NewsOpensItsDetailsAndLink()
        {
            var phone = OpenMenu("menuNews");
            phone.Item("listView", 0);
            // The header reads "Dettaglio news" while text_title carries the chosen item.
            Assert.Contains("TitleText TextView \"Dettaglio news\"", phone.Screen());
            Assert.Contains("text_title TextView \"Aperte le iscrizioni\"", phone.Screen());

            phone.Tap("btnLink");
            Assert.Contains("opened: https://example.com/iscrizione/2001", phone.Screen());
        }

        [Fact]
        public void DownloadOpensItsFile()
        {
            var phone = OpenMenu("menuDownload");
            phone.Item("listView", 0);
            // Downloads use the same btnLink, labelled "Scarica".
            Assert.Contains("btnLink Button \"Scarica\"", phone.Screen());

            phone.Tap("btnLink");
            Assert.Contains("opened: https://example.com/programma.pdf", phone.Screen());
        }

        /// <summary>From news details the menu brings back the list screen below it, showing the downloads.</summary>
        [Fact]
        public void TheMenuShowsTheListOfItsEntryFromADetailsScreen()
        {
            var phone = OpenMenu("menuNews");
            phone.Item("listView", 0);
            phone.Tap("btnMenu");
            phone.Tap("menuDownload");

            Assert.Contains("TitleText TextView \"Download\"", phone.Screen());
            Assert.Contains("\"Programma del congresso (PDF)\"", phone.Screen());
            // The details text must be gone: the list screen is shown, not stacked above the
            // details.
            Assert.DoesNotContain("Aperte le iscrizioni", phone.Screen());
        }

        /// <summary>The badge on the open menu (hidden at 0).</summary>
        static int Badge(Phone.Host phone)
        {
            var badge = Regex.Match(phone.Screen(), "txtBadge TextView \"(\\d+)\"");
            // No match means the badge is hidden, counted as 0.
            return badge.Success ? int.Parse(badge.Groups[1].Value) : 0;
        }

        [Fact]
        public void PushLandsInTheListAndBadgeAndStaysRead()
        {
            var phone = StartAtHome();
            // Login must have stored the device's push token as user 1's Android token on the
            // Backend.
            Assert.Equal(CrossPushNotification.Current.Token, Server.Users.First(u => u.Id == 1).AndroidToken);
            phone.Tap("btnMenu");
            var unread = Badge(phone);

            phone.Push(Push(9101, 1109, "Nuovo download"));
            // Receiving the push acknowledges it at once, setting DateDelivered on the Backend.
            Assert.NotNull(Server.Notifications[9101].DateDelivered);
            // The open menu's badge rises on arrival, without reopening the menu.
            Assert.Equal(unread + 1, Badge(phone));
            phone.Tap("menuNotifications");
            // The new notification is the last row, so row is the adapter count minus one.
            var row = ((ListView)phone.Find("listView")).Adapter.Count - 1;
            // An unread row shows the point drawable before its title.
            Assert.Contains($"[{row}] img:@drawable/point | \"Nuovo download\"", phone.Screen());

            phone.Item("listView", row);
            // Opening the row marks it read on the Backend and drops the badge back.
            Assert.NotNull(Server.Notifications[9101].DateRead);
            phone.Tap("btnMenu");
            Assert.Equal(unread, Badge(phone));
            phone.Tap("menuHome");
            phone.Tap("btnMenu");
            phone.Tap("menuNotifications");
            // After leaving and reopening, the title follows the index directly, with no point
            // image, so the read state was kept.
            Assert.Contains($"[{row}] \"Nuovo download\"", phone.Screen());
        }

        /// <summary>A push with no item counts at once; a tapped row leaves the badge at the stored unread ones, also those the list misses.</summary>
        [Fact]
        public void TheBadgeCountsTheStoredUnreadNotifications()
        {
            var phone = StartAtHome();
            // Module 1099 without an event field; opening the list and the menu again reads the
            // baseline after this push is counted.
            phone.Push(Push(9104, 1099, "Senza evento"));
            phone.Tap("btnMenu");
            phone.Tap("menuNotifications");
            phone.Tap("btnMenu");
            var unread = Badge(phone);

            phone.Push(Push(9105, 1100, "Senza news"));
            // Module 1100 without a news field still raises the badge by one.
            Assert.Equal(unread + 1, Badge(phone));
            phone.Item("listView", ((ListView)phone.Find("listView")).Adapter.Count - 1);
            // Tapping the last row brings the badge back to the stored unread count, including
            // notifications the list does not show.
            Assert.Equal(unread, Badge(phone));
        }

        /// <summary>A push of module 1 that names no chat request is kept as a notification, acknowledged.</summary>
        [Fact]
        public void APushOfModuleOneWithoutARequestIsListed()
        {
            var phone = StartAtHome();
            // Module 1 without a request field is kept as an ordinary notification.
            phone.Push(Push(9106, 1, "Senza richiesta"));
            phone.Tap("btnMenu");
            phone.Tap("menuNotifications");

            Assert.NotNull(Server.Notifications[9106].DateDelivered);
            Assert.Contains("\"Senza richiesta\" | \"Testo\"", phone.Screen());
        }

        /// <summary>Once every stored notification is removed, the saved file holds none either.</summary>
        [Fact]
        public void RemovingEveryNotificationEmptiesTheSavedFile()
        {
            Login(Mario);
            // The store is used directly, with no screens, after Login signs in through the user
            // service.
            var store = TalraFen.ContentManager.NotificationManager.Instance;
            // A read that meets the save still writing counts as nothing saved yet.
            string Saved() { try { return File.ReadAllText(Path.Combine(Home, "notification.json")); } catch (IOException) { return ""; } }
            store.Add(new TalraFen.Api.Models.NotificationModel { Id = 9107, Title = "Da togliere" });
            store.Save();
            // Save writes asynchronously to notification.json, so the file is polled until it
            // holds the added title.
            RunUntil(() => Saved().Contains("Da togliere"));

            foreach (var notification in store.AllNotifications) store.Remove(notification);
            store.Save();

            // An emptied store must save as the empty JSON array.
            RunUntil(() => Saved() == "[]");
        }

        [Fact]
        public void PushOpensItsNews()
        {
            var phone = StartAtHome();
            // The news field makes the push open news 5002 at once.
            phone.Push(Push(9102, 1100, "News", ",\\\"news\\\":5002"));

            Assert.Contains("== NewDetailsActivity ==", phone.Screen());
            Assert.Contains("text_title TextView \"Nuovo consiglio direttivo\"", phone.Screen());
        }

        [Fact]
        public void PushOpensItsEvent()
        {
            var phone = StartAtHome();
            // The event field makes the push open event 2002, the spring workshop.
            phone.Push(Push(9103, 1099, "Evento", ",\\\"event\\\":2002"));

            Assert.Contains("== EventDetailsActivity ==", phone.Screen());
            Assert.Contains("Workshop di primavera", phone.Screen());
        }
    }
}
