/*
 * Keeps app content on the device in step with a web service: it fetches settings and module JSON,
 * downloads module images into per-type folders, and applies updates in a staging area. WebService
 * builds its Api from the static apiConfig, so the constructor must run first; ContentValues holds
 * the in-memory state the methods share. An update run copies the live JSON files and image tree
 * to backup paths, edits those copies, and leaves them for finalizeContentUpdate to move into
 * place, while restoreBackup deletes them on failure. Other methods wrap user, request, post,
 * like, order and product calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using TalraFen.Api.WebService;
using TalraFen.ContentManager.Models;
using TalraFen.ContentManager.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TalraFen.ContentManager.Manager
{
    /// <summary>
    /// All instances share the static apiConfig and the cached webService, so constructing a second
    /// ContentManager replaces apiConfig for every instance. Each instance keeps its own
    /// ContentValues store, reminder timer, timer lock and event subscribers.
    /// </summary>
    public class ContentManager
    {
		/// <summary>
		/// Api service config
		/// </summary>
		/// <value>The API Config</value>
		public static Api.Helper.ClientConfig apiConfig;
		/// <summary>
		/// The web service.
		/// </summary>
        private static Api.WebService.Api webService;
		/// <summary>
		/// Gets the web service.
		/// </summary>
		/// <value>The web service.</value>
        public static Api.WebService.Api WebService
        {
            // Builds the Api on the first read from whatever apiConfig holds at that moment and
            // caches it in a static field. A later constructor call that assigns a new apiConfig
            // does not rebuild this cached instance, so it keeps the configuration it was first
            // created with.
            get
            {
                if (webService == null)
                {
                    webService = new Api.WebService.Api(apiConfig);
                }
                return webService;
            }
        }
        /// <summary>
        /// Get the item post limit from config file
        /// </summary>
        /// <value>The item post limit.</value>
        public static int ItemPostLimitComments
        {
            // Reads straight from the static apiConfig, so a ContentManager must have been
            // constructed before this property is read, or the access fails on a null
            // configuration.
            get
            { 
                return apiConfig.ItemPostLimit;
            }
        }
		/// <summary>
		/// Backing field for ContentValues, created on the first read of that property. Several
		/// methods below read this field directly instead of the property; they work because an
		/// earlier step in the same call has already gone through the property and created the
		/// object.
		/// </summary>
		private ApplicationContentValues contentValues;
        /// <summary>
        /// Handlers receive true when received updates start being applied and false when that work
        /// ends, whether it succeeded or failed.
        /// </summary>
        public delegate void ManageUpdateNotificationDelegate(bool show);
        public delegate void UpdateIsReadyDelegate();
        /// <summary>
        /// Raised from the update run, which is a new thread when started through
        /// startContentUpdate or StartContentUpdate, so handlers must not assume they run on the
        /// caller's thread.
        /// </summary>
        public event ManageUpdateNotificationDelegate ManageUpdateNotificationEvent;
        /// <summary>
        /// Raised after an update run succeeds and again by installUpdateReminder when the
        /// install-later timer fires; in both cases handlers run on the thread doing that work.
        /// </summary>
        public event UpdateIsReadyDelegate UpdateIsReadyEvent;
        /// <summary>
        /// The install-later reminder timer. A null value means no reminder is pending; it is
        /// created by startInstallUpdateLaterTimerCallback and disposed by
        /// stopInstallUpdateLaterTimer, and the code in this class touches it only while holding
        /// installUpdateLaterTimerLock.
        /// </summary>
        public System.Threading.Timer updateContentTimer;
        /// <summary>
        /// Guards updateContentTimer. The C# lock statement is re-entrant for the owning thread,
        /// which matters because the start and reminder methods call stopInstallUpdateLaterTimer
        /// while they already hold this lock.
        /// </summary>
        private object installUpdateLaterTimerLock = new object();

		/// <summary>
		/// Content values
		/// </summary>
		/// <value>The content values.</value>
		public ApplicationContentValues ContentValues
		{
			// Created lazily, so every caller of this manager sees the same store for its
			// lifetime; nothing in this class sets the backing field back to null, only the values
			// inside it.
			get
			{
				if (contentValues == null)
				{
					contentValues = new ApplicationContentValues();
				}
				return contentValues;
			}
		}

		/// <summary>
		/// Stores the configuration in the static field shared by all instances; no web call,
		/// directory work or thread start happens until one of the content methods is called.
		/// </summary>
		public ContentManager(Api.Helper.ClientConfig apiConfiguration)
        {
            apiConfig = apiConfiguration;
        }
        #region Content

        /// <summary>
        /// Start checking for new updates
        /// </summary>
        public void startContentUpdate()
        {
            // Runs the variant without a user id on a new thread and returns at once. The try only
            // covers creating and starting the thread, so errors raised inside the update happen
            // on that thread and never reach this caller.
            try
            {
                Thread thread = new Thread(new ThreadStart(updateApplicationContent));
                thread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same as startContentUpdate but for the user-specific module fetch; the lambda captures
        /// userId so the new thread passes it on to UpdateApplicationContent.
        /// </summary>
        public void StartContentUpdate(int userId)
        {
            Thread thread = new Thread(new ThreadStart(
                () =>
                {
                    UpdateApplicationContent(userId);
                }));
            thread.Start();
        }
        /// <summary>
        /// Raises the update notification event.
        /// </summary>
        /// <param name="show"></param>
        private void ManageUpdateNotification(bool show)
        {
            // Raises the event only when a handler is attached, so an update runs the same way
            // with no subscribers.
            if (ManageUpdateNotificationEvent != null)
            {
                ManageUpdateNotificationEvent(show);
            }
        }
        /// <summary>
        /// Applies pending server updates to staging copies of the content. Unless
        /// ContentValues.UpdateID is set it does only directory checks, the module fetch and the
        /// user-agent refresh, because getUpdatesFromWebServices returns an empty string without an
        /// id. UpdateID is filled by GetApplicationContent from the content's lastUpdate field.
        /// Everything applied stays in the backup paths until finalizeContentUpdate moves it into
        /// place.
        /// </summary>
        public void UpdateApplicationContent(int userId)
        {
            try
            {
                //Check if the required directories exists, otherwise create them
                checkDirectories();

                //Check if images directory exists
                if (!Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                {
                    // The images root has to exist before DirectoryCopy copies it into the update
                    // directory further down, because DirectoryCopy fails on a missing source
                    // directory.
                    Directory.CreateDirectory(Constants.IMAGES_DIRECTORY_PATH);
                }

                // The new module JSON is fetched before it is known whether any updates exist. It
                // is written out only when at least one update arrives, and then only as the
                // staging content file after all updates have been processed.
                string jsonClientModules = WebService.GetClientModules(apiConfig.ClientId, userId).ToString();
                string jObjectUpdates = getUpdatesFromWebServices();
                // Both strings must be non-empty to continue; an empty update string means there
                // was no UpdateID to ask with, and the run falls through to CheckUserAgent without
                // touching any file.
                if (!string.IsNullOrEmpty(jObjectUpdates) && !string.IsNullOrEmpty(jsonClientModules))
                {
                    JObject jObject;
                    //parse updates for application
                    jObject = JObject.Parse(jObjectUpdates);
                    // An updates array with zero entries also skips the whole staging procedure,
                    // so nothing on disk changes and no notification is raised when the server
                    // reports no updates.
                    if (jObject != null && jObject["updates"] != null && jObject["updates"].Count() > 0)
                    {
                        // Tells listeners that applying has begun; each path out of this block,
                        // successful or failing, raises the matching false.
                        ManageUpdateNotification(true);
                        // Ends up holding the id_update of the last well-formed entry in array
                        // order, whatever its type_update, and that id is what the server is told
                        // was reached.
                        string lastUpdateId = string.Empty;
                        bool noExceptions = true;
                        //If we received any updates...
                        try
                        {
                            //Delete the previous backup of the content json
                            if (System.IO.File.Exists(Constants.APP_CONTENT_JSON_FILE_BACK_UP))
                            {
                                // The old backup paths are removed first because File.Copy below
                                // is called without overwrite and throws if its target already
                                // exists.
                                System.IO.File.Delete(Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                            }
                            //Delete the previous update images directory
                            if (Directory.Exists(Constants.UPDATE_IMAGES_DIRECTORY_PATH))
                            {
                                // DirectoryCopy never overwrites a file, so an update images tree
                                // left from an earlier run must be removed before the fresh copy
                                // is made.
                                Directory.Delete(Constants.UPDATE_IMAGES_DIRECTORY_PATH, true);
                            }
                            //Delete the previous backup of the client data json
                            if (System.IO.File.Exists(Constants.CLIENT_DATA_JSON_FILE_BACK_UP))
                            {
                                System.IO.File.Delete(Constants.CLIENT_DATA_JSON_FILE_BACK_UP);
                            }

                            //Backup the original json to the backup files
                            System.IO.File.Copy(Constants.APP_CONTENT_JSON_FILE, Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                            // From here the backup files are working copies. The client data copy
                            // may be replaced by a settings update, while the content copy keeps
                            // the old module JSON so the picture helpers can see which images the
                            // device had before this batch.
                            System.IO.File.Copy(Constants.CLIENT_DATA_JSON_FILE, Constants.CLIENT_DATA_JSON_FILE_BACK_UP);
                            //Copy all the images to a new directory and make the update on it
                            DirectoryCopy(Constants.IMAGES_DIRECTORY_PATH, Constants.UPDATE_IMAGES_DIRECTORY_PATH, true);

                            //Start to process updates
                            try
                            {
                                // While this loop runs, the staging content file still holds the
                                // pre-update modules JSON that removeModulePictures,
                                // removeItemPictures, getModulePictures and getItemPictures read;
                                // only after the loop is it overwritten with jsonClientModules. An
                                // entry that is not a JSON object fails the cast here, which sends
                                // the run into the rollback below.
                                foreach (JObject update in jObject["updates"])
                                {
                                    // Entries missing type_update, content or id_update are
                                    // skipped entirely and do not move lastUpdateId; unknown
                                    // type_update values do move it but change nothing else.
                                    if (update != null && update["type_update"] != null && update["content"] != null && update["id_update"] != null)
                                    {
                                        //Update the last update id variable with the current id
                                        lastUpdateId = update["id_update"].ToString();

                                        //If we found an update for client data (client data - color etc)
                                        //we custimize the json and replace the file in backup
                                        if (update["type_update"].ToString().Equals("settings"))
                                        {
                                            // A settings update replaces the whole staged client
                                            // data file with its content, so when one batch holds
                                            // several settings updates only the last one survives.
                                            string settingsUpdateJson = update["content"].ToString();
                                            System.IO.File.WriteAllText(Constants.CLIENT_DATA_JSON_FILE_BACK_UP, settingsUpdateJson);
                                        }
                                        //If we found an update for one client module (ex: a new image to a photo gallery)
                                        //we update the pictures of the module in the update directory
                                        else if (update["type_update"].ToString().Equals("module")
                                               && update["content"]["module_id"] != null
                                               && update["content"]["deleted"] != null)
                                        {
                                            string moduleId = update["content"]["module_id"].ToString();
                                            string moduleType = update["content"]["type"].ToString();
                                            // Anything other than false, ignoring case, counts as
                                            // deleted: "false" or "False" keeps the target, while
                                            // true, "0" or "no" all delete it.
                                            bool deleted = (!update["content"]["deleted"].ToString().ToLower().Equals("false"));
                                            // An empty item_id targets the whole module; any other
                                            // value targets one item inside that module.
                                            string itemId = update["content"]["item_id"].ToString();

                                            //if nothing specific any module is updated, otherwise we do item update
                                            if (itemId.Equals(string.Empty))
                                            {
                                                // Deleting a module removes its listed images from
                                                // the update images tree only; the live images stay
                                                // until finalizeContentUpdate replaces the whole
                                                // tree with the staged one.
                                                if (deleted)
                                                {
                                                    //The module was deleted so we remove its pictures
                                                    removeModulePictures(moduleId);
                                                }
                                                else
                                                {
                                                    // A changed or new module: images named in the
                                                    // update but not in the old content are downloaded
                                                    // into the update tree, and old images no longer
                                                    // named are removed from it.
                                                    managePicturesForSingleModule(moduleId, update, moduleType);
                                                }
                                            }
                                            else
                                            {
                                                if (deleted)
                                                {
                                                    // Deletes one item's images from the staging tree;
                                                    // this call also writes the staging content file
                                                    // back, which the write after this loop replaces
                                                    // anyway.
                                                    removeItemPictures(moduleId, itemId);
                                                }
                                                else
                                                {
                                                    // Item-level form of the same comparison: the
                                                    // update's images are set against the images the old
                                                    // content lists for that one item.
                                                    managePicturesForSingleItem(moduleId, update, moduleType, itemId);
                                                }
                                            }
                                        }
                                    }
                                }

                                //all done, update client modules jsone file with new one
                                System.IO.File.WriteAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP, jsonClientModules);
                            }
                            catch (Exception exc)
                            {
                                // A failure while applying updates discards every staging copy, so
                                // the live JSON and images stay as they were, then rethrows. The
                                // outer catch below receives this rethrow and runs the same
                                // cleanup a second time, which then finds nothing left to delete.
                                noExceptions = false;
                                restoreBackup();
                                ManageUpdateNotification(false);
                                throw exc;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Covers failures in the delete and copy steps before any update is
                            // applied, for example a live JSON file that does not exist for
                            // File.Copy to read.
                            noExceptions = false;
                            restoreBackup();
                            ManageUpdateNotification(false);
                            throw exc;
                        }

                        //notify sucess update
                        try
                        {
                            // The server is told the last id only when a user id exists, which
                            // notifyUpdateSuccessfullyDone checks; that call also advances
                            // UpdateID so the next check asks only for newer updates.
                            if (noExceptions && !string.IsNullOrEmpty(lastUpdateId))
                            {
                                notifyUpdateSuccessfullyDone(lastUpdateId);
                            }
                            // The notification is set to false before UpdateIsReadyEvent is
                            // raised, so listeners see the progress state cleared by the time they
                            // learn the update is ready.
                            ManageUpdateNotification(false);
                            if (UpdateIsReadyEvent != null)
                            {
                                UpdateIsReadyEvent();
                            }
                        }
                        catch (Exception exc)
                        {
                            // If telling the server or a ready handler throws, the fully built
                            // staging copies are discarded and the error is rethrown, so
                            // finalizeContentUpdate would then find nothing to move.
                            restoreBackup();
                            ManageUpdateNotification(false);
                            throw exc;
                        }
                    }
                }

                // Runs on every call, including runs with no updates, so the cached salesAgent
                // flag is refreshed each time an update check happens.
                CheckUserAgent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same procedure as UpdateApplicationContent step for step; the only difference is that
        /// modules are fetched without a user id, so any change to the update procedure has to be
        /// made in both methods.
        /// </summary>
        public void updateApplicationContent()
        {
            try
            {
                //Check if the required directories exists, otherwise create them
                checkDirectories();

                //Check if images directory exists
                if (!Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                {
                    Directory.CreateDirectory(Constants.IMAGES_DIRECTORY_PATH);
                }

                // The one line that differs from UpdateApplicationContent: the module JSON is
                // requested by client id alone.
                string jsonClientModules = WebService.getClientModules(apiConfig.ClientId).ToString();
                string jObjectUpdates = getUpdatesFromWebServices();
                if (!string.IsNullOrEmpty(jObjectUpdates) && !string.IsNullOrEmpty(jsonClientModules))
                {
                    JObject jObject;
                    //parse updates for application
                    jObject = JObject.Parse(jObjectUpdates);
                    if (jObject != null && jObject["updates"] != null && jObject["updates"].Count() > 0)
                    {
                        ManageUpdateNotification(true);
                        string lastUpdateId = string.Empty;
                        bool noExceptions = true;
                        //If we received any updates...
                        try
                        {
                            //Delete the previous backup of the content json
                            if (System.IO.File.Exists(Constants.APP_CONTENT_JSON_FILE_BACK_UP))
                            {
                                System.IO.File.Delete(Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                            }
                            //Delete the previous update images directory
                            if (Directory.Exists(Constants.UPDATE_IMAGES_DIRECTORY_PATH))
                            {
                                Directory.Delete(Constants.UPDATE_IMAGES_DIRECTORY_PATH, true);
                            }
                            //Delete the previous backup of the client data json
                            if (System.IO.File.Exists(Constants.CLIENT_DATA_JSON_FILE_BACK_UP))
                            {
                                System.IO.File.Delete(Constants.CLIENT_DATA_JSON_FILE_BACK_UP);
                            }

                            //Backup the original json to the backup files
                            System.IO.File.Copy(Constants.APP_CONTENT_JSON_FILE, Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                            System.IO.File.Copy(Constants.CLIENT_DATA_JSON_FILE, Constants.CLIENT_DATA_JSON_FILE_BACK_UP);
                            //Copy all the images to a new directory and make the update on it
                            DirectoryCopy(Constants.IMAGES_DIRECTORY_PATH, Constants.UPDATE_IMAGES_DIRECTORY_PATH, true);

                            //Start to process updates
                            try
                            {
                                // Per-update handling here matches UpdateApplicationContent
                                // exactly, including the rule that the staging content file keeps
                                // the old JSON until after this loop.
                                foreach (JObject update in jObject["updates"])
                                {
                                    if (update != null && update["type_update"] != null && update["content"] != null && update["id_update"] != null)
                                    {
                                        //Update the last update id variable with the current id
                                        lastUpdateId = update["id_update"].ToString();

                                        //If we found an update for client data (client data - color etc)
                                        //we custimize the json and replace the file in backup
                                        if (update["type_update"].ToString().Equals("settings"))
                                        {
                                            string settingsUpdateJson = update["content"].ToString();
                                            System.IO.File.WriteAllText(Constants.CLIENT_DATA_JSON_FILE_BACK_UP, settingsUpdateJson);
                                        }
                                        //If we found an update for one client module (ex: a new image to a photo gallery)
                                        //we update the pictures of the module in the update directory
                                        else if (update["type_update"].ToString().Equals("module")
                                               && update["content"]["module_id"] != null
                                               && update["content"]["deleted"] != null)
                                        {
                                            string moduleId = update["content"]["module_id"].ToString();
                                            string moduleType = update["content"]["type"].ToString();
                                            bool deleted = (!update["content"]["deleted"].ToString().ToLower().Equals("false"));
                                            string itemId = update["content"]["item_id"].ToString();

                                            //if nothing specific any module is updated, otherwise we do item update
                                            if (itemId.Equals(string.Empty))
                                            {
                                                if (deleted)
                                                {
                                                    //The module was deleted so we remove its pictures
                                                    removeModulePictures(moduleId);
                                                }
                                                else
                                                {
                                                    managePicturesForSingleModule(moduleId, update, moduleType);
                                                }
                                            }
                                            else
                                            {
                                                if (deleted)
                                                {
                                                    removeItemPictures(moduleId, itemId);
                                                }
                                                else
                                                {
                                                    managePicturesForSingleItem(moduleId, update, moduleType, itemId);
                                                }
                                            }
                                        }
                                    }
                                }

                                //all done, update client modules jsone file with new one
                                System.IO.File.WriteAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP, jsonClientModules);
                            }
                            catch (Exception exc)
                            {
                                noExceptions = false;
                                restoreBackup();
                                ManageUpdateNotification(false);
                                throw exc;
                            }
                        }
                        catch (Exception exc)
                        {
                            // As in UpdateApplicationContent, this outer catch also receives the
                            // rethrow from the inner catch, so the cleanup runs twice on a failure
                            // in the update loop.
                            noExceptions = false;
                            restoreBackup();
                            ManageUpdateNotification(false);
                            throw exc;
                        }

                        //notify sucess update
                        try
                        {
                            if (noExceptions && !string.IsNullOrEmpty(lastUpdateId))
                            {
                                notifyUpdateSuccessfullyDone(lastUpdateId);
                            }
                            ManageUpdateNotification(false);
                            if (UpdateIsReadyEvent != null)
                            {
                                UpdateIsReadyEvent();
                            }
                        }
                        catch (Exception exc)
                        {
                            restoreBackup();
                            ManageUpdateNotification(false);
                            throw exc;
                        }
                    }
                }
                
                CheckUserAgent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads settings and modules into ContentValues only when they are not already held, so
        /// repeated calls make no web request for cached parts. After DeleteFiles or
        /// finalizeContentUpdate clears a value, the next call fetches it again from the server.
        /// </summary>
        public void GetApplicationContent(int userId, IProgress<DownloadProgress> progressReporter)
        {
            // Runs before any fetch, so the cached salesAgent flag is refreshed even when settings
            // and modules are already in memory.
            CheckUserAgent();
            //Check if required directories exists and if not we create them
            checkDirectories();

            //Load client settings json
            if (ContentValues.ClientSettingsJsonObject == null)
            {
                ContentValues.ClientSettingsJsonObject = WebService.getClientSettings(apiConfig.ClientId);
            }

            //Load client modules json
            if (ContentValues.JsonObject == null)
            {
                //Check if images directory exists
                if (!Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                {
                    Directory.CreateDirectory(Constants.IMAGES_DIRECTORY_PATH);
                }

                // Unlike the update path, the fetched modules JSON is only held in memory here;
                // this method writes no content JSON file itself.
                ContentValues.JsonObject = WebService.GetClientModules(apiConfig.ClientId, userId);

                if (ContentValues.JsonObject != null)
                {
                    if (ContentValues.JsonObject["lastUpdate"] != null)
                    {
                        // Records where this content stands, so getUpdatesFromWebServices can
                        // later ask for updates after it; when lastUpdate is absent, UpdateID
                        // keeps whatever value it had before.
                        ContentValues.UpdateID = ContentValues.JsonObject["lastUpdate"].ToString();
                    }
                    // Downloads images for all modules into the live folders, skipping files
                    // already present. The calling thread blocks until every download is done,
                    // because each image is fetched on a pool thread that it waits for.
                    saveSliderImages(ContentValues.JsonObject, progressReporter);
                }
            }
        }
        /// <summary>
        /// Same as GetApplicationContent, but modules are fetched by client id alone; the try
        /// around the body only rethrows.
        /// </summary>
        public void getApplicationContent(IProgress<DownloadProgress> progressReporter)
        {
            try
            {
                CheckUserAgent();
                //Check if required directories exists and if not we create them
                checkDirectories();

                //Load client settings json
                if (ContentValues.ClientSettingsJsonObject == null)
                {
                    ContentValues.ClientSettingsJsonObject = WebService.getClientSettings(apiConfig.ClientId);
                }

                //Load client modules json
                if (ContentValues.JsonObject == null)
                {
                    //Check if images directory exists
                    if (!Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                    {
                        Directory.CreateDirectory(Constants.IMAGES_DIRECTORY_PATH);
                    }

                    ContentValues.JsonObject = WebService.getClientModules(apiConfig.ClientId);

                    if (ContentValues.JsonObject != null)
                    {
                        if (ContentValues.JsonObject["lastUpdate"] != null)
                        {
                            ContentValues.UpdateID = ContentValues.JsonObject["lastUpdate"].ToString();
                        }
                        saveSliderImages(ContentValues.JsonObject, progressReporter);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
		/// <summary>
		/// Load client data : app colors text etc.
		/// </summary>
		public void loadClientLabelData()
		{
			try
			{
				JObject jsonClientData = null;
				// A failing label fetch is only written to the console, so it never stops the
				// caller; ContentValues.ClientLabel then keeps whatever it held before.
				try
				{
					jsonClientData = WebService.getCustomLabels(apiConfig.ClientId);
				}
				catch (Exception exc)
				{
					Console.WriteLine(exc.Message);
				}
				if (jsonClientData != null)
				{
					ContentValues.ClientLabel = jsonClientData;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Clears the in-memory values first and then the image folders; neither step deletes the
		/// content JSON files or the staging paths by name.
		/// </summary>
		public void ClearApplicationData()
		{
			DeleteFiles();
			DeleteDirectory();
		}

		/// <summary>
		/// Deletes from files system downloaded files
		/// </summary>
		public void DeleteFiles()
		{
			// The body only sets ContentValues entries to null, so the next GetApplicationContent
			// refetches settings and modules from the server. UserId and SelectedLanguage are not
			// cleared, so the user stays identified.
			try
			{
				ContentValues.ClientSettingsJsonObject = null;
				ContentValues.UpdateID = null;
				ContentValues.JsonObject = null;
				ContentValues.ClientLabel = null;
                ContentValues.FirstSetOfRequests = null;
                ContentValues.FirstSetOfReports = null;
                ContentValues.RequestReportCategories = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Deletes all downloaded directories and files
		/// </summary>
		private void DeleteDirectory()
		{
			// Removes, with all their files, the same nine per-module image folders that
			// checkDirectories creates. IMAGES_DIRECTORY_PATH and UPDATE_IMAGES_DIRECTORY_PATH are
			// not deleted by name here.
			try
			{
				//Delete iamge directories
				if (System.IO.Directory.Exists(Constants.PHOTO_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.PHOTO_MODULE_IMG_PATH, true);
				}
				if (System.IO.Directory.Exists(Constants.PAGE_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.PAGE_MODULE_IMG_PATH, true);
				}
				if (System.IO.Directory.Exists(Constants.HOME_PAGE_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.HOME_PAGE_MODULE_IMG_PATH, true);
				}
				if (System.IO.Directory.Exists(Constants.NEWS_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.NEWS_MODULE_IMG_PATH, true);
				}
				if (System.IO.Directory.Exists(Constants.EVENTS_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.EVENTS_MODULE_IMG_PATH, true);
				}
				if (System.IO.Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH))
				{
					System.IO.Directory.Delete(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH, true);
				}
                if (System.IO.Directory.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH))
                {
                    System.IO.Directory.Delete(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH, true);
                }
                if (System.IO.Directory.Exists(Constants.REQUESTS_MODULE_IMG_PATH))
                {
                    System.IO.Directory.Delete(Constants.REQUESTS_MODULE_IMG_PATH, true);
                }
                if (System.IO.Directory.Exists(Constants.REPORTS_MODULE_IMG_PATH))
                {
                    System.IO.Directory.Delete(Constants.REPORTS_MODULE_IMG_PATH, true);
                }
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Checks the directories.
		/// </summary>
		private void checkDirectories()
		{
			// Creates each of the nine per-module image folders that is missing and leaves
			// existing ones and their files alone. The content and update methods call it first so
			// later image writes have a folder to go to.
			try
			{
				//Check directory directories and create them if not exists
				if (!Directory.Exists(Constants.PHOTO_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.PHOTO_MODULE_IMG_PATH);
				}
				if (!Directory.Exists(Constants.PAGE_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.PAGE_MODULE_IMG_PATH);
				}
				if (!Directory.Exists(Constants.HOME_PAGE_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.HOME_PAGE_MODULE_IMG_PATH);
				}
				if (!Directory.Exists(Constants.NEWS_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.NEWS_MODULE_IMG_PATH);
				}
				if (!Directory.Exists(Constants.EVENTS_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.EVENTS_MODULE_IMG_PATH);
				}
				if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH))
				{
					Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH);
				}
                if (!Directory.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH))
                {
                    Directory.CreateDirectory(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH);
                }
                if (!Directory.Exists(Constants.REQUESTS_MODULE_IMG_PATH))
                {
                    Directory.CreateDirectory(Constants.REQUESTS_MODULE_IMG_PATH);
                }
                if (!Directory.Exists(Constants.REPORTS_MODULE_IMG_PATH))
                {
                    Directory.CreateDirectory(Constants.REPORTS_MODULE_IMG_PATH);
                }
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
        #endregion

        #region Content Update

        /// <summary>
        /// Rollback works by deletion: during an update run the live JSON files and images are not
        /// written, only the backup paths and the update images tree, so removing those leaves the
        /// device content exactly as before the run. Afterwards finalizeContentUpdate finds nothing
        /// to move.
        /// </summary>
        private void restoreBackup()
        {
            try
            {
                if (File.Exists(Constants.APP_CONTENT_JSON_FILE_BACK_UP))
                {
                    File.Delete(Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                }

                if (File.Exists(Constants.CLIENT_DATA_JSON_FILE_BACK_UP))
                {
                    File.Delete(Constants.CLIENT_DATA_JSON_FILE_BACK_UP);
                }

                if (Directory.Exists(Constants.UPDATE_IMAGES_DIRECTORY_PATH))
                {
                    Directory.Delete(Constants.UPDATE_IMAGES_DIRECTORY_PATH,true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks if current user is an User Agent
        /// </summary>
        /// <returns><c>true</c>, if user agent was ised, <c>false</c> otherwise.</returns>
        public bool IsUserAgent()
        {
            // Asks the server each time instead of reading the cached flag. It returns true only
            // with a user id, a server reply, cached user info, and a salesAgent value that prints
            // as true in any case, so a JSON true and the string "TRUE" both count.
            try 
            {
                if (!String.IsNullOrEmpty(ContentValues.UserId))
                {
                    JObject jsonUserData = WebService.getUser(contentValues.UserId);
                    if (jsonUserData != null && this.contentValues.UserInfoJsonObject != null && jsonUserData["salesAgent"].ToString().ToLower().Equals("true"))
                    {
                        return true;
                    }
                }
                return false;
            } 
            catch (Exception ex) 
            {
                throw ex;
            }
        }
        /// <summary>
        /// Checks if the current user maintained by current phone is a user agent
        /// </summary>
        private void CheckUserAgent()
        {
            try 
            {
                // Copies the server's salesAgent value into the cached UserInfoJsonObject as the
                // string "true" or "false". With no user id, no reply, or no cached user info, the
                // cache is left as it is.
                if (!String.IsNullOrEmpty(ContentValues.UserId))
                {
                    JObject jsonUserData = WebService.getUser(contentValues.UserId);
                    if (jsonUserData != null && this.contentValues.UserInfoJsonObject != null)
                    {
                        System.Console.WriteLine("sales agent " + jsonUserData["salesAgent"].ToString());
                        System.Console.WriteLine(jsonUserData["imei"].ToString());
                        // The comparison ignores case, so both a JSON boolean true and the text
                        // "True" become the cached string "true"; every other value becomes
                        // "false".
                        if (jsonUserData["salesAgent"].ToString().ToLower().Equals("true"))
                        {
                            this.contentValues.UserInfoJsonObject["salesAgent"] = "true";
                        }
                        else
                        {
                            this.contentValues.UserInfoJsonObject["salesAgent"] = "false";
                        }
                    }
                }
            } 
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Requests from the server the updates that came after the current update id.
        /// </summary>
        /// <returns>The updates json, or string.Empty if there is no current update id.</returns>
        private string getUpdatesFromWebServices()
        {
            try
            {
                // Without an UpdateID no request is made, and the empty string returned below
                // tells the caller there is nothing to apply.
                if (!String.IsNullOrEmpty(ContentValues.UpdateID))
                {
                    //Construct the update url
                    string jsonRequestData = "{\"lastUpdate\":" + this.contentValues.UpdateID + "}";

                    // The id is placed in the body without quotes, so UpdateID "42" sends
                    // {"lastUpdate":42}; UpdateID is therefore expected to hold a number for the
                    // body to be valid JSON.
                    JObject jObject = WebService.getUpdates(apiConfig.ClientId, jsonRequestData);

                    return jObject.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return String.Empty;
        }

        /// <summary>
        /// Copies files
        /// </summary>
        /// <param name="sourceDirName">Source dir name.</param>
        /// <param name="destDirName">Destination dir name.</param>
        /// <param name="copySubDirs">If set to <c>true</c> copy sub dirs.</param>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Copies the files of a folder and, when copySubDirs is true, each subfolder
            // recursively. CopyTo with overwrite false makes any file already present at the
            // target throw IOException, which is why the update run deletes the old update tree
            // before calling this.
            try
            {
                // Get the subdirectories for the specified directory.
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);
                // Subfolders are listed before the existence check, so a missing source already
                // fails on this call with DirectoryNotFoundException.
                DirectoryInfo[] dirs = dir.GetDirectories();

                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException(
                                "Source directory does not exist or could not be found: " + sourceDirName);
                }

                // If the destination directory doesn't exist, create it.
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }

                // Get the files in the directory and copy them to the new location.
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string temppath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(temppath, false);//Never overwrite existing files
                }

                // If copying subdirectories, copy them and their contents to new location. 
                if (copySubDirs)
                {
                    // Each level recurses with the same flag, so true copies the whole tree:
                    // source/x/a.jpg lands at destination/x/a.jpg, with folders created on the way
                    // down.
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        string temppath = Path.Combine(destDirName, subdir.Name);
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks that an image name refers to a file directly inside its image folder
        /// </summary>
        /// <returns><c>true</c>, if the name is a plain file name, <c>false</c> otherwise.</returns>
        /// <param name="imageName">Image name.</param>
        private static bool isImageFileName(string imageName)
        {
            // Accepts a name only when Path.GetFileName leaves it unchanged, meaning it has no
            // folder part: "a.jpg" passes, while "sub/a.jpg", "../a.jpg", "." and ".." fail, as do
            // null and empty. Every download and delete path in this class that is built from a
            // server-supplied image name goes through this check, so such names stay inside their
            // module folder.
            return !string.IsNullOrEmpty(imageName) && imageName != "." && imageName != ".."
                && Path.GetFileName(imageName) == imageName;
        }

        /// <summary>
        /// Remove all content pictures for a module (if a module is deleted we need to remove even the pictures)
        /// </summary>
        /// <param name="moduleId">Module identifier.</param>
        private void removeModulePictures(string moduleId)
        {
            // Reads the staging content file, which during an update run still holds the
            // pre-update JSON, finds the first module with the given id and deletes its listed
            // images from that type's update folder. Seven types are handled; any other type
            // deletes nothing, and image files that are not present are skipped.
            try
            {
                string json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP);

                //Interpreate json data
                JObject jObject = JObject.Parse(json);

                if (jObject != null && jObject["client_modules"] != null)
                {
                    foreach (JObject moduleContent in jObject["client_modules"])
                    {
                        // Ids are compared as printed strings, so a JSON number 5 and a JSON
                        // string "5" both match moduleId "5".
                        if (moduleContent != null && moduleContent["id"] != null && moduleContent["id"].ToString().Equals(moduleId)
                            && moduleContent["type"] != null)
                        {
                            // The type is lower-cased before matching, so "News" is treated the
                            // same as "news".
                            string moduleType = moduleContent["type"].ToString().ToLower();
                            if (moduleType.Equals("home-page")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                // Each child of fields_content is expected to be a property whose
                                // value, reached through First, holds the arrays read below.
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For home page module we not have a required "images" field but there might be "images" array so we check for that
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken img in fieldImages)
                                        {
                                            if (img != null)
                                            {
                                                string imageName = img["name"].ToString();

                                                //Remove the image from the update directory if it exists
                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                {
                                                    System.IO.File.Delete(Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("page")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For about us module we not have a required "images" field but there might be "images" array so we check for that
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken img in fieldImages)
                                        {
                                            if (img != null)
                                            {
                                                string imageName = img["name"].ToString();

                                                //Remove the image from the update directory if it exists
                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.PAGE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                {
                                                    System.IO.File.Delete(Constants.PAGE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("simple-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];
                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        // Catalog modules keep images per product item: each entry
                                        // of products is enumerated through First, and every item
                                        // with a non-empty images array has those files removed.
                                        foreach (JToken product in fieldIProducts)
                                        {
                                            if (product != null)
                                            {
                                                foreach (JToken categoryItem in product.First)
                                                {
                                                    if (categoryItem != null && categoryItem["images"] != null && categoryItem["images"].HasValues)
                                                    {
                                                        foreach (JToken fieldImage in categoryItem["images"])
                                                        {
                                                            string imageName = fieldImage["name"].ToString();

                                                            //Remove the image from the update directory if it exists
                                                            if (isImageFileName(imageName) && System.IO.File.Exists(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                            {
                                                                System.IO.File.Delete(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("order-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];
                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken product in fieldIProducts)
                                        {
                                            if (product != null)
                                            {
                                                foreach (JToken categoryItem in product.First)
                                                {
                                                    if (categoryItem != null && categoryItem["images"] != null && categoryItem["images"].HasValues)
                                                    {
                                                        foreach (JToken fieldImage in categoryItem["images"])
                                                        {
                                                            string imageName = fieldImage["name"].ToString();

                                                            //Remove the image from the update directory if it exists
                                                            if (isImageFileName(imageName) && System.IO.File.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                            {
                                                                System.IO.File.Delete(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("news")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For news module we have a "news" array so we need to find that
                                    JToken fieldNews = jToken.First["news"];
                                    if (jToken != null && fieldNews != null && fieldNews.Count() > 0)
                                    {
                                        foreach (JToken newsItem in fieldNews)
                                        {
                                            if (newsItem != null && newsItem["images"] != null && newsItem["images"].HasValues)
                                            {
                                                foreach (JToken fieldImage in newsItem["images"])
                                                {
                                                    string imageName = fieldImage["name"].ToString();

                                                    //Remove the image from the update directory if it exists
                                                    if (isImageFileName(imageName) && System.IO.File.Exists(Constants.NEWS_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                    {
                                                        System.IO.File.Delete(Constants.NEWS_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("events")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For events module we have a "events" array so we need to find that
                                    JToken fieldImages = jToken.First["events"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken eventItem in fieldImages)
                                        {
                                            if (eventItem != null && eventItem["images"] != null && eventItem["images"].HasValues)
                                            {
                                                foreach (JToken fieldImage in eventItem["images"])
                                                {
                                                    string imageName = fieldImage["name"].ToString();

                                                    //Remove the image from the update directory if it exists
                                                    if (isImageFileName(imageName) && System.IO.File.Exists(Constants.EVENTS_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                    {
                                                        System.IO.File.Delete(Constants.EVENTS_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("photos")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For photo module we have an "images" (array-size fixed to 1) required field
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken img in fieldImages)
                                        {
                                            if (img != null)
                                            {
                                                string imageName = img["name"].ToString();

                                                //Remove the image from the update directory if it exists
                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.PHOTO_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                {
                                                    System.IO.File.Delete(Constants.PHOTO_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Only the first module with this id is handled; later entries with
                            // the same id are not visited.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Manages the image listing for a module by checking which images where added and which one's need removal (for single module)
        /// </summary>
        /// <param name="updateModuleId">Module identifier.</param>
        /// <param name="updateObject">Update object.</param>
        private void managePicturesForSingleModule(string updateModuleId, JObject updateObject, string updateModuleType)
        {
            // Works out which images to fetch and which to drop for one module. Both lists are
            // first filtered by isImageFileName. When the module already exists, the update's
            // names missing from the old content are downloaded and old names missing from the
            // update are removed: old {a.jpg, b.jpg} against update {b.jpg, c.jpg} downloads c.jpg
            // and removes a.jpg. All file work happens in the module type's update folder.
            try
            {
                //Read from json update all the images names
                List<ImageInfo> updateImages = getPicturesNameFromUpdateForModule(updateObject, updateModuleType).Where(img => isImageFileName(img.ImageName)).ToList();

                //Read current json for the modules content to find the module that we update and extract all the images names
                List<ImageInfo> moduleImages = getModulePictures(updateModuleId, true).Where(img => isImageFileName(img.ImageName)).ToList();

                List<ImageInfo> imagesToDownload;
                List<ImageInfo> imagesToRemove;
                // Existence is judged from the in-memory ContentValues.JsonObject rather than the
                // staging file, so a module absent from that object gets all its update images
                // downloaded and nothing removed.
                if (moduleExists(updateModuleId))
                {
                    //We set all update images names not exists in module images to download
                    //if the module is new then all images will be marked for download
                    imagesToDownload = updateImages.Where(l2 => !moduleImages.Any(l1 => l1.ImageName == l2.ImageName)).ToList();

                    //If the module exist we set for removal all the images that are on phone but
                    //are not in list with images to download names(images to remain on phone)
                    imagesToRemove = moduleImages.Where(l2 => !updateImages.Any(l1 => l1.ImageName == l2.ImageName)).ToList();
                }
                else
                {
                    imagesToDownload = updateImages;
                    imagesToRemove = null;
                }

                //Module type (different ones)
                string picturesModulePath = string.Empty;
                // An unmatched type leaves the path empty, which skips both the downloads and the
                // removals below.
                switch (updateModuleType)
                {
                    case "page":
                        picturesModulePath = Constants.PAGE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "home-page":
                        picturesModulePath = Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "news":
                        picturesModulePath = Constants.NEWS_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "events":
                        picturesModulePath = Constants.EVENTS_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "photos":
                        picturesModulePath = Constants.PHOTO_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "simple-catalog":
                        picturesModulePath = Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "order-catalog":
                        picturesModulePath = Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH;
                        break;
                    default:
                        break;
                }

                //Process images that need to download
                if (!string.IsNullOrEmpty(picturesModulePath) && imagesToDownload != null && imagesToDownload.Count > 0)
                {
                    // Downloads run on one pool thread while this thread blocks on the event, so
                    // they happen one after another in list order. The first failure stops the
                    // loop, is stored in downloadError, and is rethrown on this thread after the
                    // wait, which rolls back the whole update run.
                    ManualResetEvent resetEvent = new ManualResetEvent(false);
                    Exception downloadError = null;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(
                        state =>
                        {
                            foreach (ImageInfo img in imagesToDownload)
                            {
                                try
                                {
                                    //Check if we do not have already the image
                                    if (!System.IO.File.Exists(picturesModulePath + "/" + img.ImageName))
                                    {
                                        // The URL is the base URL, then the server path, then the
                                        // escaped name: "my pic.jpg" becomes "my%20pic.jpg" in the
                                        // URL while the local file keeps the space. Files already
                                        // present are not fetched again, so images copied into the
                                        // update tree are reused.
                                        string picServiceUrl = ContentManager.apiConfig.BaseUrl + img.ImagePath + Uri.EscapeUriString(img.ImageName);
                                        //Download image from API
                                        Utils.downloadFileFromWeb(picServiceUrl, picturesModulePath + "/" + img.ImageName);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // Thrown again on the waiting thread, where the caller can handle it.
                                    downloadError = exc;
                                    resetEvent.Set();
                                    return;
                                }
                            }
                            resetEvent.Set();
                        }));
                    resetEvent.WaitOne();
                    if (downloadError != null)
                        throw downloadError;
                }

                //Process images that need to remove
                if (!string.IsNullOrEmpty(picturesModulePath) && imagesToRemove != null && imagesToRemove.Count > 0)
                {
                    // Only names from the old content that the update no longer lists are deleted,
                    // and only inside the update tree.
                    foreach (ImageInfo img in imagesToRemove)
                    {
                        //Remove the image if it exists
                        if (System.IO.File.Exists(picturesModulePath + "/" + img.ImageName))
                        {
                            System.IO.File.Delete(picturesModulePath + "/" + img.ImageName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Validates if the module exist in current content - could be that new module is inserted so had images and the info about this going in the content update
        /// </summary>
        /// <returns><c>true</c>, if content exists, <c>false</c> otherwise.</returns>
        /// <param name="moduleId">Module identifier.</param>
        private bool moduleExists(string moduleId)
        {
            try
            {
                // Returns false when the content is not loaded or has no client_modules, which
                // makes the caller treat the module as new.
                if (ContentValues.JsonObject != null && ContentValues.JsonObject["client_modules"] != null)
                {
                    foreach (JObject moduleContent in ContentValues.JsonObject["client_modules"])
                    {
                        if (moduleContent != null && moduleContent["id"] != null && moduleContent["id"].ToString().Equals(moduleId))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Gets the pictures name from update for module.
        /// </summary>
        /// <returns>The pictures name from update for module.</returns>
        /// <param name="updateObject">Update object.</param>
        /// <param name="updateModuleType">Update module type.</param>
        private List<ImageInfo> getPicturesNameFromUpdateForModule(JObject updateObject, string updateModuleType)
        {
            // Collects name and path pairs from the update's content.data, with a layout that
            // depends on the type: per-property images arrays for home-page and page, a flat
            // images array for news and events, one name and path on data itself for photos, and
            // each category's image for simple-catalog. Any other type, order-catalog included,
            // returns an empty list.
            List<ImageInfo> list = new List<ImageInfo>();
            try
            {
                //Home Page Module
                if (updateModuleType.Equals("home-page"))
                {
                    if (updateObject["content"]["data"] != null)
                    {
                        //Get fields content database
                        JEnumerable<JToken> jEnumerable = updateObject["content"]["data"].Children();
                        if (jEnumerable.Count() > 0)
                        {
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For home page module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        //Read the image name and path
                                        string imageName = fieldImage["name"].ToString();
                                        string imagePath = fieldImage["path"].ToString();

                                        list.Add(new ImageInfo()
                                        {
                                            ImageName = imageName,
                                            ImagePath = imagePath
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                //Page Module (about us)
                else if (updateModuleType.Equals("page"))
                {
                    if (updateObject["content"]["data"] != null)
                    {
                        //Get fields content database
                        JEnumerable<JToken> jEnumerable = updateObject["content"]["data"].Children();
                        if (jEnumerable.Count() > 0)
                        {
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For about us module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        //Read the image name and path
                                        string imageName = fieldImage["name"].ToString();
                                        string imagePath = fieldImage["path"].ToString();

                                        list.Add(new ImageInfo()
                                        {
                                            ImageName = imageName,
                                            ImagePath = imagePath
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                //News and Events Modules
                else if (updateModuleType.Equals("news") || updateModuleType.Equals("events"))
                {
                    //The update data has an "images" array
                    if (updateObject["content"]["data"] != null && updateObject["content"]["data"]["images"] != null)
                    {
                        foreach (JToken newsItem in updateObject["content"]["data"]["images"])
                        {
                            //Read the image name and path
                            string imageName = newsItem["name"].ToString();
                            string imagePath = newsItem["path"].ToString();

                            list.Add(new ImageInfo()
                            {
                                ImageName = imageName,
                                ImagePath = imagePath
                            });
                        }
                    }
                }
                else if (updateModuleType.Equals("photos"))
                {
                    //For photo module we have an "images" (array-size fixed to 1) required field
                    if (updateObject["content"]["data"] != null && updateObject["content"]["data"]["name"] != null && updateObject["content"]["data"]["path"] != null)
                    {
                        // A photos update carries one image directly on data, so at most one entry
                        // is added.
                        string imageName = updateObject["content"]["data"]["name"].ToString();
                        string imagePath = updateObject["content"]["data"]["path"].ToString();

                        list.Add(new ImageInfo()
                        {
                            ImageName = imageName,
                            ImagePath = imagePath
                        });
                    }
                }
                else if (updateModuleType.Equals("simple-catalog"))
                {
                    if (updateObject["content"]["data"] != null)
                    {
                        //We have a list of categories in this module where the categories have images
                        JEnumerable<JToken> categories = updateObject["content"]["data"].Children();
                        foreach (JToken categoryItem in categories)
                        {
                            // Each child of data is expected to hold a categories array; every
                            // category contributes at most one image.
                            JToken fieldCategories = categoryItem.First["categories"];
                            foreach (JToken fieldImageItem in fieldCategories)
                            {
                                //If we have categories images (if they are not marked as deleted of course)
                                if (fieldImageItem != null && fieldImageItem["image"] != null && fieldImageItem["image"].HasValues)
                                {
                                    // Categories whose image has no values are skipped above, so
                                    // an empty image object adds nothing to the list.
                                    string imageName = fieldImageItem["image"]["name"].ToString();
                                    string imagePath = fieldImageItem["image"]["path"].ToString();

                                    list.Add(new ImageInfo()
                                    {
                                        ImageName = imageName,
                                        ImagePath = imagePath
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Gets the list of images of a module
        /// </summary>
        /// <returns>The module image list.</returns>
        /// <param name="moduleId">Module identifier.</param>
        /// <param name="forUpdate">If set to <c>true</c> for update.</param>
        private List<ImageInfo> getModulePictures(string moduleId, bool forUpdate)
        {
            // Lists the images the stored content holds for one module: forUpdate reads the
            // staging content file, otherwise the live one. Only home-page, page and
            // simple-catalog are read; for other types the list is empty, so the comparison in
            // managePicturesForSingleModule removes nothing for them.
            List<ImageInfo> listImages = new List<ImageInfo>();

            try
            {
                string json;
                if (forUpdate)
                {
                    json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                }
                else
                {
                    json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE);
                }

                JObject jObject = null;
                // An empty file yields no parsed object and so an empty list rather than a parse
                // error.
                if (!string.IsNullOrEmpty(json))
                {
                    jObject = JObject.Parse(json);
                }

                if (jObject != null && jObject["client_modules"] != null)
                {
                    foreach (JObject moduleContent in jObject["client_modules"])
                    {
                        if (moduleContent != null && moduleContent["id"] != null && moduleContent["id"].ToString().Equals(moduleId)
                            && moduleContent["type"] != null)
                        {
                            string moduleType = moduleContent["type"].ToString().ToLower();

                            //Home Page Module
                            if (moduleType.Equals("home-page")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                // Makes sure both the update and the live folder for this type
                                // exist before the image lists are compared and files are written.
                                if (!Directory.Exists(Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.HOME_PAGE_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.HOME_PAGE_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For home page module we not have a required "images" field but there might be "images" array so we check for that
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken fieldImage in fieldImages)
                                        {
                                            if (fieldImage != null)
                                            {
                                                string imageId = fieldImage["id"].ToString();

                                                //Read the image name and path
                                                imageName = fieldImage["name"].ToString();
                                                imagePath = fieldImage["path"].ToString();

                                                listImages.Add(new ImageInfo()
                                                {
                                                    ImageName = imageName,
                                                    ImagePath = imagePath
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                            //Page Module (about us)
                            else if (moduleType.Equals("page")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                if (!Directory.Exists(Constants.PAGE_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.PAGE_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.PAGE_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.PAGE_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For about us module we not have a required "images" field but there might be "images" array so we check for that
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken fieldImage in fieldImages)
                                        {
                                            if (fieldImage != null)
                                            {
                                                string imageId = fieldImage["id"].ToString();

                                                //Read the image name and path
                                                imageName = fieldImage["name"].ToString();
                                                imagePath = fieldImage["path"].ToString();

                                                listImages.Add(new ImageInfo()
                                                {
                                                    ImageName = imageName,
                                                    ImagePath = imagePath
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("simple-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have categories list - can contain images
                                    JToken fieldIProducts = jToken.First["categories"];
                                    // For simple-catalog the existing images are read from each
                                    // category's image, the same place
                                    // getPicturesNameFromUpdateForModule reads in updates, so the
                                    // two lists compare like with like.
                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken product in fieldIProducts)
                                        {
                                            //If we have categories images (if they are not marked as deleted of course)
                                            if (product != null && product.First["image"] != null && product.First["image"].HasValues)
                                            {
                                                imageName = product.First["image"]["name"].ToString();
                                                imagePath = product.First["image"]["path"].ToString();

                                                listImages.Add(new ImageInfo()
                                                {
                                                    ImageName = imageName,
                                                    ImagePath = imagePath
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                            // Only the first module with the requested id is read.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return listImages;
        }

        /// <summary>
        /// Removes module item pictures.
        /// </summary>
        /// <param name="moduleId">Module identifier.</param>
        /// <param name="itemId">Item identifier.</param>
        private void removeItemPictures(string moduleId, string itemId)
        {
            // Finds one item in a module of the staging content and deletes its images from the
            // type's update folder: catalog products, news entries and events entries are found by
            // their id, while for photos the image entry with that id is itself the item. Page and
            // home-page modules have no item handling here.
            try
            {
                string json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP);

                //Interpreate json data
                JObject jObject = JObject.Parse(json);
                if (jObject != null && jObject["client_modules"] != null)
                {
                    foreach (JObject moduleContent in jObject["client_modules"])
                    {
                        if (moduleContent != null && moduleContent["id"] != null
                            && moduleContent["id"].ToString().Equals(moduleId) && moduleContent["type"] != null)
                        {
                            string moduleType = moduleContent["type"].ToString().ToLower();

                            //Simple Catalog Module
                            if (moduleType.Equals("simple-catalog")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                // break1 carries a match out of the nested loops, so the search
                                // stops after the first product with this id.
                                bool break1 = false;
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];
                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken products in fieldIProducts)
                                        {
                                            if (products != null)
                                            {
                                                foreach (JToken productItem in products.First)
                                                {
                                                    //If we found the produce we need to delete the images
                                                    if (productItem != null && productItem["id"] != null && productItem["id"].ToString().Equals(itemId))
                                                    {
                                                        break1 = true;
                                                        //Remove all images of the product
                                                        if (productItem["images"] != null
                                                            && productItem["images"].HasValues)
                                                        {
                                                            foreach (JToken fieldImage in productItem["images"])
                                                            {
                                                                string imageName = fieldImage["name"].ToString();

                                                                //Remove the image from the update directory if it exists
                                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                                {
                                                                    System.IO.File.Delete(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                                if (break1)
                                                {
                                                    break;                                                    
                                                }
                                            }
                                        }
                                        if (break1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("order-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                bool break1 = false;
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];
                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken products in fieldIProducts)
                                        {
                                            if (products != null)
                                            {
                                                foreach (JToken productItem in products.First)
                                                {
                                                    //If we found the produce we need to delete the images
                                                    if (productItem != null && productItem["id"] != null && productItem["id"].ToString().Equals(itemId))
                                                    {
                                                        // Here break1 is set only when the matched product
                                                        // has images, so a matched product without images
                                                        // ends only the innermost loop and the outer search
                                                        // goes on.
                                                        if (productItem["images"] != null && productItem["images"].HasValues)
                                                        {
                                                            break1 = true;
                                                            //Remove all images of the product
                                                            foreach (JToken fieldImage in productItem["images"])
                                                            {
                                                                string imageName = fieldImage["name"].ToString();

                                                                //Remove the image from the update directory if it exists
                                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                                {
                                                                    System.IO.File.Delete(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                                if (break1)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        if (break1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("news")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For news module we have a "news" array so we need to find that
                                    JToken fieldNews = jToken.First["news"];
                                    if (jToken != null && fieldNews != null && fieldNews.Count() > 0)
                                    {
                                        bool break1 = false;
                                        foreach (JToken newsItem in fieldNews)
                                        {
                                            //If we found the news we need to delete the images
                                            if (newsItem != null && newsItem["id"] != null && newsItem["id"].ToString().Equals(itemId))
                                            {                                            
                                                break1 = true;
                                                if (newsItem["images"] != null && newsItem["images"].HasValues)
                                                {
                                                    //Remove all images of the news
                                                    foreach (JToken fieldImage in newsItem["images"])
                                                    {
                                                        string imageName = fieldImage["name"].ToString();

                                                        //Remove the image from the update directory if it exists
                                                        if (isImageFileName(imageName) && System.IO.File.Exists(Constants.NEWS_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                        {
                                                            System.IO.File.Delete(Constants.NEWS_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        if (break1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            //Events Module
                            else if (moduleType.Equals("events")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For events we have an "events" array so we need to find that
                                    JToken fieldEvents = jToken.First["events"];
                                    if (jToken != null && fieldEvents != null && fieldEvents.Count() > 0)
                                    {
                                        bool break1 = false;
                                        foreach (JToken eventsItem in fieldEvents)
                                        {
                                            //If we found the event we need to delete the images
                                            if (eventsItem != null && eventsItem["id"] != null && eventsItem["id"].ToString().Equals(itemId))
                                            {
                                                break1 = true;
                                                if (eventsItem["images"] != null && eventsItem["images"].HasValues)
                                                {
                                                    //Remove all images of the event
                                                    foreach (JToken fieldImage in eventsItem["images"])
                                                    {
                                                        string imageName = fieldImage["name"].ToString();

                                                        //Remove the image from the update directory if it exists
                                                        if (isImageFileName(imageName) && System.IO.File.Exists(Constants.EVENTS_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                        {
                                                            System.IO.File.Delete(Constants.EVENTS_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        if (break1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            //Pictures Module
                            else if (moduleType.Equals("photos")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                bool break1 = false;
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For photo module we have an "images" (array-size fixed to 1) required field
                                    JToken fieldImages = jToken.First["images"];
                                    if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                    {
                                        foreach (JToken fieldImage in fieldImages)
                                        {
                                            // Photo items are single images, so the item id is
                                            // compared with the image entry's own id.
                                            if (fieldImage != null && fieldImage["id"] != null && fieldImage["id"].ToString().Equals(itemId))
                                            {
                                                break1 = true;
                                                string imageName = fieldImage["name"].ToString();

                                                //Remove the image from the update directory if it exists
                                                if (isImageFileName(imageName) && System.IO.File.Exists(Constants.PHOTO_MODULE_UPDATE_IMG_PATH + "/" + imageName))
                                                {
                                                    System.IO.File.Delete(Constants.PHOTO_MODULE_UPDATE_IMG_PATH + "/" + imageName);
                                                }
                                                break;
                                            }
                                        }
                                        if (break1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }

                //Save the new changes to update file if there was any changes (there should be)
                string jsonFile = jObject.ToString();
                // The parsed object is not changed above, so this writes the same content back in
                // re-serialized form; the final write after the update loop replaces this file
                // anyway.
                System.IO.File.WriteAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP, jsonFile);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Manages the image listing for a item by checking which images where added and which ones's need removal (for single item)
        /// </summary>
        /// <param name="updateModuleId">Module identifier.</param>
        /// <param name="updateObject">Update object.</param>
        private void managePicturesForSingleItem(string updateModuleId, JObject updateObject, string updateModuleType, string itemId)
        {
            // Same download and removal procedure as managePicturesForSingleModule, but both lists
            // are scoped to one item: the update's images come from
            // getPicturesNameFromUpdateForItem and the old item's images from getItemPictures on
            // the staging content.
            try
            {
                //Read from json update all the images names
                List<ImageInfo> updateImages = getPicturesNameFromUpdateForItem(updateObject, updateModuleType).Where(img => isImageFileName(img.ImageName)).ToList();

                //Read current json for the modules content to find the item that we update and extract all the images names
                List<ImageInfo> moduleImages = getItemPictures(updateModuleId, itemId, true).Where(img => isImageFileName(img.ImageName)).ToList();

                List<ImageInfo> imagesToDownload;
                List<ImageInfo> imagesToRemove;
                // Existence is still checked for the module, not the item, so a new item in an
                // existing module is compared with an empty old list: all its images are
                // downloaded and none removed.
                if (moduleExists(updateModuleId))
                {
                    //We set all update images names not exists in module images to download
                    //if the module is new then all images will be marked for download
                    imagesToDownload = updateImages.Where(l2 => !moduleImages.Any(l1 => l1.ImageName == l2.ImageName)).ToList();

                    //If the module exist we set for removal all the images that are on phone but
                    //are not in list with images to download names(images to remain on phone)
                    imagesToRemove = moduleImages.Where(l2 => !updateImages.Any(l1 => l1.ImageName == l2.ImageName)).ToList();
                }
                else
                {
                    imagesToDownload = updateImages;
                    imagesToRemove = null;
                }

                //Module type (different ones)
                string picturesModulePath = string.Empty;
                switch (updateModuleType)
                {
                    case "page":
                        picturesModulePath = Constants.PAGE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "home-page":
                        picturesModulePath = Constants.HOME_PAGE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "news":
                        picturesModulePath = Constants.NEWS_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "events":
                        picturesModulePath = Constants.EVENTS_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "photos":
                        picturesModulePath = Constants.PHOTO_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "simple-catalog":
                        picturesModulePath = Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH;
                        break;
                    case "order-catalog":
                        picturesModulePath = Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH;
                        break;
                    default:
                        break;
                }

                //Process images that need to download
                if (!string.IsNullOrEmpty(picturesModulePath) && imagesToDownload != null && imagesToDownload.Count > 0)
                {
                    ManualResetEvent resetEvent = new ManualResetEvent(false);
                    Exception downloadError = null;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(
                        state =>
                        {
                            foreach (ImageInfo img in imagesToDownload)
                            {
                                try
                                {
                                    //Check if we do not have already the image
                                    if (!System.IO.File.Exists(picturesModulePath + "/" + img.ImageName))
                                    {
                                        string picServiceUrl = ContentManager.apiConfig.BaseUrl + img.ImagePath + Uri.EscapeUriString(img.ImageName);
                                        //Download image from API
                                        Utils.downloadFileFromWeb(picServiceUrl, picturesModulePath + "/" + img.ImageName);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // Thrown again on the waiting thread, where the caller can handle it.
                                    downloadError = exc;
                                    resetEvent.Set();
                                    return;
                                }
                            }
                            resetEvent.Set();
                        }));
                    resetEvent.WaitOne();
                    if (downloadError != null)
                        throw downloadError;
                }

                //Process images that need to remove
                if (!string.IsNullOrEmpty(picturesModulePath) && imagesToRemove != null && imagesToRemove.Count > 0)
                {
                    foreach (ImageInfo img in imagesToRemove)
                    {
                        //Remove the image if it exists
                        if (System.IO.File.Exists(picturesModulePath + "/" + img.ImageName))
                        {
                            System.IO.File.Delete(picturesModulePath + "/" + img.ImageName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the pictures name from update for item.
        /// </summary>
        /// <returns>The pictures name from update for item.</returns>
        /// <param name="updateObject">Update object.</param>
        /// <param name="updateModuleType">Update module type.</param>
        private List<ImageInfo> getPicturesNameFromUpdateForItem(JObject updateObject, string updateModuleType)
        {
            // Like the module variant for home-page, page, news, events and photos; simple-catalog
            // and order-catalog item updates instead read a flat images array from content.data.
            // Any other type returns an empty list.
            List<ImageInfo> list = new List<ImageInfo>();
            try
            {
                //Home Page Module
                if (updateModuleType.Equals("home-page"))
                {
                    if (updateObject["content"]["data"] != null)
                    {
                        //Get fields content database
                        JEnumerable<JToken> jEnumerable = updateObject["content"]["data"].Children();
                        if (jEnumerable.Count() > 0)
                        {
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For home page module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        //Read the image name and path
                                        string imageName = fieldImage["name"].ToString();
                                        string imagePath = fieldImage["path"].ToString();

                                        list.Add(new ImageInfo()
                                        {
                                            ImageName = imageName,
                                            ImagePath = imagePath
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                //Page Module (about us)
                else if (updateModuleType.Equals("page"))
                {
                    if (updateObject["content"]["data"] != null)
                    {
                        //Get fields content database
                        JEnumerable<JToken> jEnumerable = updateObject["content"]["data"].Children();
                        if (jEnumerable.Count() > 0)
                        {
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For about us module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        //Read the image name and path
                                        string imageName = fieldImage["name"].ToString();
                                        string imagePath = fieldImage["path"].ToString();

                                        list.Add(new ImageInfo()
                                        {
                                            ImageName = imageName,
                                            ImagePath = imagePath
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                else if (updateModuleType.Equals("news") || updateModuleType.Equals("events"))
                {
                    //The update data has an "images" array
                    if (updateObject["content"]["data"] != null && updateObject["content"]["data"]["images"] != null)
                    {
                        foreach (JToken fieldImage in updateObject["content"]["data"]["images"])
                        {
                            //Read the image name and path
                            string imageName = fieldImage["name"].ToString();
                            string imagePath = fieldImage["path"].ToString();

                            list.Add(new ImageInfo()
                            {
                                ImageName = imageName,
                                ImagePath = imagePath
                            });
                        }
                    }
                }
                else if (updateModuleType.Equals("photos"))
                {
                    //For photo module we have an "images" (array-size fixed to 1) required field
                    if (updateObject["content"]["data"] != null && updateObject["content"]["data"]["name"] != null && updateObject["content"]["data"]["path"] != null)
                    {
                        string imageName = updateObject["content"]["data"]["name"].ToString();
                        string imagePath = updateObject["content"]["data"]["path"].ToString();

                        list.Add(new ImageInfo()
                        {
                            ImageName = imageName,
                            ImagePath = imagePath
                        });
                    }
                }
                else if (updateModuleType.Equals("simple-catalog") || updateModuleType.Equals("order-catalog"))
                {
                    // Both catalog types share this layout, so one branch serves them.
                    if (updateObject["content"]["data"] != null && updateObject["content"]["data"]["images"] != null)
                    {
                        foreach (JToken fieldImage in updateObject["content"]["data"]["images"])
                        {
                            string imageName = fieldImage["name"].ToString();
                            string imagePath = fieldImage["path"].ToString();

                            list.Add(new ImageInfo()
                            {
                                ImageName = imageName,
                                ImagePath = imagePath
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }
        /// <summary>
        /// Gets the list of images of a module item
        /// </summary>
        /// <returns>The module image list.</returns>
        /// <param name="moduleId">Module identifier.</param>
        /// <param name="itemId">Item identifier.</param>
        /// <param name="forUpdate">If set to <c>true</c> for update.</param>
        private List<ImageInfo> getItemPictures(string moduleId, string itemId, bool forUpdate)
        {
            // Reads one item's images from the staging or live content: news entries and simple-
            // or order-catalog products are found by id. Other module types add nothing, so the
            // list comes back empty for them.
            List<ImageInfo> listImages = new List<ImageInfo>();

            try
            {
                string json;
                if (forUpdate)
                {
                    json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE_BACK_UP);
                }
                else
                {
                    json = System.IO.File.ReadAllText(Constants.APP_CONTENT_JSON_FILE);
                }

                JObject jObject = null;
                if (!string.IsNullOrEmpty(json))
                {
                    jObject = JObject.Parse(json);
                }

                if (jObject != null && jObject["client_modules"] != null)
                {
                    foreach (JObject moduleContent in jObject["client_modules"])
                    {
                        if (moduleContent != null && moduleContent["id"] != null && moduleContent["id"].ToString().Equals(moduleId)
                            && moduleContent["type"] != null)
                        {
                            string moduleType = moduleContent["type"].ToString().ToLower();

                            //News Module
                            if (moduleType.Equals("news")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                if (!Directory.Exists(Constants.NEWS_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.NEWS_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.NEWS_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.NEWS_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //For news module we have a "news" array so we need to find that
                                    if (jToken != null && jToken.Count() > 0)
                                    {
                                        JEnumerable<JToken> jEnumerable2 = jToken.First["news"].Children();
                                        if (jEnumerable2.Count() > 0)
                                        {
                                            foreach (JToken jToken2 in jEnumerable2)
                                            {
                                                // The first matching news entry ends the search
                                                // within this child, but the remaining children of
                                                // fields_content are still scanned.
                                                if (jToken2 != null && jToken2["id"] != null && jToken2["id"].ToString().Equals(itemId))
                                                {
                                                    if (jToken2["images"] != null && jToken2["images"].HasValues)
                                                    {
                                                        foreach (JToken fieldImage in jToken2["images"])
                                                        {
                                                            //Read the image name and path
                                                            imageName = fieldImage["name"].ToString();
                                                            imagePath = fieldImage["path"].ToString();

                                                            listImages.Add(new ImageInfo()
                                                            {
                                                                ImageName = imageName,
                                                                ImagePath = imagePath
                                                            });
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //Events Module
                            else if (moduleType.Equals("events")
                                        && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                if (!Directory.Exists(Constants.EVENTS_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.EVENTS_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.EVENTS_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.EVENTS_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            }
                            else if (moduleType.Equals("simple-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];

                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken product in fieldIProducts)
                                        {
                                            if (product != null)
                                            {
                                                foreach (JToken productItem in product.First)
                                                {
                                                    //If we found the product with images we read them
                                                    if (productItem != null && productItem["id"].ToString().Equals(itemId)
                                                        && productItem["images"] != null && productItem["images"].HasValues)
                                                    {
                                                        foreach (JToken fieldImage in productItem["images"])
                                                        {
                                                            string imageId = fieldImage["id"].ToString();

                                                            //Read the image name and path
                                                            imageName = fieldImage["name"].ToString();
                                                            imagePath = fieldImage["path"].ToString();

                                                            listImages.Add(new ImageInfo()
                                                            {
                                                                ImageName = imageName,
                                                                ImagePath = imagePath
                                                            });
                                                        }
                                                        // A product counts as found only with this id and a
                                                        // non-empty images array; this break leaves the
                                                        // product-item loop only, so outer loops keep
                                                        // scanning.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (moduleType.Equals("order-catalog")
                                && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                            {
                                //Response values
                                string imageName, imagePath;

                                if (!Directory.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.ORDER_CATALOG_SIMPLE_MODULE_UPDATE_IMG_PATH);
                                }

                                if (!Directory.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH))
                                {
                                    Directory.CreateDirectory(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH);
                                }

                                //Get fields content database
                                JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                                foreach (JToken jToken in jEnumerable)
                                {
                                    //We have products list - can contain images
                                    JToken fieldIProducts = jToken.First["products"];

                                    if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                    {
                                        foreach (JToken product in fieldIProducts)
                                        {
                                            if (product != null)
                                            {
                                                foreach (JToken productItem in product.First)
                                                {
                                                    //If we found the product with images we read them
                                                    if (productItem != null && productItem["id"].ToString().Equals(itemId)
                                                        && productItem["images"] != null && productItem["images"].HasValues)
                                                    {
                                                        foreach (JToken fieldImage in productItem["images"])
                                                        {
                                                            string imageId = fieldImage["id"].ToString();

                                                            //Read the image name and path
                                                            imageName = fieldImage["name"].ToString();
                                                            imagePath = fieldImage["path"].ToString();

                                                            listImages.Add(new ImageInfo()
                                                            {
                                                                ImageName = imageName,
                                                                ImagePath = imagePath
                                                            });
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return listImages;
        }

        #endregion

        /// <summary>
        /// Notifies the update successfully done.
        /// </summary>
        /// <param name="lastUpdateId">Last update identifier.</param>
        private void notifyUpdateSuccessfullyDone(string lastUpdateId)
        {
            try
            {
                // Reports the reached id to the user record as a quoted string,
                // {"lastUpdate":"42"} for id 42, and then advances UpdateID locally. Without a
                // user id neither happens, so the next check asks again from the old UpdateID. The
                // backing field read here was created earlier in the same run by
                // getUpdatesFromWebServices.
                if (!String.IsNullOrEmpty(contentValues.UserId))
                {
                    string jsonRequestData = "{\"lastUpdate\":\"" + lastUpdateId + "\"}";
                    JObject jObject = WebService.updateUser(contentValues.UserId, jsonRequestData);

                    this.contentValues.UpdateID = lastUpdateId;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Client Settings

        /// <summary>
        /// Load client settings data from server
        /// </summary>
        public void loadClientSettingsData()
        {
            try
            {
                // Always refetches, unlike GetApplicationContent, while a null reply keeps the
                // settings already held.
                JObject jsonClientSettingsData = WebService.getClientSettings(apiConfig.ClientId);
                if (jsonClientSettingsData != null)
                {
                    ContentValues.ClientSettingsJsonObject = jsonClientSettingsData;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Downloads the images of all modules
        /// </summary>
        /// <param name="jsObject">Js object.</param>
        private void saveSliderImages(JObject jsObject, IProgress<DownloadProgress> progressReporter)
        {
            try
            {
                // The progress total is the count of "resources/images/" in the serialized JSON
                // minus one, and the counter starts at 1 and rises after each actual download:
                // with five occurrences the first download reports 2 of 4. Images already on disk
                // or rejected by isImageFileName do not advance it.
                int totalImages = Utils.countStringOccurrences(jsObject.ToString(), "resources/images/") - 1;
                int receivedImages = 1;
                // Images go straight to the live folders, not the update tree, and module types
                // are matched exactly here without lower-casing.
                if (jsObject != null && jsObject["client_modules"] != null && jsObject["client_modules"].Count() > 0)
                {
                    if (!Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                        Directory.CreateDirectory(Constants.IMAGES_DIRECTORY_PATH);

                    // Modules are handled in order and images one at a time: each image gets its
                    // own pool work item, and this thread waits for it before moving on.
                    foreach (JToken moduleContent in jsObject["client_modules"])
                    {
                        //Home Page Module
                        if (moduleContent["type"].ToString().Equals("home-page") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.HOME_PAGE_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.HOME_PAGE_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For home page module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        if (fieldImage != null)
                                        {
                                            string imageId = fieldImage["id"].ToString();

                                            //Read the image name and path
                                            string imageName = fieldImage["name"].ToString();
                                            string imagePath = fieldImage["path"].ToString();

                                            Console.WriteLine(Constants.HOME_PAGE_MODULE_IMG_PATH + "/" + imageName);

                                            //Download the image on a worker thread and wait for it
                                            ManualResetEvent resetEvent = new ManualResetEvent(false);
                                            Exception downloadError = null;
                                            // The counter is changed inside the work item, but
                                            // because this thread waits on the event before
                                            // queuing the next one, only one work item touches it
                                            // at a time.
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                state =>
                                                {
                                                    try
                                                    {
                                                        //Check if we do not have already the image
                                                        if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.HOME_PAGE_MODULE_IMG_PATH + "/" + imageName))
                                                        {
                                                            string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                            //Download image from API
                                                            Utils.downloadFileFromWeb(picServiceUrl, Constants.HOME_PAGE_MODULE_IMG_PATH + "/" + imageName);
                                                            // Progress is reported from the pool thread, so an
                                                            // IProgress created on a UI thread decides where its
                                                            // handler runs.
                                                            receivedImages = receivedImages + 1;
                                                            if (progressReporter != null)
                                                            {
                                                                DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                progressReporter.Report(dp);
                                                            }
                                                        }
                                                        resetEvent.Set();
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        // Thrown again on the waiting thread, where the caller can handle it.
                                                        downloadError = exc;
                                                        resetEvent.Set();
                                                    }
                                                }));
                                            // Any stored error is rethrown here and stops the
                                            // whole download pass; images saved before it remain
                                            // on disk and are skipped on the next pass.
                                            resetEvent.WaitOne();
                                            if (downloadError != null)
                                                throw downloadError;
                                            Console.WriteLine(" ");
                                        }
                                    }
                                }
                            }
                        }
                        //Page Module (about us)
                        else if (moduleContent["type"].ToString().Equals("page") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.PAGE_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.PAGE_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For about us module we not have a required "images" field but there might be "images" array so we check for that
                                JToken fieldImages = jToken.First["images"];
                                if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        if (fieldImage != null)
                                        {
                                            string imageId = fieldImage["id"].ToString();

                                            //Read the image name and path
                                            string imageName = fieldImage["name"].ToString();
                                            string imagePath = fieldImage["path"].ToString();

                                            Console.WriteLine(Constants.PAGE_MODULE_IMG_PATH + "/" + imageName);
                                            //Download the image on a worker thread and wait for it
                                            ManualResetEvent resetEvent = new ManualResetEvent(false);
                                            Exception downloadError = null;
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                state =>
                                                {
                                                    try
                                                    {
                                                        //Check if we do not have already the image
                                                        if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.PAGE_MODULE_IMG_PATH + "/" + imageName))
                                                        {
                                                            string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                            //Download image from API
                                                            Utils.downloadFileFromWeb(picServiceUrl, Constants.PAGE_MODULE_IMG_PATH + "/" + imageName);
                                                            receivedImages = receivedImages + 1;
                                                            if (progressReporter != null)
                                                            {
                                                                DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                progressReporter.Report(dp);
                                                            }
                                                        }
                                                        resetEvent.Set();
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        // Thrown again on the waiting thread, where the caller can handle it.
                                                        downloadError = exc;
                                                        resetEvent.Set();
                                                    }
                                                }));
                                            resetEvent.WaitOne();
                                            if (downloadError != null)
                                                throw downloadError;
                                            Console.WriteLine(" ");
                                        }
                                    }
                                }
                            }
                        }
                        //Product List Module (cataloc)
                        else if (moduleContent["type"].ToString().Equals("simple-catalog") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //We have categories list - can contain images
                                JToken fieldIProducts = jToken.First["categories"];
                                if (jToken != null && fieldIProducts != null && fieldIProducts.Count() > 0)
                                {
                                    foreach (JToken product in fieldIProducts)
                                    {
                                        //If we have categories images (if they are not marked as deleted of course)
                                        if (product != null && product.First["image"] != null && product.First["image"].HasValues)
                                        {
                                            //Read the image name and path
                                            string imageName = product.First["image"]["name"].ToString();
                                            string imagePath = product.First["image"]["path"].ToString();

                                            Console.WriteLine(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);

                                            //Download the image on a worker thread and wait for it
                                            ManualResetEvent resetEvent = new ManualResetEvent(false);
                                            Exception downloadError = null;
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                state =>
                                                {
                                                    try
                                                    {
                                                        //Check if we do not have already the image
                                                        if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName))
                                                        {
                                                            string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                            //Download image from API
                                                            Utils.downloadFileFromWeb(picServiceUrl, Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);
                                                            receivedImages = receivedImages + 1;
                                                            if (progressReporter != null)
                                                            {
                                                                DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                progressReporter.Report(dp);
                                                            }
                                                        }
                                                        resetEvent.Set();
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        // Thrown again on the waiting thread, where the caller can handle it.
                                                        downloadError = exc;
                                                        resetEvent.Set();
                                                    }
                                                }));
                                            resetEvent.WaitOne();
                                            if (downloadError != null)
                                                throw downloadError;
                                            Console.WriteLine(" ");
                                        }
                                    }
                                }

				                //Get the products list and save images
                                JToken fieldIProducts2 = jToken.First["products"];
                                // Products are read within the same child of fields_content as the
                                // categories above, after all category images have been handled.
                                if (jToken != null && fieldIProducts2 != null && fieldIProducts2.Count() > 0)
                                {
                                    foreach (JToken product in fieldIProducts2)
                                    {
                                        if (product != null)
                                        {
					                        foreach (JToken productItem in product.First)
                                            {
                                                if (productItem != null && productItem["images"] != null
                                                    && productItem["images"].HasValues)
                                                {
                                                    foreach (JToken fieldImage in productItem["images"])
                                                    {
                                                        //Read the image name and path
                                                        string imageName = fieldImage["name"].ToString();
                                                        string imagePath = fieldImage["path"].ToString();

                                                        Console.WriteLine(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);

                                                        //Download the image on a worker thread and wait for it
                                                        ManualResetEvent resetEvent = new ManualResetEvent(false);
                                                        Exception downloadError = null;
                                                        ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                            state =>
                                                            {
                                                                try
                                                                {
                                                                    //Check if we do not have already the image
                                                                    if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName))
                                                                    {
                                                                        string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                                        //Download image from API
                                                                        Utils.downloadFileFromWeb(picServiceUrl, Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);
                                                                        receivedImages = receivedImages + 1;
                                                                        if (progressReporter != null)
                                                                        {
                                                                            DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                            progressReporter.Report(dp);
                                                                        }
                                                                    }
                                                                    resetEvent.Set();
                                                                }
                                                                catch (Exception exc)
                                                                {
                                                                    // Thrown again on the waiting thread, where the caller can handle it.
                                                                    downloadError = exc;
                                                                    resetEvent.Set();
                                                                }
                                                            }));
                                                        resetEvent.WaitOne();
                                                        if (downloadError != null)
                                                            throw downloadError;
                                                        Console.WriteLine(" ");
                                                    }
                                                }
					                        }
                                        }
                                    }
                                }
                            }
                        }
                        else if (moduleContent["type"].ToString().Equals("order-catalog") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            // Order-catalog modules have no category images here, only the product
                            // items' images arrays.
                            foreach (JToken jToken in jEnumerable)
                            {
                                //Get the products list and save images
                                JToken fieldIProducts2 = jToken.First["products"];
                                if (jToken != null && fieldIProducts2 != null && fieldIProducts2.Count() > 0)
                                {
                                    foreach (JToken product in fieldIProducts2)
                                    {
                                        if (product != null)
                                        {
                                            foreach (JToken productItem in product.First)
                                            {
                                                if (productItem != null && productItem["images"] != null
                                                    && productItem["images"].HasValues)
                                                {
                                                    foreach (JToken fieldImage in productItem["images"])
                                                    {
                                                        //Read the image name and path
                                                        string imageName = fieldImage["name"].ToString();
                                                        string imagePath = fieldImage["path"].ToString();

                                                        Console.WriteLine(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);

                                                        //Download the image on a worker thread and wait for it
                                                        ManualResetEvent resetEvent = new ManualResetEvent(false);
                                                        Exception downloadError = null;
                                                        ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                            state =>
                                                            {
                                                                try
                                                                {
                                                                    //Check if we do not have already the image
                                                                    if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName))
                                                                    {
                                                                        string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                                        //Download image from API
                                                                        Utils.downloadFileFromWeb(picServiceUrl, Constants.ORDER_CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName);
                                                                        receivedImages = receivedImages + 1;
                                                                        if (progressReporter != null)
                                                                        {
                                                                            DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                            progressReporter.Report(dp);
                                                                        }
                                                                    }
                                                                    resetEvent.Set();
                                                                }
                                                                catch (Exception exc)
                                                                {
                                                                    // Thrown again on the waiting thread, where the caller can handle it.
                                                                    downloadError = exc;
                                                                    resetEvent.Set();
                                                                }
                                                            }));
                                                        resetEvent.WaitOne();
                                                        if (downloadError != null)
                                                            throw downloadError;
                                                        Console.WriteLine(" ");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Newsletter Module
                        else if (moduleContent["type"].ToString().Equals("news") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.NEWS_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.NEWS_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For news module we have a "news" array so we need to find that
                                JToken fieldNews = jToken.First["news"];
                                // News modules keep images per news entry, so each entry with a
                                // non-empty images array contributes all of its files.
                                if (jToken != null && fieldNews != null && fieldNews.Count() > 0)
                                {
                                    foreach (JToken newsItem in fieldNews)
                                    {
                                        if (newsItem != null && newsItem["images"] != null && newsItem["images"].HasValues)
                                        {
                                            foreach (JToken fieldImage in newsItem["images"])
                                            {
                                                //Read the image name and path
                                                string imageName = fieldImage["name"].ToString();
                                                string imagePath = fieldImage["path"].ToString();

                                                Console.WriteLine(Constants.NEWS_MODULE_IMG_PATH + "/" + imageName);

                                                //Download the image on a worker thread and wait for it
                                                ManualResetEvent resetEvent = new ManualResetEvent(false);
                                                Exception downloadError = null;
                                                ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                    state =>
                                                    {
                                                        try
                                                        {
                                                            //Check if we do not have already the image
                                                            if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.NEWS_MODULE_IMG_PATH + "/" + imageName))
                                                            {
                                                                string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                                //Download image from API
                                                                Utils.downloadFileFromWeb(picServiceUrl, Constants.NEWS_MODULE_IMG_PATH + "/" + imageName);
                                                                receivedImages = receivedImages + 1;
                                                                if (progressReporter != null)
                                                                {
                                                                    DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                    progressReporter.Report(dp);
                                                                }
                                                            }
                                                            resetEvent.Set();
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            // Thrown again on the waiting thread, where the caller can handle it.
                                                            downloadError = exc;
                                                            resetEvent.Set();
                                                        }
                                                    }));
                                                resetEvent.WaitOne();
                                                if (downloadError != null)
                                                    throw downloadError;
                                                Console.WriteLine(" ");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Events Module
                        else if (moduleContent["type"].ToString().Equals("events") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.EVENTS_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.EVENTS_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For events module we have a "events" array so we need to find that
                                JToken fieldNews = jToken.First["events"];
                                if (jToken != null && fieldNews != null && fieldNews.Count() > 0)
                                {
                                    foreach (JToken eventItem in fieldNews)
                                    {
                                        if (eventItem != null && eventItem["images"] != null && eventItem["images"].HasValues)
                                        {
                                            foreach (JToken fieldImage in eventItem["images"])
                                            {
                                                //Read the image name and path
                                                string imageName = fieldImage["name"].ToString();
                                                string imagePath = fieldImage["path"].ToString();

                                                Console.WriteLine(Constants.EVENTS_MODULE_IMG_PATH + "/" + imageName);

                                                //Download the image on a worker thread and wait for it
                                                ManualResetEvent resetEvent = new ManualResetEvent(false);
                                                Exception downloadError = null;
                                                ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                    state =>
                                                    {
                                                        try
                                                        {
                                                            //Check if we do not have already the image
                                                            if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.EVENTS_MODULE_IMG_PATH + "/" + imageName))
                                                            {
                                                                string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                                //Download image from API
                                                                Utils.downloadFileFromWeb(picServiceUrl, Constants.EVENTS_MODULE_IMG_PATH + "/" + imageName);
                                                                receivedImages = receivedImages + 1;
                                                                if (progressReporter != null)
                                                                {
                                                                    DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                    progressReporter.Report(dp);
                                                                }
                                                            }
                                                            resetEvent.Set();
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            // Thrown again on the waiting thread, where the caller can handle it.
                                                            downloadError = exc;
                                                            resetEvent.Set();
                                                        }
                                                    }));
                                                resetEvent.WaitOne();
                                                if (downloadError != null)
                                                    throw downloadError;
                                                Console.WriteLine(" ");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Photo Album Module
                        else if (moduleContent["type"].ToString().Equals("photos") && moduleContent["fields_content"] != null && moduleContent["fields_content"].HasValues)
                        {
                            if (!Directory.Exists(Constants.PHOTO_MODULE_IMG_PATH))
                                Directory.CreateDirectory(Constants.PHOTO_MODULE_IMG_PATH);

                            //Get fields content database
                            JEnumerable<JToken> jEnumerable = moduleContent["fields_content"].Children();
                            foreach (JToken jToken in jEnumerable)
                            {
                                //For photo module we have an "images" (array-size fixed to 1) required field
                                JToken fieldImages = jToken.First["images"];
                                // Photo modules list their images directly on each child's value,
                                // one download per image entry.
                                if (jToken != null && fieldImages != null && fieldImages.Count() > 0)
                                {
                                    foreach (JToken fieldImage in fieldImages)
                                    {
                                        if (fieldImage != null)
                                        {
                                            //Read the image name and path
                                            string imageName = fieldImage["name"].ToString();
                                            string imagePath = fieldImage["path"].ToString();

                                            Console.WriteLine(Constants.PHOTO_MODULE_IMG_PATH + "/" + imageName);

                                            //Download the image on a worker thread and wait for it
                                            ManualResetEvent resetEvent = new ManualResetEvent(false);
                                            Exception downloadError = null;
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(
                                                state =>
                                                {
                                                    try
                                                    {
                                                        //Check if we do not have already the image
                                                        if (isImageFileName(imageName) && !System.IO.File.Exists(Constants.PHOTO_MODULE_IMG_PATH + "/" + imageName))
                                                        {
                                                            string picServiceUrl = ContentManager.apiConfig.BaseUrl + imagePath + Uri.EscapeUriString(imageName);
                                                            //Download image from API
                                                            Utils.downloadFileFromWeb(picServiceUrl, Constants.PHOTO_MODULE_IMG_PATH + "/" + imageName);
                                                            receivedImages = receivedImages + 1;
                                                            if (progressReporter != null)
                                                            {
                                                                DownloadProgress dp = new DownloadProgress(receivedImages, totalImages);
                                                                progressReporter.Report(dp);
                                                            }
                                                        }
                                                        resetEvent.Set();
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        // Thrown again on the waiting thread, where the caller can handle it.
                                                        downloadError = exc;
                                                        resetEvent.Set();
                                                    }
                                                }));
                                            resetEvent.WaitOne();
                                            if (downloadError != null)
                                                throw downloadError;
                                            Console.WriteLine(" ");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void finalizeContentUpdate()
        {
            try
            {
                // Moves each staged file over its live one when the staging copy exists. Clearing
                // InstallLaterTime at the end stops checkIfTimerNeedsToResume from restarting the
                // reminder after a completed update.
                if (System.IO.File.Exists(Constants.APP_CONTENT_JSON_FILE_BACK_UP))
                {
                    //If we finalized everything we move the update files to default ones
                    this.ContentValues.JsonObject = null;
                    // File.Move does not overwrite, so the live file is deleted first; nulling
                    // JsonObject makes the next GetApplicationContent fetch modules from the
                    // server instead of keeping the old ones in memory.
                    System.IO.File.Delete(Constants.APP_CONTENT_JSON_FILE);
                    System.IO.File.Move(Constants.APP_CONTENT_JSON_FILE_BACK_UP, Constants.APP_CONTENT_JSON_FILE);
                }

                if (System.IO.File.Exists(Constants.CLIENT_DATA_JSON_FILE_BACK_UP))
                {
                    //If we finalized everything we move the update files to default ones
                    this.ContentValues.ClientSettingsJsonObject = null;
                    System.IO.File.Delete(Constants.CLIENT_DATA_JSON_FILE);
                    System.IO.File.Move(Constants.CLIENT_DATA_JSON_FILE_BACK_UP, Constants.CLIENT_DATA_JSON_FILE);
                }

                // The image tree is swapped only when the update tree holds files according to
                // Utils.getNrOfFiles; an empty update tree leaves the live images as they are.
                if (System.IO.Directory.Exists(Constants.UPDATE_IMAGES_DIRECTORY_PATH) &&
                    Utils.getNrOfFiles(Constants.UPDATE_IMAGES_DIRECTORY_PATH) > 0)
                {
                    //If we finalized everything we move the update files to default ones
                    if (System.IO.Directory.Exists(Constants.IMAGES_DIRECTORY_PATH))
                    {
                        System.IO.Directory.Delete(Constants.IMAGES_DIRECTORY_PATH,true);
                    }
                    // Directory.Move needs a free target, which is why the live tree is deleted
                    // first; the staged tree then becomes the live one in a single rename.
                    System.IO.Directory.Move(Constants.UPDATE_IMAGES_DIRECTORY_PATH, Constants.IMAGES_DIRECTORY_PATH);
                }

                //If everything went well we remove install time from configs
                this.ContentValues.InstallLaterTime = null;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region *** REQUEST AND REPORTING ***
        /// <summary>
        /// Start update by calling web services for req and report
        /// </summary>
        public void startReqAndRepUpdate()
        {
            try
            {
                // DownloadRR stays false for the whole time the background thread works and turns
                // true only after categories and the first page of requests arrive; a failure
                // leaves it false.
                ContentValues.DownloadRR = false;
                Thread thread = new Thread(new ThreadStart(updateRequestAndReport));
                thread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Updates the request and report categories and the first set of requests
        /// </summary>
        private void updateRequestAndReport()
        {
            try
            {
                // Without a request-report entry in the main menu nothing is fetched and
                // DownloadRR stays false. The module id is looked up again inside each of the
                // calls below.
                if (!string.IsNullOrEmpty(CheckRequestReport()))
                {
                    //Download categories
                    getRequestAndReportCategories();

                    //We do not use the update at all for request and reports because of speed, so we just download first set
                    getRequestsFromWebService(0);
                    ContentValues.DownloadRR = true;
                }
            }
            catch (Exception)
            {
                // A failed download leaves DownloadRR false; thrown on this thread it would end the app.
            }
        }

        /// <summary>
        /// Gets the request and report categories.
        /// </summary>
        public void getRequestAndReportCategories()
        {
            try
            {
                // The module id comes from CheckRequestReport; a null reply keeps the categories
                // already held.
                JObject rrCategories = WebService.getRequestAndReportCategories(CheckRequestReport());
                if (rrCategories != null)
                {
                    this.ContentValues.RequestReportCategories = rrCategories;
                }
            }
            catch (Exception ex)
            {
                // A failure clears the stored categories, so GetRequestCategoryId then returns
                // "-1" and GetRequestCategoryTitle an empty string.
                this.ContentValues.RequestReportCategories = null;
                throw ex;
            }
        }

        /// <summary>
        /// Gets the requests from web service.
        /// </summary>
        /// <returns>The requests from web service.</returns>
        public void getRequestsFromWebService(int requestsReportsOffset)
        {
            try
            {
                //Build the request data
                string jsonDataRequest = "{\"user_id\":" + ContentValues.UserId + ",\"type\":\"request\",\"lang\":\"" + ContentValues.SelectedLanguage.ToLower() + "\",\"limit\":" + apiConfig.RequestRoportsLimit.ToString() + ",\"offset\":" + requestsReportsOffset.ToString() + "}";
                // The body takes user_id unquoted and the language lower-cased: user "15",
                // language "EN", limit 10 and offset 0 give
                // {"user_id":15,"type":"request","lang":"en","limit":10,"offset":0}. The reply
                // replaces FirstSetOfRequests whatever the offset, so a later page overwrites the
                // first.
                JObject requests = WebService.getRequestsReports(CheckRequestReport(), jsonDataRequest);
                if (requests != null)
                {
                    ContentValues.FirstSetOfRequests = requests;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the reports from web service.
        /// </summary>
        /// <returns>The reports from web service.</returns>
        public void getReportsFromWebService(int requestsReportsOffset)
        {
            try
            {
                //Build the request data
                string jsonDataRequest = "{\"user_id\":" + ContentValues.UserId + ",\"type\":\"report\",\"lang\":\"" + ContentValues.SelectedLanguage.ToLower() + "\",\"limit\":" + apiConfig.RequestReportAnswersLimit.ToString() + ",\"offset\":" + requestsReportsOffset.ToString() + "}";
                // Built like the requests body but with type report and
                // apiConfig.RequestReportAnswersLimit as the limit; the reply replaces
                // FirstSetOfReports for any offset.
                JObject reports = WebService.getRequestsReports(CheckRequestReport(), jsonDataRequest);
                if (reports != null)
                {
                    ContentValues.FirstSetOfReports = reports;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the request answers from web service.
        /// </summary>
        /// <returns>The request answers from web service.</returns>
        /// <param name="requestReportId">Request or report identifier.</param>
        public List<Request> getRequestReportAnswers(string requestReportId, int answersOffset, RequestReportType type)
        {
            try
            {
                List<Request> requestAnswers = new List<Request>();

                //Build the request data
                string jsonDataRequest = "{\"limit\":" + apiConfig.RequestReportAnswersLimit.ToString() + ",\"offset\":" + answersOffset.ToString() + "}";
                // Pages through answers with the limit from RequestReportAnswersLimit and the
                // given offset: limit 20 and offset 40 send {"limit":20,"offset":40}.
                JObject request = WebService.getRequestsReportsAnswers(requestReportId, jsonDataRequest);
                if (request != null)
                {
                    //Read for usual user requests
                    JToken resultTokens = request["result"];
                    foreach (JToken token in resultTokens)
                    {
                        Request adr = new Request();
                        adr.Id = token["id"].Value<int>();
                        adr.Msg = token["description"].Value<string>();
                        adr.Status = token["status"].Value<string>();
                        adr.GPS = token["gps"].Value<string>();
                        adr.DateAdded = new DateModel();
                        // The date must match yyyy-MM-dd HH:mm:ss exactly under the invariant
                        // culture: "2016-03-14 10:58:39" parses, while a value with fractional
                        // seconds throws FormatException and fails the whole call.
                        adr.DateAdded.Date = DateTime.ParseExact(token["date"]["date"].ToString(), "yyyy-MM-dd HH:mm:ss",
                                                                                CultureInfo.InvariantCulture);
                        adr.DateAdded.TimezoneType = token["date"]["timezone_type"].Value<int>();
                        adr.DateAdded.Timezone = token["date"]["timezone"].Value<string>();
                        // Only the sender "app" marks an answer as coming from the user; any other
                        // value counts as web.
                        adr.Sender = token["sender"].Value<string>().Equals("app") ? Request.SenderType.User : Request.SenderType.Web;
                        adr.Total = token["total"].Value<int>();
                            
                        JToken images = token["images"];
                        if (images != null)
                        {
                            adr.Images = new List<string>();
                            foreach (JToken imageToken in images)
                            {
                                // Images lacking path or name are skipped; each kept one becomes
                                // an absolute URL with its name escaped.
                                if (imageToken["path"]!=null && imageToken["name"] != null)
                                {
                                    adr.Images.Add(ContentManager.apiConfig.BaseUrl + 
                                        imageToken.Value<string>("path") 
                                        + Uri.EscapeUriString(imageToken.Value<string>("name")));
                                }        
                            }
                        }
                        requestAnswers.Add(adr);
                    }
                }
                // An empty list means the server gave no reply or the result held no answers.
                return requestAnswers;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public string CheckRequestReport()
        {
            try
            {
                // Returns the id of the first main_menu entry of type request-report, or an empty
                // string when content is not loaded or has no such entry; the request and report
                // calls use it as the module id.
                if (this.ContentValues.JsonObject != null && this.ContentValues.JsonObject["main_menu"] != null)
                {
                    foreach (JToken token in this.ContentValues.JsonObject["main_menu"])
                    {
                        if (token != null && token["type"] != null && token["type"].ToString().Equals("request-report")
                            && token["id"] != null)
                        {
                            return token["id"].ToString();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return String.Empty;
        }

        private void managePicturesForRequestAndReporting(JObject reqJson, RequestReportType type)
        {
            try
            {
                // A missing reply or answers list leaves the folder untouched.
                if (reqJson==null || reqJson["answers"]==null)
                {
                    return;
                }

                // Local files are named AnswerId-ImageName, so answer 12 with image "a.jpg" is
                // stored as "12-a.jpg". Images whose key has no file are downloaded, and files
                // whose name matches no key are removed.
                List<ReqRepImageInfo> jsonImages = getAllPicturesFromRequestAndReportningJson(reqJson);
                List<string> currentImages = getCurrentRequestAndReportingImages(type);
                //We set all json images names not existing on phone to download
                List<ReqRepImageInfo> imagesToDownload = jsonImages.Where(l2 => 
                  !currentImages.Any(l1 => l1 == l2.AnswerId + "-" + l2.ImageName)).ToList();

                //We set for removal all the images that are on phone but
                //are not in the json images list
                List<string> imagesToRemove = currentImages.Where(l2 => 
                   !jsonImages.Any(l1 => l1.AnswerId + "-" + l1.ImageName == l2)).ToList();

                // Requests and reports keep their images in separate folders chosen by type.
                string imagesPath = string.Empty;
                if (type == RequestReportType.Request)
                {
                    imagesPath = Constants.REQUESTS_MODULE_IMG_PATH;
                }
                else
                {
                    imagesPath = Constants.REPORTS_MODULE_IMG_PATH;

                }
                //Process images that need to download
                if (imagesToDownload != null && imagesToDownload.Count > 0)
                {
                    // Same blocking pattern as the module downloads: one pool thread fetches the
                    // images in order, and the first error stops it and is rethrown here after the
                    // wait.
                    ManualResetEvent resetEvent = new ManualResetEvent(false);
                    Exception downloadError = null;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(
                        state =>
                    {
                        foreach (ReqRepImageInfo img in imagesToDownload)
                        {
                            try
                            {
                                //Check if we do not have already the image
                                if (isImageFileName(img.AnswerId + "-" + img.ImageName) && !System.IO.File.Exists(imagesPath + "/" + img.AnswerId + "-" + img.ImageName))
                                {
                                    string picServiceUrl = ContentManager.apiConfig.BaseUrl + 
                                        img.ImagePath + Uri.EscapeUriString(img.ImageName);
                                    //Download image from API
                                    Utils.downloadFileFromWeb(picServiceUrl, imagesPath + 
                                        "/" + img.AnswerId + "-" + img.ImageName);
                                }
                            }
                            catch (Exception exc)
                            {
                                // Thrown again on the waiting thread, where the caller can handle it.
                                downloadError = exc;
                                resetEvent.Set();
                                return;
                            }
                        }
                        resetEvent.Set();
                    }));
                    resetEvent.WaitOne();
                    if (downloadError != null)
                        throw downloadError;
                }

                //Process images that need to remove
                if (imagesToRemove != null && imagesToRemove.Count > 0)
                {
                    // Removal works from the folder listing, so any file in it that no answer in
                    // this JSON names is deleted, whatever put it there.
                    foreach (string img in imagesToRemove)
                    {
                        //Remove the image if it exists
                        if (System.IO.File.Exists(imagesPath + "/" + img))
                        {
                            System.IO.File.Delete(imagesPath + "/" + img);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private List<ReqRepImageInfo> getAllPicturesFromRequestAndReportningJson(JObject reqJson)
        {
            List<ReqRepImageInfo> list = new List<ReqRepImageInfo>();
            try
            {
                if (reqJson != null && reqJson["answers"] != null)
                {
                    foreach (JToken answer in reqJson["answers"])
                    {
                        // Each answer's first member is expected to be a property whose value's
                        // children are answer objects with an id and an optional images array.
                        JProperty jprop = answer.First as JProperty;
                        JEnumerable<JToken> jEnumerable = jprop.Value.Children();
                        foreach (JToken jToken in jEnumerable)
                        {
                            if (jToken["images"]!=null)
                            {
                                foreach (JObject imgJson in jToken["images"])
                                {
                                    ReqRepImageInfo ri = new ReqRepImageInfo();
                                    // The answer id is copied onto each image so stored names stay
                                    // distinct when different answers use the same image name.
                                    ri.AnswerId = jToken["id"].ToString();
                                    ri.ImagePath = imgJson["path"].ToString();
                                    ri.ImageName = imgJson["name"].ToString();
                                    list.Add(ri);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        private List<string> getCurrentRequestAndReportingImages(RequestReportType type)
        {
            List<string> list = new List<string>();
            try
            {
                string imagesPath = string.Empty;
                if (type == RequestReportType.Request)
                {
                    imagesPath = Constants.REQUESTS_MODULE_IMG_PATH;
                }
                else
                {
                    imagesPath = Constants.REPORTS_MODULE_IMG_PATH;
                }
                if (Directory.Exists(imagesPath))
                {
                    // Names only, without the folder, so they can be compared with the
                    // AnswerId-ImageName keys; a missing folder gives an empty list.
                    string[] files = System.IO.Directory.GetFiles(imagesPath);
                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            FileInfo fi = new FileInfo(file);
                            list.Add(fi.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }
        #endregion

        #region Install update later timer
        /// <summary>
        /// Check if we need to start the data/image timer for updating data for a user
        /// </summary>
        public void checkIfTimerNeedsToResume()
        {
            try
            {
                // A saved InstallLaterTime means a reminder was pending before, so the timer is
                // restarted for the time that is left; finalizeContentUpdate clears the value.
                if (ContentValues.InstallLaterTime !=null)
                {
                    startInstallUpdateLaterTimer();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Starts the install update later timer.
        /// </summary>
        public void startInstallUpdateLaterTimer()
        {
            try
            {
                // The timer is set up on a new thread, so this method returns before the timer
                // exists.
                Thread thread = new Thread(new ThreadStart(
                    () =>
                    {
                        startInstallUpdateLaterTimerCallback();
                    }));
                thread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Stops the install update later timer.
        /// </summary>
        public void stopInstallUpdateLaterTimer()
        {
            try
            {
                lock (installUpdateLaterTimerLock)
                {
                    if (updateContentTimer != null)
                    {
                        // Change(-1, -1) disables further callbacks before disposing, and clearing
                        // the field lets the next start create a new timer.
                        updateContentTimer.Change(-1, -1);
                        updateContentTimer.Dispose();
                        updateContentTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Starts the install update later timer if it is not running.
        /// </summary>
        private void startInstallUpdateLaterTimerCallback()
        {
            try
            {
                lock (installUpdateLaterTimerLock)
                {
                    // An existing timer is kept, so repeated starts do not reset the countdown;
                    // the stop call inside does nothing on this path because the field is null.
                    // With no saved InstallLaterTime, the current time is saved and the full
                    // InstallUpdateLaterSeconds is used.
                    if (updateContentTimer == null)
                    {
                        //First we stop the timer before starting it if it was running
                        stopInstallUpdateLaterTimer();
                        //Start the new timer
                        TimerCallback updateTimerCallback = new TimerCallback(installUpdateReminder);

                        //Seconds until the update reminder is raised
                        long nrOfSecondsUntilReminder = apiConfig.InstallUpdateLaterSeconds;

                        //Check the saved install later time
                        if (!ContentValues.InstallLaterTime.HasValue)
                        {
                            //in this case timer was not init and the user select to install later so we start with seconds from settings
                            ContentValues.InstallLaterTime = DateTime.Now;
                        }
                        else
                        {
                            //if we entered here we have a start date that was saved before or is the one we just set
                            //in case of timer start, we calcualte total seconds from saved date
                            long seconds = (long)(DateTime.Now - ContentValues.InstallLaterTime.Value).TotalSeconds;

                            //If time passed is greater then the set timer we must not have a reminder because it's too late
                            if (seconds > apiConfig.InstallUpdateLaterSeconds)
                            {
                                // With InstallUpdateLaterSeconds 3600 and a time saved 600 seconds
                                // ago, 3000 seconds remain and the due time is 3,000,000 ms; after
                                // 4000 seconds the reminder is due at once. The 100-second period
                                // never repeats, because installUpdateReminder disposes the timer
                                // on its first tick.
                                nrOfSecondsUntilReminder = 0;
                            }
                            else
                            {
                                //this is the second of the current timer left
                                nrOfSecondsUntilReminder = apiConfig.InstallUpdateLaterSeconds - seconds;
                            }
                        }
                        //Start the timer
                        updateContentTimer = new System.Threading.Timer(updateTimerCallback, null, 1000 * nrOfSecondsUntilReminder, 100000);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Callback for install update reminder timer
        /// </summary>
        /// <param name="state">State.</param>
        private void installUpdateReminder(object state)
        {
            // Runs on a timer thread and takes the same lock as start and stop, so a concurrent
            // start cannot create a new timer halfway through this callback.
            lock (installUpdateLaterTimerLock)
            {
                try
                {
                    // The timer is stopped before handlers run, so the reminder fires once and a
                    // handler may start a new timer.
                    stopInstallUpdateLaterTimer();
                    //Check if we have subscriber for our event
                    if (UpdateIsReadyEvent != null)
                    {
                        //Call the method to notify the new update that is ready
                        UpdateIsReadyEvent();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion

        #region USER

        /// <summary>
        /// Gets the content loader agent auth.
        /// </summary>
        /// <returns><c>true</c>, if content loader agent auth was gotten, <c>false</c> otherwise.</returns>
        /// <param name="pin">Pin.</param>
        public bool getContentLoaderAgentAuth(string pin)
        {
            try
            {
                // The pin is sent together with the current user id.
                JObject jObject = WebService.getContentLoaderAgentAuth(pin, ContentValues.UserId);

                if (jObject!=null && jObject["success"]!=null && jObject["data"]!=null && jObject["data"]["sales_agent"] !=null
                    && jObject["data"]["authenticated"]!=null)
                {
                    // The reply's success field only has to be present; the result is true only
                    // when both sales_agent and authenticated are true in data.
                    return jObject["data"].Value<bool>("sales_agent") && jObject["data"].Value<bool>("authenticated");
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the new empty user.
        /// </summary>
        /// <param name="deviceIMEI">Device IME.</param>
        /// <param name="phoneModel">Phone model.</param>
        /// <param name="lang">Language.</param>
        /// <param name="privacyFlag">Privacy flag.</param>
        /// <param name="authPrivacyFlag">Auth privacy flag.</param>
        /// <param name="geoMarketing">Geo marketing.</param>
        /// <param name="pushNotifToken">Push notif token.</param>
        /// <param name="installationDate">Installation date.</param>
        /// <param name="registrationType">Registration type.</param>
        [Obsolete("Use UserService class instead")]
        public void createNewEmptyUser(string deviceIMEI, string phoneModel, string lang, int privacyFlag, int authPrivacyFlag, 
                                       string geoMarketing, string pushNotifToken, string installationDate, string registrationType)
        {
            try
            {
                // Fields are concatenated into JSON as they are: client_id unquoted, the numeric
                // flags quoted as strings, iosToken always empty and the push token sent as
                // androidToken.
                string jsonRequestData = "{\"client_id\":" + apiConfig.ClientId + ",\"imei\":\"" + deviceIMEI + "\",\"phoneModel\":\"" + phoneModel + "\",\"lang\":\"" + lang + "\",\"privacyFlag\":\"" + privacyFlag + "\",\"authPrivacyFlag\":\"" + authPrivacyFlag + "\",\"geoMarketing\":\"" + geoMarketing + "\",\"androidToken\":\"" + pushNotifToken + "\",\"iosToken\":\"\",\"dateInstalled\":\""+installationDate+"\",\"registrationType\":\""+registrationType+"\"}";

                JObject jObject = WebService.createUser(jsonRequestData);

                // A user is stored only when success prints as true, in any case, and userId is
                // present; then the full user record is fetched and cached.
                if (jObject != null && jObject["success"] != null && jObject["success"].ToString().ToLower().Equals("true") && jObject["userId"] != null)
                {
                    string userId = jObject["userId"].ToString();
                    //Save the id in user content values
                    ContentValues.UserId = userId;

                    //Save the user data in ContentValues
                    if (!String.IsNullOrEmpty(ContentValues.UserId))
                    {
                        ContentValues.UserInfoJsonObject = WebService.getUser(ContentValues.UserId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the new user profile.
        /// </summary>
        /// <param name="deviceIMEI">Device IM.</param>
        /// <param name="phoneModel">Phone model.</param>
        /// <param name="lang">Langugae.</param>
        /// <param name="mobileNumber">Mobile number.</param>
        /// <param name="name">Name.</param>
        /// <param name="email">Email.</param>
        /// <param name="address">Address.</param>
        /// <param name="cap">Cap.</param>
        /// <param name="city">City.</param>
        /// <param name="prov">Prov.</param>
        /// <param name="country">Country.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="privacyFlag">Privacy flag.</param>
        /// <param name="authPrivacyFlag">Auth privacy flag.</param>
        /// <param name="pushNotifToken">Push notif token.</param>
        /// <param name="installationDate">Installation date.</param>
        /// <param name="registrationType">Registration type.</param>
        [Obsolete("Use UserService class instead")]
        public void createNewUser(string deviceIMEI, string phoneModel, string lang, string mobileNumber, string name, string email, string address, string cap, string city, string prov, string country, string gender, int privacyFlag, int authPrivacyFlag, string pushNotifToken, string installationDate, string registrationType, int geoMarketingFlag)
        {
            try
            {
                // Same layout as createNewEmptyUser plus the profile fields; geoMarketingFlag is
                // an int here and is sent quoted like the other flags.
                string jsonRequestData = "{\"client_id\":" + apiConfig.ClientId + ",\"imei\":\"" + deviceIMEI + "\",\"phoneModel\":\"" + phoneModel + "\",\"lang\":\"" + lang + "\",\"mobileNumber\":\"" + mobileNumber + "\",\"name\":\"" + name + "\",\"email\":\"" + email + "\",\"address\":\"" + address + "\",\"cap\":\"" + cap + "\",\"city\":\"" + city + "\",\"prov\":\"" + prov + "\",\"country\":\"" + country + "\",\"gender\":\"" + gender + "\",\"privacyFlag\":\"" + privacyFlag + "\",\"authPrivacyFlag\":\"" + authPrivacyFlag + "\",\"geoMarketing\":\"" + geoMarketingFlag + "\",\"androidToken\":\"" + pushNotifToken + "\",\"iosToken\":\"\",\"dateInstalled\":\"" + installationDate + "\",\"registrationType\":\"" + registrationType + "\"}";

                JObject jObject = WebService.createUser(jsonRequestData);

                if (jObject != null && jObject["success"] != null && jObject["success"].ToString().ToLower().Equals("true") && jObject["userId"] != null)
                {
                    string userId = jObject["userId"].ToString();
                    //Save the id in user content values
                    ContentValues.UserId = userId;

                    //Save the user data in ContentValues
                    if (!String.IsNullOrEmpty(ContentValues.UserId))
                    {
                        ContentValues.UserInfoJsonObject = WebService.getUser(ContentValues.UserId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates the user profile.
        /// </summary>
        /// <param name="lang">Language.</param>
        /// <param name="mobileNumber">Mobile number.</param>
        /// <param name="name">Name.</param>
        /// <param name="email">Email.</param>
        /// <param name="address">Address.</param>
        /// <param name="cap">Cap.</param>
        /// <param name="city">City.</param>
        /// <param name="prov">Prov.</param>
        /// <param name="country">Country.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="privacyFlag">Privacy flag.</param>
        /// <param name="authPrivacyFlag">Auth privacy flag.</param>
        /// <param name="pushNotifToken">Push notif token.</param>
        /// <param name="geoMarketingFlag">Geo marketing flag.</param>
        [Obsolete("Use UserService class instead")]
        public void updateUser(string lang, string mobileNumber, string name, string email, string address, string cap, string city, string prov, string country, string gender, int privacyFlag, int authPrivacyFlag, string pushNotifToken, int geoMarketingFlag)
        {
            try
            {
                // Only profile fields and flags are sent, without imei, phone model or install
                // data; the target is the current ContentValues.UserId.
                string jsonRequestData = "{\"client_id\":" + apiConfig.ClientId + ",\"lang\":\"" + lang + "\",\"mobileNumber\":\"" + mobileNumber + "\",\"name\":\"" + name + "\",\"email\":\"" + email + "\",\"address\":\"" + address + "\",\"cap\":\"" + cap + "\",\"city\":\"" + city + "\",\"prov\":\"" + prov + "\",\"country\":\"" + country + "\",\"gender\":\"" + gender + "\",\"privacyFlag\":\"" + privacyFlag + "\",\"authPrivacyFlag\":\"" + authPrivacyFlag + "\",\"geoMarketing\":\"" + geoMarketingFlag + "\",\"androidToken\":\"" + pushNotifToken + "\"}";

                JObject jObject = WebService.updateUser(ContentValues.UserId, jsonRequestData);

                // On success the cached id is replaced with the one the server returns and the
                // user record is fetched again.
                if (jObject != null && jObject["success"] != null && jObject["success"].ToString().ToLower().Equals("true") && jObject["userId"] != null)
                {
                    string userId = jObject["userId"].ToString();
                    //Save the id in user content values
                    ContentValues.UserId = userId;

                    //Save the user data in ContentValues
                    if (!String.IsNullOrEmpty(ContentValues.UserId))
                    {
                        ContentValues.UserInfoJsonObject = WebService.getUser(ContentValues.UserId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region *** Posts, latest comments and more ***
        /// <summary>
        /// Returns the 'page' module id - about us will be used for getting itke comments
        /// </summary>
        /// <returns>The home page module identifier.</returns>
        public int getHomePageModuleId()
        {
            try
            {
                // Returns the id of the first main_menu entry of type page, or -1 when content is
                // not loaded or no such entry exists.
                if (this.ContentValues.JsonObject != null && this.ContentValues.JsonObject["main_menu"] != null)
                {
                    //First we take the menu item
                    foreach (JToken token in this.ContentValues.JsonObject["main_menu"])
                    {
                        if (token != null && token["type"] != null && token["type"].ToString().Equals("page")
                            && token["id"] != null)
                        {
                            string sMenuId = token["id"].ToString();
                            // A non-numeric id leaves TryParse at 0, so "7" returns 7 and "abc"
                            // returns 0.
                            int.TryParse(sMenuId, out int iMenuId);
                            return iMenuId;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return -1;
        }
        /// <summary>
        /// Gets language to use from JToken of all available languages and device language
        /// </summary>
        /// <returns>The language to use.</returns>
        /// <param name="fieldsContentJToken">Fields content J token - available languages.</param>
        /// <param name="deviceLanguage">Device language.</param>
        public string getLanguageToUse(JToken fieldsContentJToken, string deviceLanguage)
        {
            try
            {
                string firstLang = string.Empty;

                // An empty device language skips straight to the stored choice and the fallback.
                if (!string.Empty.Equals(deviceLanguage))
                {
                    //we check for device language
                    if (fieldsContentJToken.HasValues)
                    {
                        //if we found device language we return it to use
                        if(fieldsContentJToken[deviceLanguage] != null)
                        { 
                            return deviceLanguage;
                        }
                        else
                        {
                            //find an available language to use as fall back
                            JEnumerable<JToken> jEnumerableTokens = fieldsContentJToken.Children();
                            // firstLang is overwritten for each child, so it ends up holding the
                            // last property name: for {"it":…,"en":…} it becomes "en".
                            foreach(JToken jToken in jEnumerableTokens)
                            {
                                if (jToken != null)
                                {
                                    JProperty prop = jToken as JProperty;
                                    firstLang = prop.Name;
                                }
                            }
                        }
                    }
                }

                

                //If we have a user language setting we return that language to use
                if (!String.IsNullOrEmpty(ContentValues.SelectedLanguage))
                {
                    // A device language found in the token wins even over this setting. For
                    // {"it":…,"en":…} with SelectedLanguage empty, device "it" gives "it", device
                    // "de" gives "en", and with SelectedLanguage "fr" device "de" gives "fr".
                    return ContentValues.SelectedLanguage;
                }

                //return the fall back language
                return firstLang;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string getImagePathByName(string imageName, ModuleType moduleType)
        {
            // Builds live-folder paths only for Page and SimpleCatalog modules; every other type
            // gets an empty string.
            switch (moduleType)
            {
                case ModuleType.Page:
                    return Constants.PAGE_MODULE_IMG_PATH + "/" + imageName;
                case ModuleType.SimpleCatalog:
                    return Constants.CATALOG_SIMPLE_MODULE_IMG_PATH + "/" + imageName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the latest user comments.
        /// </summary>
        /// <returns>The latest comments.</returns>
        public List<Comment> getItemPosts(ModuleType moduleType, int offset, int itemId)
        {
            try
            {
                List<Comment> comments = new List<Comment>();

                // The module type is sent as the text Utils.getDescription returns for it, and the
                // limit comes from apiConfig.ItemPostLimit.
                string jsonData = "{" + "\"item_id\":"+ itemId.ToString()+ "," +
                                    "\"module_type\":\"" + Utils.getDescription<ModuleType>(moduleType) + "\"," +
                                    "\"limit\":" + apiConfig.ItemPostLimit.ToString() + "," +
                                    "\"offset\":" + offset.ToString() + "}";
                JObject jObject = WebService.getItemPosts(apiConfig.ClientId, jsonData);

                /*
                 * {"posts":[{
                 *          "id":7,
                 *          "product_id":12,
                 *          "comment":"First comment",
                 *          "dateAdded":{
                 *              "date":"2016-03-14 10:58:39.000000","timezone_type":3,"timezone":"Europe\/Bucharest"
                 *              },
                 *          "dateEdited":{"date":"2016-03-14 10:58:39.000000","timezone_type":3,"timezone":"Europe\/Bucharest"},
                 *          "user":"John Doe"}
                 *       ]
                 *  }
                 **/
                if (jObject != null)
                {
                    JToken posts = jObject["posts"];
                    foreach (JToken post in posts)
                    {
                        Comment cmt = new Comment();
                        cmt.Id = post["id"].Value<int>();
                        cmt.ProductId = post["product_id"].Value<string>();
                        cmt.CommentUser = post["comment"].Value<string>();
                        cmt.UserName = post["user"].Value<string>();

                        cmt.DataAdded = new Comment.DataAdd();
                        // Post dates carry six fraction digits, as in the sample reply, so this
                        // format differs from the one used for request answers; a date without
                        // them throws FormatException.
                        cmt.DataAdded.Date = DateTime.ParseExact(post["dateAdded"]["date"].ToString(), "yyyy-MM-dd HH:mm:ss.ffffff",
                                                                                CultureInfo.InvariantCulture);
                        cmt.DataAdded.Timezone_Type = post["dateAdded"]["timezone_type"].Value<string>();
                        cmt.DataAdded.Timezone = post["dateAdded"]["timezone"].Value<string>();

                        cmt.DataEdited = new Comment.DataEdit();
                        cmt.DataEdited.Date = DateTime.ParseExact(post["dateEdited"]["date"].ToString(), "yyyy-MM-dd HH:mm:ss.ffffff",
                                                                                CultureInfo.InvariantCulture);
                        cmt.DataEdited.Timezone_Type = post["dateEdited"]["timezone_type"].Value<string>();
                        cmt.DataEdited.Timezone = post["dateEdited"]["timezone"].Value<string>();
                        comments.Add(cmt);
                    }
                }

                return comments;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds the item post.
        /// </summary>
        /// <returns><c>true</c>, if item post was added, <c>false</c> otherwise.</returns>
        /// <param name="moduleType">Module id.</param>
        /// <param name="comment">Comment.</param>
        /// <param name="itemId">Item id.</param>
        public bool addItemPost(ModuleType moduleType, string comment, int itemId)
        {
            try
            {
                // Only the comment passes through JsonConvert.ToString, which adds the surrounding
                // quotes and escapes quotes and line breaks inside it.
                string jsonData = "{" + "\"item_id\":"+ itemId + "," +
                                    "\"module_type\":\"" + Utils.getDescription<ModuleType>(moduleType) + "\"," +
                                    "\"comment\":" + JsonConvert.ToString(comment) + "}";

                JObject jObject = WebService.addItemPost(this.ContentValues.UserId, jsonData);

                /*
                 * {"success":true}
                 **/
                if (jObject != null)
                {
                    // True only when success prints as true in any case; a missing reply or field
                    // returns false.
                    if (jObject["success"] != null && jObject["success"].ToString().ToLower().Equals("true"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        public void addSimpleOrder(SimpleOrder order)
        {
            try
            {
                // The body is built by hand; the total price uses the invariant culture, so 12.5
                // is written with a dot in any device culture.
                string json = "{";
                //payment method
                json = json + "\"payment_method\":\"" + Utils.getDescription<PaymentMethod>(order.PaymentMethod) + "\",";
				//price
				json = json + "\"total_price\":" + order.TotalPrice.ToString(CultureInfo.InvariantCulture) + ",";
				//add paypal data if required
				if (order.PaymentMethod == PaymentMethod.Ramburs)
                {
                    // Ramburs orders send paypal_data as an empty string; every other method sends
                    // an object with intent, transaction_id, payment_id, created_time and state.
                    json += "\"paypal_data\":\"\",";
                }
                else
				{
					json += "\"paypal_data\":{";
					json = json + "\"intent\":\"" + order.PaypalIntent + "\",";
					json = json + "\"transaction_id\":\"" + order.TransactionId + "\",";
					json = json + "\"payment_id\":\"" + order.PaymentId + "\",";
					json = json + "\"created_time\":\"" + order.CreateTime + "\",";
                    json = json + "\"state\":\"" + order.PaymentState + "\"";
					json += "},";
				}
                //delivery address
                json = json + "\"delivery_address\":\"" + order.DeliveryAddress + "\",";
                //user
                json = json + "\"user_id\":" + ContentValues.UserId + ",";
                //products
                if (order.Products == null || order.Products.Count == 0)
                {
                    // An empty product list is sent as an empty string, not an empty object.
                    json += "\"products\":\"\"";
                }
                else
                {
                    json += "\"products\":{";
					for (int i = 0; i < order.Products.Count; i++)
					{
						// Products go into an object keyed by index, so two products produce
						// "products":{"0":{…},"1":{…}}, with a comma after every entry but the
						// last.
						json = json + "\"" + i + "\":{";
						json = json + "\"product_id\":" + order.Products[i].Phone.Id + ",";
						json = json + "\"quantity\":" + order.Products[i].Quantity + ",";
						json = json + "\"font_color\":\"" + order.Products[i].FontColor + "\",";
						json = json + "\"font_face\":\"" + order.Products[i].FontFace + "\",";
                        // A missing font size is sent as an empty string; a present one as a bare
                        // number.
                        if (order.Products[i].FontSize.HasValue)
						    json = json + "\"font_size\":" + order.Products[i].FontSize.Value + ",";
                        else
						    json += "\"font_size\":\"\",";
						json = json + "\"background_color\":\"" + order.Products[i].BackgroundColor + "\",";
                        // Order images follow the same pattern: an empty string when none exist,
                        // otherwise an object keyed by index with extension and data.
                        if (order.Products[i].OrderImages == null || order.Products[i].OrderImages.Count == 0)
                        {
                            json += "\"images\":\"\"";
                        }
                        else
                        {
                            json += "\"images\":{";
                            for (int j = 0; j < order.Products[i].OrderImages.Count; j++)
                            {
                                json = json + "\"" + j + "\":{";
                                json = json + "\"extension\":\"" + order.Products[i].OrderImages[j].Extension + "\",";
                                json = json + "\"data\":\"" + order.Products[i].OrderImages[j].Data + "\"";
                                json += "}";

                                if (j < order.Products[i].OrderImages.Count - 1)
                                {
                                    json += ",";
                                }
                            }
                            json += "}";
                        }
						json += "}";
						if (i < order.Products.Count - 1)
						{
							json += ",";
						}
					}
                    json += "}";
                }
                json += "}";

				// The reply is not examined, so the only failure the caller sees is an exception.
				JObject jObject = WebService.addSimpleOrder(apiConfig.ClientId, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Likes
        /// <summary>
        /// Gets the total number of posts and likes for each item
        /// </summary>
        /// <param name="likes">Total Number of Likes.</param>
        /// <param name="posts">Total Number of Posts.</param>
        /// <param name="coverLikes">Dictionary with number of likes for items</param>
        /// <param name="coverPosts">Dictionary with number of posts for items.</param>
        public void getTotalNumberOfLikesPosts(out int likes, out int posts, 
		out Dictionary<int, int> coverLikes, out Dictionary<int, int> coverPosts)
        {
            likes = 0;
            posts = 0;
            coverLikes = null;
            coverPosts = null;
            try
            {
                // All outputs start at 0 or null and stay that way when the reply is missing or
                // success is false.
                JObject jObject = WebService.getTotalLikesPostsNumber(apiConfig.ClientId);
                if (jObject != null)
                {
                    bool success = jObject.Value<bool>("success");
                    if (success)
                    {
                        JToken data = jObject["data"];
                        likes = data.Value<int>("total_likes");
                        posts = data.Value<int>("total_posts");

                        JToken jTokenLikes = data["product_likes"];
                        // JSON object keys are numeric strings, so {"12":3,"15":0} becomes a
                        // dictionary mapping 12 to 3 and 15 to 0.
                        coverLikes = JsonConvert.DeserializeObject<Dictionary<int, int>>(jTokenLikes.ToString());

                        JToken jTokenPosts = data["product_posts"];
                        coverPosts = JsonConvert.DeserializeObject<Dictionary<int, int>>(jTokenPosts.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets the like item status direct on user 
        /// </summary>
        /// <returns>true if status was sucessfully updated.</returns>
        /// <param name="moduleType"> The module type.</param>
        /// <param name="like"> The new status of like for item in current module </param>
        /// <param name="itemId">The Id of the item - item_id.</param>
        public bool likeUnlikeItem(ModuleType moduleType, bool like, string itemId)
        {
            try
            {
                string jsonData = "{";
                jsonData = jsonData + "\"module_type\":\"" + Utils.getDescription<ModuleType>(moduleType) + "\",";
                jsonData = jsonData + "\"action\":\"" + (like ? "like" : "unlike") + "\",";
                // The item id is sent as a quoted string, and the action is "like" or "unlike"
                // from the flag.
                jsonData = jsonData + "\"item_id\":\"" + itemId + "\"";
                jsonData = jsonData + "}";

                JObject jObject = WebService.likeUnlikeItem(this.ContentValues.UserId, jsonData);
                if (jObject != null)
                {
                    // Returns the server's success value; a missing reply returns false.
                    return jObject.Value<bool>("success");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Gets the liked items for current client and use in a certain module
        /// </summary>
        /// <returns>The success flag of the server response, false if there was no response.</returns>
        /// <param name="moduleId"> The module id.</param>
        /// <param name="coverLikes">Dictionary containg item_id and user_liked status.</param>
        public bool getLikedItems(string moduleId, out Dictionary<int, bool> coverLikes)
        {
            coverLikes = null;
            try
            {
                JObject jObject = WebService.getLikedItems(this.ContentValues.UserId, moduleId);
                if (jObject != null)
                {
                    bool success = jObject.Value<bool>("success");
                    if (success)
                    {
                        JToken data = jObject["data"];
                  
                        JToken jTokenLikes = data["product_user_likes"];
                        // coverLikes is filled only on success and maps item ids to the user's
                        // like state.
                        coverLikes = JsonConvert.DeserializeObject<Dictionary<int, bool>>(jTokenLikes.ToString());
                    }
                    return success;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }
        #endregion

        #region Request and Reporting
        /// <summary>
        /// Add a new request (against requests and report)
        /// </summary>
        /// <param name="language">Language (short) to use for commit</param>
        /// <param name="categoryId">Category identifier.</param>
        /// <param name="categoryTitle">Category title.</param>
        /// <param name="moduleId">Module id where added.</param>
        /// <param name="description">Description.</param>
        /// <param name="requestModuleId">Module id of request and report (also called request module id in web)</param>
        public int AddNewRequest(string contentId, string language, string categoryId, string categoryTitle, string moduleId, string description, string requestModuleId, RequestReportType type, List<ImageInfo> images, string gps = "null")
        {

            try
            {
                // Only the description passes through JsonConvert.ToString; the other fields are
                // quoted as given, and the gps default becomes the quoted text "gps":"null", not a
                // JSON null.
                string jsonData = "{\"contentId\":\"" + contentId + "\",\"type\":\"" + Utils.getDescription<RequestReportType>(type) + "\"," +
                                   "\"language\":\"" + language + "\"," +
                                     "\"category\":\"" + categoryId + "\"," +
                                     "\"title\":\"" + categoryTitle + "\"," +
                                     "\"module\":\"" + moduleId + "\"," +
                                     "\"description\":" + JsonConvert.ToString(description) + "," +
                                     "\"module_link_id\":\"" + requestModuleId + "\",\"gps\":\"" + gps + "\"," +
                                     "\"images\":{";

                string imgsData = string.Empty;

                if (images != null)
                {
                    for (int i = 0; i < images.Count; i++)
                    {
                        // Images go into an object keyed by index,
                        // {"0":{"name":"a.jpg","data":"…"}}, with empty data when no Base64 text
                        // is set; no images give "images":{}.
                        imgsData += "\"" + i + "\":{\"name\":\"" + images[i].ImageName + "\",\"data\":\"";
                        if (string.IsNullOrEmpty(images[i].ImageBase64))
                        {
                            imgsData += string.Empty;
                        }
                        else
                        {
                            imgsData += images[i].ImageBase64;
                        }
                        if (i == images.Count - 1)
                        {
                            imgsData += "\"}";
                        }
                        else
                        {
                            imgsData += "\"},";
                        }
                    }
                }
                // The closing braces end the images object and then the whole body.
                jsonData = jsonData + imgsData + "}}";

                JObject jObject = WebService.newRequestReport(this.ContentValues.UserId, jsonData);
                // Returns the new request_report_id on success, otherwise -1.
                if (jObject != null && jObject.Value<bool>("success"))
                {
                    return jObject.Value<int>("request_report_id");
                }

                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SendRequestReportAnswer(string requedReportId, string message, List<ImageInfo> images, string gps = "null")
        {
            try
            {
                // Built the same way as AddNewRequest's body, with the same images object.
                string jsonData = "{\"request_report_id\":\"" + requedReportId + "\"," +
                                     "\"description\":" + JsonConvert.ToString(message) + "," +
                                     "\"gps\":\"" + gps + "\"," +
                    "\"images\":{";

                string imgsData = string.Empty;

                if (images != null)
                {
                    for (int i = 0; i < images.Count; i++)
                    {
                        imgsData += "\"" + i + "\":{\"name\":\"" + images[i].ImageName + "\",\"data\":\"";
                        if (string.IsNullOrEmpty(images[i].ImageBase64))
                        {
                            imgsData += string.Empty;
                        }
                        else
                        {
                            imgsData += images[i].ImageBase64;
                        }
                        if (i == images.Count - 1)
                        {
                            imgsData += "\"}";
                        }
                        else
                        {
                            imgsData += "\"},";
                        }
                    }
                }
                jsonData = jsonData + imgsData + "}}";

                // The reply is not examined.
                JObject jObject = WebService.sendRequestReportAnswer(this.ContentValues.UserId, jsonData);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the request category identifier.
        /// </summary>
        /// <returns>The request category identifier.</returns>
        public string GetRequestCategoryId()
        {
            if (ContentValues.RequestReportCategories != null && ContentValues.RequestReportCategories["categories"] != null)
            {
                // Returns the id of the first category only, or "-1" when no categories are held.
                foreach (JToken token in ContentValues.RequestReportCategories["categories"])
                {
                    return token["id"].ToString();
                }
            }
            return "-1";
        }

        /// <summary>
        /// Gets the request category title.
        /// </summary>
        /// <returns>The request category title.</returns>
        public string GetRequestCategoryTitle()
        {
            if (ContentValues.RequestReportCategories != null && ContentValues.RequestReportCategories["categories"] != null)
            {
                // Returns the description of the first category only, or an empty string.
                foreach (JToken token in ContentValues.RequestReportCategories["categories"])
                {
                    return token["description"].ToString();
                }
            }
            return string.Empty;
        }
        #endregion

        #region *** PRODUCT CATALOG ***
        public bool AddProduct(Product product, string moduleId)
        {
            try
            {
                // Newlines in the long description are written as the two characters \n so the
                // JSON string stays on one line.
                var json = "{\"title\":\"" + product.Title + "\",\"sub_title\":\"" + product.SubTitle + "\",\"price\":\"" + product.Price + "\",\"catalog_id\":\"" + product.CatalogId +
                          "\",\"currency\":\"" + product.Currency + "\",\"category_id\":\"" + product.CategoryId + 
                          "\",\"first_cf_label\":\"" + product.FirstCfLabel + "\",\"first_cf_content\":\"" + product.FirstCfContent + 
                          "\",\"second_cf_label\":\"" + product.SecondCfLabel + "\",\"second_cf_content\":\"" + product.SecondCfContent + 
                          "\",\"third_cf_label\":\"" + product.ThirdCfLabel + "\",\"third_cf_content\":\"" + product.ThirdCfContent + 
                          "\",\"forth_cf_label\":\"" + product.ForthCfLabel + "\",\"forth_cf_content\":\"" + product.ForthCfContent + 
                          "\",\"fifth_cf_label\":\"" + product.FifthCfLabel + "\",\"fifth_cf_content\":\"" + product.FifthCfContent + 
                          "\",\"long_description_label\":\"" + product.LongDescriptionLabel + "\",\"long_description\":\"" + product.LongDescription.Replace("\n", "\\n") + 
                          "\",\"link_mask\":\"" + product.LinkMask + 
                          "\",\"link_url\":\"" + product.LinkUrl + "\",\"images\":{";

                string imgsData = string.Empty;
                if (product.Images != null)
                {
                    for (int i = 0; i < product.Images.Count; i++)
                    {
                        // Product images are keyed by index and carry data and extension.
                        imgsData += "\"" + i + "\":{\"data\":\"" + product.Images[i].Data + "\",\"extension\":\"" + product.Images[i].Extension;
                        if (i == product.Images.Count - 1)
                        {
                            imgsData += "\"}";
                        }
                        else
                        {
                            imgsData += "\"},";
                        }
                    }
                }
                json = json + imgsData + "}}";
                // Every pair of adjacent quotes in the whole body becomes null, so empty fields
                // such as "sub_title":"" are sent as "sub_title":null.
                json = json.Replace("\"\"", "null");

                JObject jObject = WebService.addProduct(moduleId, apiConfig.ClientId, json);
                // The result is the reply's success value.
                return jObject.Value<bool>("success");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
