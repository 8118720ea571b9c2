/*
 * Exposes the texts for the events, event details and event speakers screens as static properties.
 * Each property looks its key up in LanguageManager.Default every time it is read, so a text
 * reflects the current language when it is read, not when the class was first used.
 */
namespace Core.Lang.Screens
{
    public static class TEvents
    {
        public static string Title => LanguageManager.Default["events_title"];
    }

    public static class TEventDetails
    {
        public static string Title => LanguageManager.Default["events_details_title"];
        public static string Subscribe => LanguageManager.Default["events_details_subscribe"];
        public static string Speakers => LanguageManager.Default["events_details_speakers"];
        public static string Collaboration => LanguageManager.Default["events_details_collaboration"];
        public static string Credits => LanguageManager.Default["events_details_credits"];
        public static string Survey => LanguageManager.Default["events_details_survey"];
        public static string SubscribeMessage => LanguageManager.Default["events_details_subscribe_message"];
        public static string SubscribeMessageFailed => LanguageManager.Default["events_details_subscribe_message_failed"];
        public static string Chat => LanguageManager.Default["events_details_chat"];
    }

    public static class TEventSpeakers
    {
        /// <summary>
        /// Keys in this class start with event_ rather than the events_ prefix used by the two
        /// classes above.
        /// </summary>
        public static string Title => LanguageManager.Default["event_speakers_title"];
        public static string Time => LanguageManager.Default["event_speakers_time"];
    }
}
