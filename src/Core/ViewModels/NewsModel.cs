/*
 * Holds one news item with its texts, links, image urls and start and end dates; Images starts as
 * an empty list rather than null.
 */
using System.Collections.Generic;
using TalraFen.ContentManager;

namespace Core.ViewModels
{
    public class NewsModel
    {
        public NewsModel() { }

        public int Id { get; set; }

        public string Title { get; set; }

        public string Details { get; set; }

        public string LinkUrl { get; set; }

        public string MaskUrl { get; set; }

        public string ImgUrl { get; set; }

        public IList<string> Images { get; set; } = new List<string>();

        public DateModel StartDate { get; set; }

        public DateModel EndDate { get; set; }
    }
}
