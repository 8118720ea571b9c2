/*
 * Exposes the home screen texts, each looked up in LanguageManager.Default by key whenever it is
 * read.
 */
namespace Core.Lang.Screens
{
    public static class THome
    {
        public static string Title => LanguageManager.Default["home_title"];
        public static string Event => LanguageManager.Default["home_event"];
        public static string EventExpiredOrDeleted => LanguageManager.Default["home_event_expired"];
    }
}
