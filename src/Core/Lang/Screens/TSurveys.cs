/*
 * Exposes the surveys screen texts, from the title and search label to the result, no-result and
 * answer labels, each fetched from LanguageManager.Default by key on every read.
 */
namespace Core.Lang.Screens
{
    public static class TSurveys
    {
        public static string Title => LanguageManager.Default["surveys_title"];
        public static string Search => LanguageManager.Default["surveys_search"];
        public static string Result => LanguageManager.Default["surveys_result"];
        public static string NoResult => LanguageManager.Default["surveys_noresult"];
        public static string Answer => LanguageManager.Default["surveys_answer"];
    }
}
