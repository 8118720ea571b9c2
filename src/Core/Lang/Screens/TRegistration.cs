/*
 * Builds the registration screen's option texts anew on each read, as a fresh array looked up in
 * LanguageManager.Default.
 */
namespace Core.Lang.Screens
{
    /// <summary>
    /// Registration screen texts.
    /// </summary>
    public static class TRegistration
    {
        public static string[] OCDECOptions => new[]
        {
            LanguageManager.Default["regist_ODCEC_option_member"],
            LanguageManager.Default["regist_ODCEC_option_trainee"],
            LanguageManager.Default["regist_ODCEC_option_other"]
        };
    }
}
