/*
 * Holds the data of one chat thread and of an outgoing message. ChatModel carries ids, titles,
 * date, state and its list of requests, and MessageToSend pairs a text with its images.
 */
using System.Collections.Generic;
using TalraFen.ContentManager;
using TalraFen.ContentManager.Models;

namespace Core.ViewModels
{
    public class ChatModel
    {
        public ChatModel()
        {
            RequestId = -1;
            ContentId = -1;
        }

        public int RequestId { get; set; }

        public int ContentId { get; set; }

        public string ContentTitle { get; set; }

        public string Title { get; set; }

        public string ModuleId { get; set; }

        public string ModuleTitle { get; set; }

        public string CategoryId { get; set; }

        public DateModel Date { get; set; }

        /// <summary>
        /// New chats start active, and Messages likewise starts as an empty list, so it is not null
        /// unless a caller sets it to null.
        /// </summary>
        public bool Active { get; set; } = true;

        public string Lang { get; set; }

        public string Details { get; set; }

        public string ImgChat { get; set; }

        public List<Request> Messages { get; set; } = new List<Request>();
    }

    public class MessageToSend
    {
        public MessageToSend() { }

        public string Text { get; set; }

        public IList<ImageInfo> Images { get; set; }
    }
}
