/*
 * Exposes two texts under question_done keys, each read from LanguageManager.Default on every
 * access.
 */
namespace Core.Lang.Screens
{
    public class TQuestion
    {
        public TQuestion() { }

        public static string Title => LanguageManager.Default["question_done_title"];
        public static string Msg => LanguageManager.Default["question_done_msg"];
    }
}
