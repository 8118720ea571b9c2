/*
 * Holds what the home screen shows: the title and description with their hex colors, the event and
 * a list of images. Images starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace Core.ViewModels
{
    public class HomeViewModel
    {
        public HomeViewModel() { }

        public int Id { get; set; }

        public string Title { get; set; }

        public string TitleColorHex { get; set; }

        public string Subtitle { get; set; }

        public string Description { get; set; }

        public string DescriptionColorHex { get; set; }

        public EventModel Event { get; set; }

        public IList<string> Images { get; set; } = new List<string>();
    }
}
