/*
 * Holds one support chat (a request) and drives sending and loading its messages through the chat
 * service, reporting results through the NetError, MsgError, Load and Sent events, which are
 * raised via MainApp.MainThreadHandler. A RequestId of -1 marks a chat whose request does not
 * exist yet. Sending with -1 creates the request, stores the returned id in the chat model and
 * then reloads the message list. Loading either replaces the list or appends a further page, and
 * reports through Load whether another page may exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.BackendModels;
using Core.Lang.Screens;
using Core.Net;
using Core.Services;
using Core.ViewModels;
using Newtonsoft.Json;
using TalraFen.ContentManager.Helper;
using TalraFen.ContentManager.Manager;
using TalraFen.ContentManager.Models;
using Request = TalraFen.ContentManager.Models.Request;

namespace Core
{
    public class ChatManager
    {
        /// <summary>
        /// Receives the chat model, true when its RequestId is -1 so the caller has to start a new
        /// request, and any network error.
        /// </summary>
        public delegate void CreateFromEventCallback(ChatModel model, bool shouldCreateNew, NetError err);

        private readonly ChatModel _chat;
        /// <summary>
        /// Taken from the MainApp singleton when the instance is constructed, so the service must
        /// be set up before any ChatManager is created.
        /// </summary>
        private IChatService _chatService = MainApp.Instance.ChatService;

        public ChatManager(ChatModel chat)
        {
            _chat = chat;
            // Matches categories by comparing each Id as a string with chat.CategoryId; Category
            // stays null when nothing matches.
            Category = RequestCategorys.FirstOrDefault(e => e.Id.ToString() == chat.CategoryId);
            // Copies the configured user id into the shared content values, which affects every
            // later content manager call, not just this chat.
            MainApp.Instance.ContentManager.ContentValues.UserId = AppConfig.UserId.ToString();
        }

        public ChatManager(ChatModel chat, String topic) : this(chat)
        {
            Topic = topic;
        }

        public static IList<RequestCategory> RequestCategorys
        {
            get
            {
                // Parses the category JSON again on every access, so callers that need the list
                // more than once should keep the result.
                ReqRep reqRep = JsonConvert.DeserializeObject<ReqRep>(MainApp.Instance.ContentManager.ContentValues.RequestReportCategories.ToString());
                return RequestCategory.FromReqRep(reqRep);
            }
        }

        public RequestCategory Category { get; set; }

        public event Action<NetError> NetError;
        public event Action<string> MsgError;
        public event Action<bool, bool> Load;
        public event Action Sent;

        public string Topic { get; }

        /// <summary>
        /// Looks up the open request for contentId (requestId -1 is ignored when contentId is set)
        /// and hands the model to the callback; on error the model is passed through unchanged with
        /// shouldCreateNew false.
        /// </summary>
        public static void CreateFromContent(int contentId,
            CreateFromEventCallback callback)
        {
            MainApp.Instance.ChatService.GetChats(contentId,
                -1,
                (result, error) =>
                {
                    if (error != null)
                    {
                        callback?.Invoke(result, false, error);
                        return;
                    }

                    // A null result is replaced by an empty model so the callback always gets an
                    // object tagged with the content id.
                    result = result ?? new ChatModel();
                    result.ContentId = contentId;
                    callback?.Invoke(result, result.RequestId == -1, null);
                });
        }

        public List<Request> List
        {
            get { return _chat.Messages; }
        }

        public bool New
        {
            get { return _chat.RequestId == -1; }
        }

        public int Count
        {
            get
            {
                return _chat.Messages != null ? _chat.Messages.Count : 0;
            }
        }

        /// <summary>
        /// Empty or null text is rejected before any network call, and the user sees
        /// TChat.EmptyMessage through MsgError.
        /// </summary>
        public void SendRequestMsg(MessageToSend msg, int requestId, int? contentId)
        {
            if (msg == null || string.IsNullOrEmpty(msg.Text))
            {
                MainApp.MainThreadHandler.Invoke(() =>
                {
                    MsgError?.Invoke(TChat.EmptyMessage);
                });
                return;
            }

            _chatService.SendRequestMsg(requestId,
                contentId,
                msg,
                Category,
                (result, error) =>
                {
                    if (error != null)
                    {
                        MainApp.MainThreadHandler.Invoke(() =>
                        {
                            NetError?.Invoke(error);
                        });
                        return;
                    }

                    // The service returns the id of the request it created or appended to, so a
                    // new chat keeps this id for later messages.
                    _chat.RequestId = result;

                    MainApp.MainThreadHandler.Invoke(() =>
                    {
                        Sent?.Invoke();
                    });

                    // Reloads the whole list (addItems false) so the sent message appears in the
                    // server's order.
                    GetRequestMsgs(false);
                });
        }

        /// <summary>
        /// Same flow as SendRequestMsg, but it uses the chat's own request and content ids and does
        /// not check for empty text.
        /// </summary>
        public void SendMessage(MessageToSend msg)
        {
            _chatService.SendRequestMsg(_chat.RequestId,
                _chat.ContentId,
                msg,
                Category,
                (result, error) =>
                {
                    if (error != null)
                    {
                        MainApp.MainThreadHandler.Invoke(() =>
                        {
                            NetError?.Invoke(error);
                        });
                        return;
                    }

                    _chat.RequestId = result;

                    MainApp.MainThreadHandler.Invoke(() =>
                    {
                        Sent?.Invoke();
                    });

                    GetRequestMsgs(false);
                });
        }

        public void GetRequestMsgs(bool addItems)
        {
            // No request means no messages: Load reports nothing more to load and a reset list.
            if (_chat.RequestId == -1)
            {
                MainApp.MainThreadHandler.Invoke(() =>
                {
                    Load?.Invoke(false, true);
                });
                return;
            }

            if (!addItems)
            {
                _chat.Messages.Clear();
            }

            // Taken after the optional Clear, so a full reload asks the service from offset 0
            // while paging asks from the current count.
            int oldCount = Count;

            _chatService.GetRequestMsgs(_chat.RequestId,
                Count,
                (result, error) =>
                {
                    if (error != null)
                    {
                        MainApp.MainThreadHandler.Invoke(() =>
                        {
                            NetError?.Invoke(error);
                        });
                        return;
                    }

                    if (addItems)
                    {
                        _chat.Messages.AddRange(result);
                        // Sorts by calendar day only, and OrderBy is stable, so messages from the
                        // same day keep their received order.
                        _chat.Messages = _chat.Messages.OrderBy(s => s.DateAdded.Date).ToList();


                        // Another page may exist only if a full page arrived; for example with a
                        // limit of 10 and oldCount 20, a count of 30 gives true and 25 gives
                        // false.
                        bool canLoad = oldCount + ContentManager.apiConfig.RequestReportAnswersLimit <= Count;

                        MainApp.MainThreadHandler.Invoke(() =>
                        {
                            Load?.Invoke(canLoad, false);
                        });
                    }
                    else
                    {
                        _chat.Messages = result.ToList();
                        _chat.Messages = _chat.Messages.OrderBy(s => s.DateAdded.Date).ToList();

                        // On a full reload the first page is full when it holds at least the
                        // limit, e.g. 10 of a limit of 10.
                        bool canLoad = ContentManager.apiConfig.RequestReportAnswersLimit <= _chat.Messages.Count;

                        MainApp.MainThreadHandler.Invoke(() =>
                        {
                            Load?.Invoke(canLoad, true);
                        });
                    }
                });
        }
    }
}
