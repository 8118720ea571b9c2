/*
 * Declares the chat service: fetching chats, paging a request's messages by offset, and sending a
 * message. Each call answers through a ServiceCallback, and Reset comes from ICache.
 */
using System.Collections.Generic;

using TalraFen.ContentManager.Models;

using Core.ViewModels;
using Core.Models;
using Core.Net;

namespace Core.Services
{
    public interface IChatService : ICache
	{
		#region Events

		void GetChats(ServiceCallback<IList<ChatModel>> callback);

		void GetChats(int contentId, int requestId, ServiceCallback<ChatModel> callback);

		#endregion

		void GetRequestMsgs(int requestId, int offset, ServiceCallback<IList<Request>> callback);

		void SendRequestMsg(int _requestId, int? _itemId, MessageToSend msg, RequestCategory categ, ServiceCallback<int> callback);
	}
}
