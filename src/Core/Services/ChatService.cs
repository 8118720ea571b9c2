/*
 * Builds chat models from the cached request list in AppConfig and sends or fetches request
 * messages through the content manager. The two GetChats overloads read only the cache and call
 * back synchronously. GetRequestMsgs and SendRequestMsg do their work on a thread pool thread and
 * return results through InvokeOnMainThread. Failures are logged and turned into a NetError that
 * records whether the device still has internet, and the value passed beside it is null or -1.
 * Sending with request id -1 creates a new request, so a chat's first message and its later
 * replies share one entry point.
 */
using Core.BackendModels;
using Core.Helper;
using Core.Lang.Screens;
using Core.Net;
using Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalraFen.ContentManager.Helper;
using TalraFen.ContentManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Request = Core.BackendModels.Request;

namespace Core.Services
{
    using Utils = Core.Helper.Utils;

    public class ChatService : BaseService, IChatService, ICache
    {
        private const int ALL_CONTENT = -99;

        public ChatService()
        {
        }

        /// <summary>
        /// Reads the id from the "events" module JSON, returning -1 when the module or its "id" key
        /// is missing; it is sent as the client id of new requests.
        /// </summary>
        private int GetId()
        {
            JToken jEvents = Utils.GetModuleJson("events");
            if (jEvents == null)
            {
                return -1;
            }

            if (jEvents["id"] == null)
            {
                return -1;
            }

            return jEvents.Value<int>("id");
        }

        public void Reset()
        {

        }

        /// <summary>
        /// Maps every cached request to a chat model; an empty list is passed when the cache is
        /// missing or empty, never an error.
        /// </summary>
        public void GetChats(ServiceCallback<IList<ChatModel>> callback)
        {
            List<ChatModel> chats = new List<ChatModel>();

            if (AppConfig.Requests == null || AppConfig.Requests.Request == null)
            {
                callback?.Invoke(chats, null);
                return;
            }

            IList<Request> cache = AppConfig.Requests.Request;

            if (cache.Count == 0)
            {
                callback?.Invoke(chats, null);
                return;
            }

            // Null when the content has no "events" client module; the chats then have no event.
            IList<Event> cacheContent = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events")?.FieldsContent.GetCurrentLanguage().Events;

            foreach (Request request in cache)
            {
                // Every status except "rr_closed" counts as active here, and a request without a
                // content id gets -1.
                ChatModel chat = new ChatModel
                {
                    RequestId = request.Id,
                    Date = request.Date?.ToDateModel(),
                    Lang = request.Lang,
                    Details = request.Title,
                    Active = (request.Status == "rr_closed") ? false : true,
                    ContentId = request.ContentId ?? -1,
                    CategoryId = request.CategoryId.ToString()
                };

                // When the request's content id matches an event, the chat takes the event title
                // and its first converted image; otherwise Title and ImgChat stay unset.
                if (cacheContent != null && cacheContent.FirstOrDefault(e => e.Id == request.ContentId) != null)
                {
                    Event eventContent = cacheContent.FirstOrDefault(e => e.Id == request.ContentId);
                    IList<String> imagesUrlContentRead = ConvertHelper.ImagesConvert(eventContent.Images);
                    if (imagesUrlContentRead.Count > 0)
                    {
                        chat.ImgChat = imagesUrlContentRead[0];
                    }

                    chat.Title = eventContent.Title;
                }

                chats.Add(chat);
            }

            callback?.Invoke(chats, null);
        }

        /// <summary>
        /// A contentId other than -1 selects the first open ("rr_open") request for that content;
        /// with -1 the request is looked up by requestId.
        /// </summary>
        public void GetChats(int contentId, int requestId, ServiceCallback<ChatModel> callback)
        {
            ChatModel chat = new ChatModel();

            if (AppConfig.Requests == null || AppConfig.Requests.Request == null)
            {
                callback?.Invoke(chat, null);
                return;
            }

            IList<Request> cache = AppConfig.Requests.Request;

            if (cache.Count == 0)
            {
                callback?.Invoke(chat, null);
                return;
            }

            Request request = null;

            if (contentId != -1)
            {
                request = cache.FirstOrDefault(x => x.ContentId == contentId && x.Status == "rr_open");
            }
            else
            {
                request = cache.FirstOrDefault(x => x.Id == requestId);
            }

            // No match still succeeds, with an empty model and no error, which
            // ChatManager.CreateFromContent reads as a chat still to be created.
            if (request == null)
            {
                callback?.Invoke(chat, null);
                return;
            }

            chat.RequestId = request.Id;
            chat.Date = request.Date?.ToDateModel();
            chat.Lang = request.Lang;
            chat.Title = request.Title;
            // Unlike the list overload, only "rr_open" counts as active here.
            chat.Active = (request.Status == "rr_open");
            chat.ContentId = request.ContentId ?? -1;
            chat.CategoryId = request.CategoryId.ToString();

            callback?.Invoke(chat, null);
        }

        /// <summary>
        /// The offset is the number of messages already held, and the content manager returns the
        /// next answers after it.
        /// </summary>
        public void GetRequestMsgs(int requestId, int offset, ServiceCallback<IList<TalraFen.ContentManager.Models.Request>> callback)
        {
            // A request that does not exist yet has no answers, so the callback gets null with no
            // error, synchronously.
            if (requestId == -1)
            {
                callback?.Invoke(null, null);
                return;
            }

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    List<TalraFen.ContentManager.Models.Request> result = MainApp.Instance.ContentManager.getRequestReportAnswers(requestId.ToString(), offset, RequestReportType.Request);

                    InvokeOnMainThread(() => callback?.Invoke(result, null));
                }
                catch (WebException web)
                {
                    // The first NetError flag marks the failure and the second records whether the
                    // device still has internet, so the UI can tell a server failure from being
                    // offline.
                    Utils.writeToDeviceLog(web);
                    if (HaveInternet())
                    {
                        InvokeOnMainThread(() => callback?.Invoke(null, new NetError(true, true)));
                    }
                    else
                    {
                        InvokeOnMainThread(() => callback?.Invoke(null, new NetError(true, false)));
                    }
                }
                catch (Exception e)
                {
                    Utils.writeToDeviceLog(e);
                    if (HaveInternet())
                    {
                        InvokeOnMainThread(() => callback?.Invoke(null, new NetError(e, true)));
                    }
                    else
                    {
                        InvokeOnMainThread(() => callback?.Invoke(null, new NetError(e, false)));
                    }
                }
            });
        }

        /// <summary>
        /// Returns the request id through the callback: the new id when _requestId is -1, otherwise
        /// the one passed in.
        /// </summary>
        public void SendRequestMsg(int _requestId, int? _itemId, MessageToSend msg, RequestCategory categ, ServiceCallback<int> callback)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // The List constructor copies msg.Images, so changes the caller makes to its
                    // list later do not reach the upload.
                    List<ImageInfo> images = new List<ImageInfo>(msg.Images);
                    // A null msg, Text or Images throws here and ends in the generic catch, which
                    // reports an error with -1.
                    string text = msg.Text.Trim();

                    if (_requestId == -1)
                    {
                        //cria o request
                        string itemId = _itemId.ToString();
                        string lang = MainApp.Instance.ContentManager.ContentValues.SelectedLanguage;
                        string category = categ.Id.ToString();
                        string catDesc = categ.Description;
                        // Becomes "-1" when the events module or its id is missing.
                        string clientId = GetId().ToString();
                        string reqRepVersion = MainApp.Instance.ContentManager.CheckRequestReport();

                        //cria request
                        _requestId = MainApp.Instance.ContentManager.AddNewRequest(itemId, lang, category, catDesc, clientId, text, reqRepVersion, RequestReportType.Request, images, "null");
                        // Runs only after a new request exists, so the content service can set up
                        // the chat again.
                        MainApp.Instance.ContentService.InitChat();
                    }
                    else
                    {
                        //acresenta comentario
                        String reqId = _requestId.ToString();
                        // An existing request gets the text and images as an answer; no new id is
                        // produced.
                        MainApp.Instance.ContentManager.SendRequestReportAnswer(reqId, text, images, "null");
                    }

                    InvokeOnMainThread(() => callback?.Invoke(_requestId, null));
                }
                catch (WebException web)
                {
                    Utils.writeToDeviceLog(web);
                    if (HaveInternet())
                    {
                        // -1 on failure lets callers tell that no request id was obtained.
                        InvokeOnMainThread(() => callback?.Invoke(-1, new NetError(true, true)));
                    }
                    else
                    {
                        InvokeOnMainThread(() => callback?.Invoke(-1, new NetError(true, false)));
                    }
                }
                catch (Exception e)
                {
                    Utils.writeToDeviceLog(e);
                    if (HaveInternet())
                    {
                        InvokeOnMainThread(() => callback?.Invoke(-1, new NetError(e, true)));
                    }
                    else
                    {
                        InvokeOnMainThread(() => callback?.Invoke(-1, new NetError(e, false)));
                    }
                }
            });
        }
    }
}
