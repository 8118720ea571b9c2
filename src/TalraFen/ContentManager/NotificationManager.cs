/*
 * Keeps one process-wide list of notifications, loaded from a JSON file in the Personal folder
 * when Instance is first used. Add and Remove change the list under a lock on the list itself,
 * while Read and Ack change flags on the items. Nothing reaches disk until Save writes the whole
 * list from a thread-pool thread. The array properties copy the list at the moment they are
 * called.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using TalraFen.Api;
using TalraFen.Api.Models;
using TalraFen.Api.WebService;
using TalraFen.ContentManager.Helper;
using TalraFen.ContentManager.Manager;

namespace TalraFen.ContentManager
{
    public class NotificationManager
    {
        /// <summary>
        /// The single store, created and loaded on first access to Instance.
        /// </summary>
        private static Lazy<NotificationManager> _instance = new Lazy<NotificationManager>(() => new NotificationManager());
        /// <summary>
        /// Starts empty, and the constructor may replace it with the loaded list. That final list
        /// object is the one every lock uses.
        /// </summary>
        readonly IList<NotificationModel> _notifications = new List<NotificationModel>();
        /// <summary>
        /// Created together with the instance, so the API base URL must be set before Instance is
        /// first read.
        /// </summary>
        NotificationService _service = new NotificationService(Manager.ContentManager.apiConfig.BaseUrl);

        /// <summary>
        /// notification.json in the Personal folder.
        /// </summary>
        static string JsonPath = Path.Combine(Utils.ApplicationDocumentsPath, "notification.json");

        /// <summary>
        /// A missing file, or text that does not parse, leaves the empty list in place. A read
        /// error escapes the constructor; with Lazy's default mode, every later Instance access
        /// then rethrows it.
        /// </summary>
        NotificationManager() 
        {
            if (File.Exists(JsonPath))
            {
                var contents = File.ReadAllText(JsonPath);
                var notifications = contents.TryParseJson<IList<NotificationModel>>();
                if (notifications is not null)
                {
                    _notifications = notifications;
                }
            }
        }

        public static NotificationManager Instance { get { return _instance.Value; } }

        public NotificationModel[] AllNotifications => _notifications.ToArray();
        public NotificationModel[] UnReadNotifications => _notifications.Where(e => !e.Read).ToArray();
        public NotificationModel[] UnAckNotifications => _notifications.Where(e => !e.Ack).ToArray();

        public void Add(NotificationModel item)
        {
            lock (_notifications)
            {
                if (!_notifications.Contains(item))
                {
                    _notifications.Add(item);
                }
            }
        }

        public void Remove(NotificationModel item)
        {
            lock (_notifications)
                _notifications.Remove(item);
        }

        public void Ack(NotificationModel item)
        {
            _service.AckNotification(item, (bool result, ServiceError error) =>
            {
                if (error != null)
                {
                    return;
                }
                // The flag is set only when the service reports no error. The callback may run
                // later, after Ack has returned.
                item.Ack = result;
            });
        }

        public void Read(NotificationModel item)
        {
            item.Read = true;
        }

        public void Save()
        {
            // Save on background thread; an empty list is written too, so removed notifications
            // stay removed. Saves take turns with Add and Remove.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                lock (_notifications)
                {
                    var json = _notifications.ToJSON();
                    File.WriteAllText(JsonPath, json);
                }
            });
        }

        public void Sync()
        {

        }
    }
}
