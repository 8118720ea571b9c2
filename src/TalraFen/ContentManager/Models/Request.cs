/*
 * Describes a request with its message, status, GPS text, images and sender, plus DateModel, which
 * pairs a date with time-zone fields.
 */
using System.Collections.Generic;

namespace TalraFen.ContentManager.Models
{
    public class Request
    {
        public Request()
        {
        }

        public enum SenderType
        {
            User,
            Web
        };

        public int Id { get; set; }
        /// <summary>
        /// Starts as an empty list, unlike the lists in the other models, so Add works without a
        /// null check.
        /// </summary>
        public List<string> Images { get; set; } = new List<string>();
        public string Msg { get; set; }
        public string Status { get; set; }
        public string GPS { get; set; }
        public DateModel DateAdded { get; set; }
        public SenderType Sender { get; set; }
        public int Total { get; set; }
    }
}

namespace TalraFen.ContentManager
{
    public class DateModel
    {
        public DateModel()
        {
        }

        public System.DateTime Date { get; set; }
        public int TimezoneType { get; set; }
        public string Timezone { get; set; }
    }
}
