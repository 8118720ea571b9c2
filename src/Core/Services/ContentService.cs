/*
 * Supplies the home screen model and reloads the app content from the network. GetContent fetches
 * the content, stores the parsed JSON on the content manager, resets the app and starts chat
 * updates through InitChat, then reports the outcome through the callback. HomeModel builds its
 * view model from the content held in AppConfig and keeps it until Reset clears it.
 */
using System;
using System.Linq;
using Core.BackendModels;
using Core.Helper;
using Core.ViewModels;
using Newtonsoft.Json.Linq;
using TalraFen.Api.WebService;

namespace Core.Services
{
    public class ContentService : BaseService, IContentService, ICache
    {
        private HomeViewModel _homeModel;

        public ContentService() { }

        /// <summary>
        /// Built once and cached until Reset is called; throws if client module 1098 is missing
        /// from the content, and is cached only once built in full.
        /// </summary>
        public HomeViewModel HomeModel
        {
            get
            {
                if (_homeModel != null)
                    return _homeModel;

                var homeModel = new HomeViewModel();

                ClientModule homeClientModule = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Id == (int)ScreenType.Home);
                Language curLanguage = homeClientModule.FieldsContent.GetCurrentLanguage();

                homeModel.Title = curLanguage.CenterTextFirst;
                homeModel.TitleColorHex = curLanguage.CenterTextFirstColor;
                homeModel.Description = curLanguage.CenterTextSecond;
                homeModel.DescriptionColorHex = curLanguage.CenterTextSecondColor;
                homeModel.Event = MainApp.Instance.EventAndSpeakersService.GetEvent(curLanguage.Event);
                homeModel.Images = ConvertHelper.ImagesConvert(curLanguage.Images).ToList();

                return _homeModel = homeModel;
            }
        }

        /// <summary>
        /// Clears only the cached home model; the next HomeModel read rebuilds it from the current
        /// content.
        /// </summary>
        public void Reset()
        {
            _homeModel = null;
        }

        public void GetContent(Action<float> progressUpdate, ServiceCallback<bool> callBack)
        {
            var content = new TalraFen.Api.WebService.ContentService(Net.NetworkConfig.Default.ContentUrl, 99, AppConfig.UserId);

            content.GetContent((result, error) =>
            {
                // A transport error ends the call with false and the converted error, and the
                // stored content is left untouched.
                if (error != null)
                {
                    callBack?.Invoke(false, ConvertHelper.ServiceErrorConvert(error));
                    return;
                }

                try
                {
                    var jContent = JObject.Parse(result);

                    // The new JSON is stored before MainApp.Instance.Reset and InitChat run, so
                    // both of them run after the content has been replaced.
                    MainApp.Instance.ContentManager.ContentValues.JsonObject = jContent;
                    MainApp.Instance.Reset();

                    InitChat();
                }
                catch (Exception e)
                {
                    // Content that cannot be read or a reset that fails is reported as a failure.
                    callBack?.Invoke(false, new Net.NetError(e, true));
                    return;
                }

                // The success callback sits outside the try, so an exception thrown by the
                // callback itself is not caught here and never triggers a second, failing
                // callback.
                callBack?.Invoke(true, null);
            });
        }

        public void InitChat()
        {
            MainApp.Instance.ContentManager.startReqAndRepUpdate();
            AppConfig.Reset();
        }
    }
}
