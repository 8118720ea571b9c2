/*
 * A flat view model that combines one event's id and start date with a single speaker's name,
 * image and speech, plus the survey linked to it; it has no behavior of its own.
 */
using Core.BackendModels;

namespace Core.ViewModels
{
    public class EventSpeakerModel
    {
        /// <summary>
        /// Contains event info and speakers of that event
        /// </summary>
        public EventSpeakerModel() { }

        public int EventId { get; set; }

        public SurveyModel Survey { get; set; }

        public string NameSpeaker { get; set; }

        public string TitleSpeech { get; set; }

        public string TitleEvent { get; set; }

        public string DescriptionSpeech { get; set; }

        public string ImageSpeaker { get; set; }

        public CustomDate StartDate { get; set; }
    }
}
