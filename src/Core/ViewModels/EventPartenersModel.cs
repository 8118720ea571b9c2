/*
 * View model for an event partner; ImageList starts as an empty list, so it is not null unless
 * replaced.
 */
using System.Collections.Generic;

namespace Core.ViewModels
{
    public class EventPartenersModel
    {
        public EventPartenersModel()
        {
        }

        public int Id { get; set; }
        public string Description { get; set; }
        public List<string> ImageList { get; set; } = new List<string>();
    }
}
