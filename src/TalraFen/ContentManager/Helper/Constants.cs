/*
 * Builds the absolute paths of the files and folders the app keeps under its documents folder:
 * downloaded content JSON, client settings and labels, user data, update state, request and report
 * data, and per-module image folders. All but one value are static fields computed once, when the
 * class is first used, from Utils.ApplicationDocumentsPath. Images live in two parallel trees,
 * Images and Images_bk, with matching module subfolder names. Static initializers run in the order
 * they are written, so a base path must stay above the paths built from it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace TalraFen.ContentManager.Helper
{
    /// <summary>
    /// Most members are static fields rather than const because their values depend on
    /// Utils.ApplicationDocumentsPath at run time; they are not readonly, so any code can reassign
    /// them.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A relative path ending in a slash, unlike the absolute paths below, so a file name can
        /// be appended to it directly.
        /// </summary>
        public const string API_APP_CONTENT_IMAGES_PATH = "resources/images/";

        public static string IMAGES_DIRECTORY_PATH = Utils.ApplicationDocumentsPath + "/Images";
        /// <summary>
        /// A second image tree with the same module subfolder names as the main one.
        /// </summary>
        public static string UPDATE_IMAGES_DIRECTORY_PATH = Utils.ApplicationDocumentsPath + "/Images_bk";

        /// <summary>
        /// If IMAGES_DIRECTORY_PATH were declared below this line, it would still be null here and
        /// the result would be just "/HomePage". With a documents path of "/docs", the result is
        /// "/docs/Images/HomePage".
        /// </summary>
        public static string HOME_PAGE_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/HomePage";
        public static string PAGE_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/Page";
        public static string NEWS_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/News";
        public static string EVENTS_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/Events";
        public static string PHOTO_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/PhotoGallery";
        public static string CATALOG_SIMPLE_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/CatalogSimple";
        public static string ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/OrderCatalog";
        public static string REQUESTS_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/RequestsImages";
        public static string REPORTS_MODULE_IMG_PATH = IMAGES_DIRECTORY_PATH + "/ReportsImages";

        /// <summary>
        /// Only seven modules have a folder in this tree; Requests and Reports have none.
        /// </summary>
        public static string PAGE_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/Page";
        public static string HOME_PAGE_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/HomePage";
        public static string CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/CatalogSimple";
        public static string ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/OrderCatalog";
        public static string NEWS_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/News";
        public static string EVENTS_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/Events";
        public static string PHOTO_MODULE_UPDATE_IMG_PATH = UPDATE_IMAGES_DIRECTORY_PATH + "/PhotoGallery";

        public static string APP_CONTENT_JSON_FILE = Utils.ApplicationDocumentsPath + "/jsonData.txt";
        public static string CLIENT_DATA_JSON_FILE = Utils.ApplicationDocumentsPath + "/clientJsonSettings.txt";
        /// <summary>
        /// The backup suffix "_bk" goes after the ".txt" extension, giving
        /// "clientJsonSettings.txt_bk".
        /// </summary>
        public static string CLIENT_DATA_JSON_FILE_BACK_UP = Utils.ApplicationDocumentsPath + "/clientJsonSettings.txt_bk";
        public static string APP_CONTENT_JSON_FILE_BACK_UP = Utils.ApplicationDocumentsPath + "/jsonData.txt_bk";
        public static string USER_INFO_JSON_FILE = Utils.ApplicationDocumentsPath + "/userInfoJson.txt";
        public static string USER_ID_FILE = Utils.ApplicationDocumentsPath + "/userid.txt";
        public static string USER_PIN_FILE = Utils.ApplicationDocumentsPath + "/userpin.txt";

        // Language data (selected language by a user)
        public static string LANGUAGE_FILE = Utils.ApplicationDocumentsPath + "/language.txt";
        public static string CLIENT_LABELS_JSON_FILE = Utils.ApplicationDocumentsPath + "/clientJsonLabels.txt";

        // App current version
        public static string APP_VERSION_FILE = Utils.ApplicationDocumentsPath + "/appVersione.txt";
        // Updade ID file path
        public static string UPDATE_ID_FILE = Utils.ApplicationDocumentsPath + "/updateId.txt";
        // Install Later time file path
        public static string INSTALL_LATER_TIME_FILE = Utils.ApplicationDocumentsPath + "/installLater.txt";


        //****************************************************************
        //      Requests and Reports Local Data Path
        //****************************************************************
        public static string REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME = Utils.ApplicationDocumentsPath + "/RequestAndReportCategories.txt";

        /// <summary>
        /// Requests, reports and the answers to each are stored in four separate files.
        /// </summary>
        public static string REQUESTS_FILE_NAME = Utils.ApplicationDocumentsPath + "/Requests.txt";

        public static string REPORTS_FILE_NAME = Utils.ApplicationDocumentsPath + "/Reports.txt";

        public static string REQUESTS_ANSWERS_FILE_NAME = Utils.ApplicationDocumentsPath + "/RequestsAnswers.txt";

        public static string REPORTS_ANSWERS_FILE_NAME = Utils.ApplicationDocumentsPath + "/ReportsAnswers.txt";
    }
}
