/*
 * Acts as the app-wide hub: the private constructor builds the user, event and speaker, content,
 * news and chat services once, and the static Instance hands out that single object. The content
 * manager is created on first use and given its selected language before the content service is
 * constructed. Every service is also kept in a list, so Reset can clear each one and then the app
 * configuration in one call. MainThreadHandler posts work to the Android main looper, which
 * background code uses to get back onto the UI thread.
 */
using Android.OS;
using Core.Lang;
using Core.Services;
using TalraFen.Api.Helper;
using System.Collections.Generic;

namespace Core
{
    public class MainApp
    {
        public delegate void RunOnUIThread(System.Action action);

        static readonly MainApp _app = new MainApp();

        TalraFen.ContentManager.Manager.ContentManager _contentManager;
        
        readonly IList<ICache> _allServices = new List<ICache>();

        public static MainApp Instance => _app;

        /// <summary>
        /// Each call makes a new Handler bound to the main looper and posts the action to it,
        /// returning without waiting for it to run.
        /// </summary>
        public static RunOnUIThread MainThreadHandler { get; } = (a) => new Handler(Looper.MainLooper).Post(a);

        public NotificationManager NotificationManager => NotificationManager.Instance;
        public IUserService UserService { get; }
        public IContentService ContentService { get; }
        public IEventAndSpeakersService EventAndSpeakersService { get; }
        public INewsService NewsService { get; }
        public IChatService ChatService { get; }

        public TalraFen.ContentManager.Manager.ContentManager ContentManager
        {
            get
            {
                // Built on first access and reused afterwards; the constructor reads this property
                // before creating ContentService, so it exists by then.
                if (_contentManager == null)
                {
                    _contentManager = new TalraFen.ContentManager.Manager.ContentManager(new ClientConfig(Net.NetworkConfig.Default.ApiUrl, 99.ToString(), "application/json", 30, 1000, 10, 180, 180L, 20));
                }

                return _contentManager;
            }
        }

        MainApp()
        {
            UserService = new UserService();
            EventAndSpeakersService = new EventSpeakersService();

            // The locale's short name is lower-cased before it is stored, and this happens before
            // ContentService is created.
            ContentManager.ContentValues.SelectedLanguage = LanguageManager.Default.Locale.ShortName.ToLower();
            ContentService = new ContentService();
            NewsService = new NewsService();
            ChatService = new ChatService();

            _allServices.Add(UserService);
            _allServices.Add(EventAndSpeakersService);
            _allServices.Add(ContentService);
            _allServices.Add(NewsService);
            _allServices.Add(ChatService);
        }

        /// <summary>
        /// Calls Reset on the services in the order they were added, then resets AppConfig; an
        /// exception from one service stops the ones after it.
        /// </summary>
        public void Reset()
        {
            foreach (var service in _allServices) service.Reset();

            AppConfig.Reset();
        }
    }
}
