/*
 * Exposes the chat screen texts, each fetched from LanguageManager.Default by key on every read.
 */
namespace Core.Lang.Screens
{
    public static class TChat
    {
        public static string Title => LanguageManager.Default["chat_title"];
        public static string Placeholder => LanguageManager.Default["chat_placeholder"];
        public static string AddText => LanguageManager.Default["chat_add_text"];
        public static string EnterMessage => LanguageManager.Default["chat_enter_message"];
        public static string EmptyMessage => LanguageManager.Default["chat_empty_message"];
        public static string ImageError => LanguageManager.Default["chat_img_err"];
        public static string CloseChat => LanguageManager.Default["chat_close_chat"];
        public static string PickCategory => LanguageManager.Default["chat_pick_category"];
        public static string NewChatMessage => LanguageManager.Default["chat_new_msg"];

        /// <summary>
        /// Builds a new three-element array on each read, in the order open, close, all, so a
        /// caller can change its copy without affecting other readers and each read gets freshly
        /// looked-up texts.
        /// </summary>
        public static string[] DropDownState => new[]
        {
            LanguageManager.Default["chat_open"],
            LanguageManager.Default["chat_close"],
            LanguageManager.Default["chat_all"]
        };
    }
}
