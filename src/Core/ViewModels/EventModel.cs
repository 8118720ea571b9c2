/*
 * Holds one event's fields for display, with its type, category, partner and survey as related
 * models. HomeActivity reads its Title, StartDate, Location and City.
 */
using System.Collections.Generic;
using TalraFen.ContentManager;

namespace Core.ViewModels
{
    /// <summary>
    /// Display shape of a backend Event, with its type, category, partner and survey resolved.
    /// </summary>
    public class EventModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string BodyTitle { get; set; }
        public string UrlLink { get; set; }
        public string UrlMask { get; set; }
        public string BodyText { get; set; }
        public string SubscribeUrl { get; set; }
        public int NrCredits { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }

        public EventTypesModel EventType { get; set; }
        public EventCategoriesModel EventCategory { get; set; }
        public EventPartenersModel EventPartener { get; set; }
        public SurveyModel EventSurvey { get; set; }

        /// <summary>
        /// Both lists start empty, so a new instance can be looped over at once; a setter can still
        /// replace them.
        /// </summary>
        public List<string> Speeches { get; set; } = new List<string>();
        public List<string> ImageList { get; set; } = new List<string>();

        public string Location { get; set; }
        public string Street { get; set; }
        public string Cap { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        /// <summary>
        /// The content names the region by its province.
        /// </summary>
        public string Region => Province;
        public string Number { get; set; }

        /// <summary>
        /// StartDate may be null, and HomeActivity then shows no date for the featured event.
        /// </summary>
        public DateModel StartDate { get; set; }
        public DateModel EndDate { get; set; }
    }
}
