/*
 * Holds persisted app state, one value per file path taken from Constants, with a private field as
 * an in-memory cache. Each getter loads its file only when the cached value is null (or empty, for
 * strings) and the file exists. JSON values are parsed into JObject, and any read or parse error
 * yields null. Each setter writes the file, or deletes it when given null (or empty), and then
 * updates the cache. InstallLaterTime has no cache and rereads its file on every get. Nothing here
 * locks, and a cached value is not reloaded if its file later changes on disk.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using TalraFen.ContentManager.Helper;

namespace TalraFen.ContentManager.Manager
{
    /// <summary>
    /// Instances share the backing files. A value set through one instance reaches another instance
    /// only if that instance's cache for it is still unset.
    /// </summary>
    public class ApplicationContentValues
    {
        public ApplicationContentValues()
        {
        }

        /// <summary>
        /// Null means either not loaded yet or no data, so the getter checks the file again on each
        /// access while it stays null.
        /// </summary>
        private JObject requestReportCategories;
        /// <summary>
        /// Kept in memory only: unlike the other properties it has no backing file, and it starts
        /// false on each new instance.
        /// </summary>
        public bool DownloadRR { get; set; }

        public JObject RequestReportCategories
        {
            get
            {
                try
                {
                    // A loaded object is returned without touching the disk. Only a null cache
                    // with an existing file triggers a read.
                    if (requestReportCategories == null && File.Exists(Constants.REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME))
                    {
                        // A read failure or malformed JSON throws here and is caught below.
                        // JObject.Parse also throws when the top-level JSON value is not an
                        // object.
                        requestReportCategories =
                            JObject.Parse(File.ReadAllText(Constants.REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME));
                    }
                }
                catch
                {
                    // Leaves the cache null so the next get tries the file again instead of
                    // keeping a failed result.
                    requestReportCategories = null;
                }

                return requestReportCategories;
            }
            set
            {
                // Null removes the file, so a later fresh instance also reads back null instead of
                // the old value.
                if (value == null)
                {
                    if (File.Exists(Constants.REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME))
                    {
                        File.Delete(Constants.REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME);
                    }
                }
                else
                {
                    // JToken.ToString() writes indented JSON. Write errors are not caught here;
                    // they propagate to the caller and leave the cache unchanged.
                    File.WriteAllText(Constants.REQUEST_AND_REPORT_CATEOGRIES_FILE_NAME, value.ToString());
                }

                // The cache is updated only after the file operation succeeds, so memory and disk
                // agree whenever no exception occurs.
                requestReportCategories = value;
            }
        }

        private JObject firstSetOfRequests;
        /// <summary>
        /// Same load-on-demand and write-through pattern as RequestReportCategories, backed by
        /// REQUESTS_FILE_NAME.
        /// </summary>
        public JObject FirstSetOfRequests
        {
            get
            {
                try
                {
                    if (firstSetOfRequests == null && File.Exists(Constants.REQUESTS_FILE_NAME))
                    {
                        firstSetOfRequests = JObject.Parse(File.ReadAllText(Constants.REQUESTS_FILE_NAME));
                    }
                }
                catch
                {
                    // Reset so that a later get retries the read.
                    firstSetOfRequests = null;
                }

                return firstSetOfRequests;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.REQUESTS_FILE_NAME))
                    {
                        File.Delete(Constants.REQUESTS_FILE_NAME);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.REQUESTS_FILE_NAME, value.ToString());
                }

                firstSetOfRequests = value;
            }
        }

        private JObject firstSetOfReports;
        /// <summary>
        /// Same pattern, backed by REPORTS_FILE_NAME.
        /// </summary>
        public JObject FirstSetOfReports
        {
            get
            {
                try
                {
                    if (firstSetOfReports == null && File.Exists(Constants.REPORTS_FILE_NAME))
                    {
                        firstSetOfReports = JObject.Parse(File.ReadAllText(Constants.REPORTS_FILE_NAME));
                    }
                }
                catch
                {
                    firstSetOfReports = null;
                }

                return firstSetOfReports;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.REPORTS_FILE_NAME))
                    {
                        File.Delete(Constants.REPORTS_FILE_NAME);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.REPORTS_FILE_NAME, value.ToString());
                }

                firstSetOfReports = value;
            }
        }

        private JObject firstSetOfRequestsAnswers;
        /// <summary>
        /// Same pattern, backed by REQUESTS_ANSWERS_FILE_NAME.
        /// </summary>
        public JObject FirstSetOfRequestsAnswers
        {
            get
            {
                try
                {
                    if (firstSetOfRequestsAnswers == null && File.Exists(Constants.REQUESTS_ANSWERS_FILE_NAME))
                    {
                        firstSetOfRequestsAnswers = JObject.Parse(File.ReadAllText(Constants.REQUESTS_ANSWERS_FILE_NAME));
                    }
                }
                catch
                {
                    firstSetOfRequestsAnswers = null;
                }

                return firstSetOfRequestsAnswers;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.REQUESTS_ANSWERS_FILE_NAME))
                    {
                        File.Delete(Constants.REQUESTS_ANSWERS_FILE_NAME);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.REQUESTS_ANSWERS_FILE_NAME, value.ToString());
                }

                firstSetOfRequestsAnswers = value;
            }
        }

        private JObject firstSetOfReporstAnswers;
        /// <summary>
        /// Same pattern, backed by REPORTS_ANSWERS_FILE_NAME.
        /// </summary>
        public JObject FirstSetOfReporstAnswers
        {
            get
            {
                try
                {
                    if (firstSetOfReporstAnswers == null && File.Exists(Constants.REPORTS_ANSWERS_FILE_NAME))
                    {
                        firstSetOfReporstAnswers = JObject.Parse(File.ReadAllText(Constants.REPORTS_ANSWERS_FILE_NAME));
                    }
                }
                catch
                {
                    firstSetOfReporstAnswers = null;
                }

                return firstSetOfReporstAnswers;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.REPORTS_ANSWERS_FILE_NAME))
                    {
                        File.Delete(Constants.REPORTS_ANSWERS_FILE_NAME);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.REPORTS_ANSWERS_FILE_NAME, value.ToString());
                }

                firstSetOfReporstAnswers = value;
            }
        }

        private string selectedLanguage;
        public string SelectedLanguage
        {
            get
            {
                // An empty string counts as not loaded, so an empty cache still rereads the file.
                // The text is returned exactly as stored, with no trimming of spaces or line
                // breaks. Unlike the JSON getters, read errors are not caught here.
                if (string.IsNullOrEmpty(selectedLanguage) && File.Exists(Constants.LANGUAGE_FILE))
                {
                    selectedLanguage = File.ReadAllText(Constants.LANGUAGE_FILE);
                }

                return selectedLanguage;
            }
            set
            {
                // Empty is treated like null: the file is deleted rather than written as an empty
                // file.
                if (string.IsNullOrEmpty(value))
                {
                    if (File.Exists(Constants.LANGUAGE_FILE))
                    {
                        File.Delete(Constants.LANGUAGE_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.LANGUAGE_FILE, value);
                }

                // The value is cached as given. After setting empty, the next get finds no file
                // and returns the empty string.
                selectedLanguage = value;
            }
        }

        private string appVersion;

        /// <summary>
        /// Same string pattern as SelectedLanguage, backed by APP_VERSION_FILE.
        /// </summary>
        public string AppVersion
        {
            get
            {
                if (string.IsNullOrEmpty(appVersion) && File.Exists(Constants.APP_VERSION_FILE))
                {
                    appVersion = File.ReadAllText(Constants.APP_VERSION_FILE);
                }

                return appVersion;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (File.Exists(Constants.APP_VERSION_FILE))
                    {
                        File.Delete(Constants.APP_VERSION_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.APP_VERSION_FILE, value);
                }

                appVersion = value;
            }
        }

        private JObject clientSettingsJsonObject;
        /// <summary>
        /// Same JSON pattern, backed by CLIENT_DATA_JSON_FILE.
        /// </summary>
        public JObject ClientSettingsJsonObject
        {
            get
            {
                try
                {
                    if (clientSettingsJsonObject == null && File.Exists(Constants.CLIENT_DATA_JSON_FILE))
                    {
                        clientSettingsJsonObject = JObject.Parse(File.ReadAllText(Constants.CLIENT_DATA_JSON_FILE));
                    }
                }
                catch
                {
                    clientSettingsJsonObject = null;
                }

                return clientSettingsJsonObject;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.CLIENT_DATA_JSON_FILE))
                    {
                        File.Delete(Constants.CLIENT_DATA_JSON_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.CLIENT_DATA_JSON_FILE, value.ToString());
                }

                clientSettingsJsonObject = value;
            }
        }

        private JObject clientLabel;
        /// <summary>
        /// Same JSON pattern, backed by CLIENT_LABELS_JSON_FILE.
        /// </summary>
        public JObject ClientLabel
        {
            get
            {
                try
                {
                    if (clientLabel == null && File.Exists(Constants.CLIENT_LABELS_JSON_FILE))
                    {
                        clientLabel = JObject.Parse(File.ReadAllText(Constants.CLIENT_LABELS_JSON_FILE));
                    }
                }
                catch
                {
                    clientLabel = null;
                }

                return clientLabel;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.CLIENT_LABELS_JSON_FILE))
                    {
                        File.Delete(Constants.CLIENT_LABELS_JSON_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.CLIENT_LABELS_JSON_FILE, value.ToString());
                }

                clientLabel = value;
            }
        }

        private JObject userInfoJsonObject;
        /// <summary>
        /// Same JSON pattern, backed by USER_INFO_JSON_FILE.
        /// </summary>
        public JObject UserInfoJsonObject
        {
            get
            {
                try
                {
                    if (userInfoJsonObject == null && File.Exists(Constants.USER_INFO_JSON_FILE))
                    {
                        userInfoJsonObject = JObject.Parse(File.ReadAllText(Constants.USER_INFO_JSON_FILE));
                    }
                }
                catch
                {
                    userInfoJsonObject = null;
                }

                return userInfoJsonObject;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.USER_INFO_JSON_FILE))
                    {
                        File.Delete(Constants.USER_INFO_JSON_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.USER_INFO_JSON_FILE, value.ToString());
                }

                userInfoJsonObject = value;
            }
        }

        private JObject jsonObject;
        /// <summary>
        /// Same JSON pattern, backed by APP_CONTENT_JSON_FILE.
        /// </summary>
        public JObject JsonObject
        {
            get
            {
                try
                {
                    if (jsonObject == null && File.Exists(Constants.APP_CONTENT_JSON_FILE))
                    {
                        jsonObject = JObject.Parse(File.ReadAllText(Constants.APP_CONTENT_JSON_FILE));
                    }
                }
                catch
                {
                    jsonObject = null;
                }

                return jsonObject;
            }
            set
            {
                if (value == null)
                {
                    if (File.Exists(Constants.APP_CONTENT_JSON_FILE))
                    {
                        File.Delete(Constants.APP_CONTENT_JSON_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.APP_CONTENT_JSON_FILE, value.ToString());
                }

                jsonObject = value;
            }
        }

        private string userId;
        /// <summary>
        /// Same string pattern, backed by USER_ID_FILE.
        /// </summary>
        public string UserId
        {
            get
            {
                if (string.IsNullOrEmpty(userId) && File.Exists(Constants.USER_ID_FILE))
                {
                    userId = File.ReadAllText(Constants.USER_ID_FILE);
                }

                return userId;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (File.Exists(Constants.USER_ID_FILE))
                    {
                        File.Delete(Constants.USER_ID_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.USER_ID_FILE, value);
                }

                userId = value;
            }
        }

        private string userPIN;
        /// <summary>
        /// Same string pattern, backed by USER_PIN_FILE. The text is written exactly as given.
        /// </summary>
        public string UserPIN
        {
            get
            {
                if (string.IsNullOrEmpty(userPIN) && File.Exists(Constants.USER_PIN_FILE))
                {
                    userPIN = File.ReadAllText(Constants.USER_PIN_FILE);
                }

                return userPIN;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (File.Exists(Constants.USER_PIN_FILE))
                    {
                        File.Delete(Constants.USER_PIN_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.USER_PIN_FILE, value);
                }

                userPIN = value;
            }
        }

        private string updateID;
        /// <summary>
        /// Same string pattern, backed by UPDATE_ID_FILE.
        /// </summary>
        public string UpdateID
        {
            get
            {
                if (string.IsNullOrEmpty(updateID) && File.Exists(Constants.UPDATE_ID_FILE))
                {
                    updateID = File.ReadAllText(Constants.UPDATE_ID_FILE);
                }

                return updateID;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (File.Exists(Constants.UPDATE_ID_FILE))
                    {
                        File.Delete(Constants.UPDATE_ID_FILE);
                    }
                }
                else
                {
                    File.WriteAllText(Constants.UPDATE_ID_FILE, value);
                }

                updateID = value;
            }
        }

        /// <summary>
        /// Has no cached field, so every get reads the file again. The stored text uses the fixed
        /// pattern yyyy-MM-dd HH:mm:ss with the invariant culture, so the value carries no time
        /// zone and no fractional seconds.
        /// </summary>
        public DateTime? InstallLaterTime
        {
            get
            {
                try
                {
                    if (File.Exists(Constants.INSTALL_LATER_TIME_FILE))
                    {
                        var dateTimeString = File.ReadAllText(Constants.INSTALL_LATER_TIME_FILE);
                        // The result of TryParseExact is not checked. When the text does not match
                        // the pattern, dateValue keeps default(DateTime), which is
                        // DateTime.MinValue, and that is returned as a non-null value.
                        DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                                                DateTimeStyles.None, out var dateValue);
                        return dateValue;
                    }
                }
                catch { }

                // Null is returned when the file does not exist or when reading it throws.
                return null;

            }
            set
            {
                // Write and delete errors are swallowed, so a failed set leaves the previous file
                // in place and gives the caller no signal.
                try
                {
                    // Setting null deletes the file, after which the getter returns null.
                    if (!value.HasValue && File.Exists(Constants.INSTALL_LATER_TIME_FILE))
                    {
                        File.Delete(Constants.INSTALL_LATER_TIME_FILE);
                    }
                    if (value.HasValue)
                    {
                        // Writes the same pattern the getter parses, so seconds survive a round
                        // trip but milliseconds are dropped. For example, 13:05:07.900 is read
                        // back as 13:05:07.
                        File.WriteAllText(Constants.INSTALL_LATER_TIME_FILE,
                            value.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    }
                }
                catch
                {
                    
                }
            }
        }

    }
}
