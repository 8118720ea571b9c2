using System;
using System.IO;
using System.Threading;
using Core.BackendModels;
using Core.ViewModels;
using Newtonsoft.Json;
using TalraFen.Api.Models;
using TalraFen.Api.Notifications;
using TalraFen.ContentManager.Manager;

namespace Core
{
    /// <summary>
    /// Holds app wide settings; the user id persists in a file and content is parsed lazily from
    /// the content manager.
    /// </summary>
    public static class AppConfig
    {
        private class AppConfigInternal
        {

            public AppConfigInternal()
            {

            }

            public int Id { get; set; }


        }

        private static Content _content;

        private static Requests _requests;

        private static object _requestsJson;

        private static AppConfigInternal _config;

        private static string ConfigPath = Constants.RootPath + "/appconfig.json";
     
        static AppConfig()
        {
            NotificationCenter = new NotificationListener();
            // A missing or unreadable file gives default settings.
            if (File.Exists(ConfigPath))
                _config = ObjectExtension.ReadFromBinaryFile<AppConfigInternal>(ConfigPath);
            if (_config == null)
                _config = new AppConfigInternal();
        }

        public static int UserId
        {
            get
            {
                return _config.Id;
            }
            set
            {
                _config.Id = value;
                Save();
            }
        }

        /// <summary>
        /// Parsed once and cached until Reset, so newer content needs Reset before it is seen.
        /// </summary>
        public static Content Content
        {
            get
            {
                if(_content == null)
                    _content = JsonConvert.DeserializeObject<Content>(MainApp.Instance.ContentManager.ContentValues.JsonObject.ToString());
                return _content;
                
            }
        }

        public static Requests Requests
        {
            get
            {
                var j = MainApp.Instance.ContentManager.ContentValues.FirstSetOfRequests;
                // Stays null while no requests are loaded and is retried on the next read; parsed
                // again once a newer set has been downloaded.
                if ((_requests == null || j != _requestsJson) && j != null)
                {
                    _requests = JsonConvert.DeserializeObject<Requests>(j.ToString());
                    _requestsJson = j;
                }
                return _requests;

            }
        }

        public static NotificationListener NotificationCenter { get; }
        /// <summary>
        /// Reset some configurations
        /// </summary>
        public static void Reset()
        {
            _content = null;
            _requests = null;
        }

        private static void Save()
        {
            // Writes on a background thread so setting UserId does not block the caller; one write
            // at a time, so a clash cannot delete the file, and a failed write does not end the app.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (_config)
                {
                    try
                    {
                        _config.WriteToBinaryFile(ConfigPath);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }
    }
}
