/*
 * Exposes the news details and download screen texts, each read from LanguageManager.Default under
 * its key on every access.
 */
namespace Core.Lang.Screens
{
    public static class TNewsDetails
    {
        public static string Title => LanguageManager.Default["news_details_title"];
    }

    public static class TDownload
    {
        public static string Title => LanguageManager.Default["download_title"];
        public static string DownloadLabel => LanguageManager.Default["download_download_lbl"];
    }
}
