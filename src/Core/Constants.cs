namespace Core
{
    public static class Constants
    {
        /// <summary>
        /// The app's files folder, the one TalraFen keeps its content in.
        /// </summary>
        public static string RootPath => TalraFen.ContentManager.Helper.Utils.ApplicationDocumentsPath;
    }
}
