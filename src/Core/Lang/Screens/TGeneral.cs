/*
 * Shared screen texts, each looked up by key in LanguageManager.Default on every read rather than
 * stored, so a read always reflects the manager's current table.
 */
namespace Core.Lang.Screens
{
    /// <summary>
    /// Texts shared by several screens.
    /// </summary>
    public static class TGeneral
    {
        public static string Error => LanguageManager.Default["general_error"];
        public static string Close => LanguageManager.Default["general_close"];
        public static string Ok => LanguageManager.Default["general_ok"];
        public static string Clear => LanguageManager.Default["general_clear"];
        public static string Save => LanguageManager.Default["general_save"];
        /// <summary>
        /// LoginActivity shows this text when the email or password is left blank.
        /// </summary>
        public static string EmptyField => LanguageManager.Default["general_empty_field"];
    }
}
