/*
 * Extends a news item with a flag for whether it has been read.
 */
using TalraFen.ContentManager;

namespace Core.ViewModels
{
    public class NotificationModel : NewsModel
    {
        public NotificationModel() { }

        public bool Read { get; set; }
    }
}
