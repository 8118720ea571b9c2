/*
 * Exposes the speakers screen texts, each looked up by key on every read.
 */
namespace Core.Lang.Screens
{
    public class TSpeakers
    {
        public static string Title => LanguageManager.Default["speakers_title"];
        public static string Speach => LanguageManager.Default["speakers_speach"];
    }
}
