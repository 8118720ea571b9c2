/*
 * Exposes the user and registration form texts, each looked up in LanguageManager.Default by key
 * on every read. Several reuse keys from other areas: the regist_ keys for form fields,
 * general_save for the save button and toolbar_user for the title.
 */
namespace Core.Lang.Screens
{
    public static class TUser
    {
        public static string OrderNumber => LanguageManager.Default["regist_nr_order"];
        public static string ODCECMember => LanguageManager.Default["regist_ODCEC_member"];

        public static string Firstname => LanguageManager.Default["regist_firstname"];
        public static string Lastname => LanguageManager.Default["regist_lastname"];
        public static string Email => LanguageManager.Default["regist_email"];
        public static string Save => LanguageManager.Default["general_save"];
        public static string Title => LanguageManager.Default["toolbar_user"];

        public static string ChangeProfile => LanguageManager.Default["user_change_profile"];
        public static string Notification => LanguageManager.Default["user_notification"];
        public static string NotificationInfo => LanguageManager.Default["user_notification_info"];
        public static string Password => LanguageManager.Default["user_pass"];
        public static string ConfirmPassword => LanguageManager.Default["user_confirm_pass"];

        public static string FailedToUpdate => LanguageManager.Default["user_failed_to_update"];
        public static string SuccefullyUpdated => LanguageManager.Default["user_updated"];

        /// <summary>
        /// Unlike the properties, this is a field assigned once when TUser is initialized, so it
        /// keeps whatever TRegistration.OCDECOptions returned at that moment instead of reading it
        /// again on each access.
        /// </summary>
        public static string[] OCDECOptions = TRegistration.OCDECOptions;
    }
}
