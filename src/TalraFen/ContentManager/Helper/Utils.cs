using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using TalraFen.ContentManager.Helper;

namespace TalraFen.ContentManager.Helper
{
    /// <summary>
    /// Static helpers for file paths, string counting, downloads and enum descriptions.
    /// </summary>
    public static class Utils
    {
        public static string ApplicationDocumentsPath
        {
            get
            {
                // The personal folder is returned without a trailing separator, so callers that
                // append a file name must add one themselves.
                return System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Counts non-overlapping matches: searching "aaaa" for "aa" gives 2, because the search
        /// resumes after each whole match.
        /// </summary>
        public static int countStringOccurrences(string source, string pattern)
        {
            // Any failure, such as a null source or pattern, yields 0 instead of an exception.
            try
            {
                int count = 0;
                int i = 0;
                while ((i = source.IndexOf(pattern, i)) != -1)
                {
                    i += pattern.Length;
                    count++;
                }
                return count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Function that says how many files are in a given path
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>Number of files in the given path</returns>
        public static int getNrOfFiles(string path)
        {
            try
            {
                // Counts files in all subdirectories too, not just the top level; a missing or
                // unreadable path gives 0.
                var files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                return files.Length;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Download a file from the web
        /// </summary>
        /// <value>The filePath</value>
        public static void downloadFileFromWeb(string url, string filePath)
        {
            try
            {
                // The download blocks the calling thread until the file is written.
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, filePath);
                }
            }
            catch (Exception ex)
            {
                // never swallow errors
                throw ex;
            }
        }

        #region Enums

        /// <summary>
        /// Extension on any struct; the constraint cannot require an enum, so the check below
        /// enforces it at run time.
        /// </summary>
        public static string getDescription<T>(this T enumerationValue)
            where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            // Flags combinations and undefined values have no matching member, so they fall
            // through to ToString.
            if (memberInfo != null && memberInfo.Length > 0)
            {
                // Only the first DescriptionAttribute is used; inherited attributes are not
                // searched.
                object[] attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    //Pull out the description value
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }

        #endregion
    }
}
