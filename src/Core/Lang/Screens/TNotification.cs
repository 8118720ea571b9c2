/*
 * Exposes the notification screen texts, each re-read from LanguageManager.Default by key on every
 * access.
 */
namespace Core.Lang.Screens
{
    public static class TNotification
    {
        public static string Title => LanguageManager.Default["notification_title"];

        public static string Text => LanguageManager.Default["notification_text"];

        public static string NotificationOff => LanguageManager.Default["notification_off"];
    }
}
