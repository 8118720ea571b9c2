/*
 * Exposes the news screen title, looked up by key on each read.
 */
namespace Core.Lang.Screens
{
    public static class TNews
    {
        public static string Title => LanguageManager.Default["news_title"];
    }
}
