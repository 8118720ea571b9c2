/*
 * Drives the app through a Phone.Host: each test taps views, picks list items and types by view
 * ID, then checks the text that Screen() returns and the records the Backend Server holds.
 * AtChat601 is the route most tests share, which goes from home through the menu to the chat list
 * and then into the row dated 01/06. Messages and requests the tests add to Server.Requests are
 * not removed afterwards. The tests here therefore find chat 601 by its date and read message
 * counts at their own start. TheChatsFollowTheRequestsLastDownloaded skips the screens and asks
 * ChatService directly, holding Server.SyncRoot to keep a download from landing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Host;
using Core;
using Core.Helper;
using Core.ViewModels;
using Xunit;
using static App.Tests.TestApp;

namespace App.Tests
{
    /// <summary>The chats: the list and its filter, a conversation, sending, a new chat from an event.</summary>
    public class ChatTests
    {
        static Phone.Host AtChat601()
        {
            var phone = StartAtHome();
            phone.Tap("btnMenu");
            phone.Tap("menuChat");
            // Other tests may open newer chats: 601 is the row of 1 June.
            var row = phone.Screen().Split('\n').Select(l => l.Trim()).First(l => l.Contains("\"01/06\""));
            // Screen rows read like [2] "title" | ... | "01/06". The text between the first
            // character and the first ']' is the item index, here 2, which Item then opens. First
            // throws if no row carries that date.
            phone.Item("listSurvey", int.Parse(row.Substring(1, row.IndexOf(']') - 1)));
            return phone;
        }

        /// <summary>The chat list comes back through the menu, above chat 601: the tapped chat replaces it.</summary>
        [Fact]
        public void ListFiltersOpenAndClosedChatsAndOpensTheTappedOne()
        {
            // From chat 601 the menu leads back to the chat list, and the screen read here is that
            // list as it first opens.
            var phone = AtChat601();
            phone.Tap("btnMenu");
            phone.Tap("menuChat");
            var open = phone.Screen();
            // Tapping editSearch offers lvFilters, and item 1 is the filter that the search field
            // then shows as Chiuse. The screen is read before the first closed chat is opened.
            phone.Tap("editSearch");
            phone.Item("lvFilters", 1);
            var closed = phone.Screen();
            phone.Item("listSurvey", 0);

            // Open rows show title, category and date. The open list carries no baloonEmpty image,
            // while the closed list carries it and no baloonFull.
            Assert.Contains("\"Congresso Nazionale 2025\" | \"Informazioni\" | \"01/06\"", open);
            Assert.DoesNotContain("baloonEmpty", open);
            Assert.Contains("editSearch TextView \"Chiuse\"", closed);
            Assert.Contains("[0] \"Workshop di primavera\" | \"Iscrizione\" | \"02/03\" | \"2025\" | img:@drawable/baloonEmpty", closed);
            Assert.DoesNotContain("baloonFull", closed);
            // Read after the closed chat was tapped: it shows the chat's messages and the closed
            // notice, and it has no message box.
            var chat = phone.Screen();
            Assert.Contains("Posso iscrivere un collega?", chat);
            Assert.Contains("txtCloseChat TextView \"La chat è chiusa\"", chat);
            Assert.DoesNotContain("chatMsgEditView", chat);
        }

        [Fact]
        public void ThePlaceholderOfNoChatsLeadsToTheEvents()
        {
            // Logs in through the form as another user, for whom the chat list shows
            // txtPlaceholder.
            var phone = StartPhone();
            phone.Type("editEmail", "giulia.bianchi@example.com");
            phone.Type("editPassword", "password2");
            phone.Tap("btnLogin");
            phone.Tap("btnMenu");
            phone.Tap("menuChat");
            phone.Tap("txtPlaceholder");

            Assert.Contains("== EventsActivity ==", phone.Screen());
        }

        [Fact]
        public void TheHeaderLoadsTheOlderMessages()
        {
            // Ten replies are added on the server before the chat opens, dated 2 June from 9:00 to
            // 9:09, so "Risposta 9" is the newest one.
            var messages = Server.Requests.Single(r => r.Id == 601).Messages;
            for (var i = 0; i < 10; i++)
                messages.Add(new Backend.ChatMessage { Id = 9000 + i, Description = "Risposta " + i, Sender = "web", Date = new DateTime(2025, 6, 2, 9, i, 0) });
            var phone = AtChat601();
            // Read before headerLoad is tapped: the newest messages are shown, but not the older
            // one that mentions crediti ECM.
            var newest = phone.Screen();
            phone.Tap("headerLoad");

            Assert.Contains("Risposta 9", newest);
            Assert.DoesNotContain("crediti ECM", newest);
            Assert.Contains("crediti ECM", phone.Screen());
            // Once the older messages are in, the header is gone.
            Assert.DoesNotContain("headerLoad", phone.Screen());
        }

        [Fact]
        public void SendsTextWithAPickedImage()
        {
            var phone = AtChat601();
            phone.Tap("btnAddImage");
            // The picked file comes from the test data under Home, and the pager then holds one
            // page.
            phone.Pick(Path.Combine(Home, "data", "images", "evento.png"));
            Assert.Contains("viewPagerImgs ViewPager page 1/1", phone.Screen());
            phone.Type("chatMsgEditView", "Ecco la ricevuta");
            phone.Tap("btnSend");

            // The message the server received last is the one just sent, with one image whose name
            // ends in the picked file's name.
            var sent = Server.Requests.Single(r => r.Id == 601).Messages.Last();
            Assert.Equal("Ecco la ricevuta", sent.Description);
            Assert.EndsWith("evento.png", Assert.Single(sent.Images).Name);
            // On screen the message carries its image from the server's resources of request 601,
            // and the pager is cleared after sending.
            Assert.Contains("\"Ecco la ricevuta\" | img:" + Server.BaseUrl + "resources/requests/601/", phone.Screen());
            Assert.DoesNotContain("viewPagerImgs", phone.Screen());
        }

        [Fact]
        public void AnEmptyMessageIsNotSent()
        {
            var phone = AtChat601();
            // The server's message count is taken before btnSend, so the check can show that
            // nothing was added.
            var count = Server.Requests.Single(r => r.Id == 601).Messages.Count;
            phone.Tap("btnSend");

            Assert.Contains("toast: \"Il messaggio è vuoto\"", phone.Screen());
            Assert.Equal(count, Server.Requests.Single(r => r.Id == 601).Messages.Count);
        }

        /// <summary>A slow requests download: the chats read before it lands give way to the new set once it has.</summary>
        [Fact]
        public void TheChatsFollowTheRequestsLastDownloaded()
        {
            Login(Mario);
            var values = MainApp.Instance.ContentManager.ContentValues;
            // Waits for the requests download to finish before any chats are read.
            RunUntil(() => values.DownloadRR);
            // Gives the request IDs of the chats that ChatService returns at the moment of the
            // call.
            IEnumerable<int> Chats() => Call<IList<ChatModel>>(MainApp.Instance.ChatService.GetChats).Result.Select(c => c.RequestId);

            // The Backend answers the download only once the lock is released.
            lock (Server.SyncRoot)
            {
                // Request 690 exists only on the server until a download brings it. While the lock
                // is held, GetChats still gives the earlier set.
                Server.Requests.Add(new Backend.ChatRequest { Id = 690, UserId = 1, Date = DateTime.Now, Lang = "it", CategoryId = 501, Type = "request", Status = "rr_open", Title = "Parcheggio" });
                MainApp.Instance.ContentService.InitChat();
                Assert.DoesNotContain(690, Chats());
            }
            // Once the lock is released the download started by InitChat can complete, and this
            // wait lets it land before the new set is read.
            RunUntil(() => values.DownloadRR);

            Assert.Contains(690, Chats());
        }

        /// <summary>As EventDetailsActivity opens it for an event without a chat, once a category is chosen.</summary>
        [Fact]
        public void ANewChatFromAnEventCreatesTheRequestWithItsFirstMessage()
        {
            // Opens the second event and its chat button, then picks the second category and taps
            // butLeft. The chat screen then names the category Iscrizione.
            var phone = StartAtHome();
            phone.Tap("btnMenu");
            phone.Tap("menuEvents");
            phone.Item("listView", 1);
            phone.Tap("btnEventChat");
            phone.Item("listView", 1);
            phone.Tap("butLeft");
            Assert.Contains("ImageTextView TextView \"Iscrizione\"", phone.Screen());
            phone.Type("chatMsgEditView", "Vorrei iscrivermi");
            phone.Tap("btnSend");

            // The new request is the last one on the server. It has user 1, category 502, content
            // 2002 and status rr_open, and the typed text is its only message.
            var request = Server.Requests.Last();
            Assert.Equal((1, 502, 2002, "rr_open"), (request.UserId, request.CategoryId, request.ContentId, request.Status));
            Assert.Equal("Vorrei iscrivermi", Assert.Single(request.Messages).Description);
            // The app shows the sent message as the first row of the conversation.
            Assert.Contains("[0] \"Vorrei iscrivermi\"", phone.Screen());
        }
    }
}
