/*
 * Declares the content, event, news and user service contracts, all resettable through ICache, and
 * the two callback delegates they answer through. Each asynchronous call hands its result and a
 * NetError to its callback. NotificationManager treats a non-null error as a failure and otherwise
 * uses the result.
 */
using System;
using System.Collections.Generic;

using Core.BackendModels;
using Core.ViewModels;
using Core.Net;

namespace Core.Services
{
    public interface IContentService : ICache
	{
		#region Events

		HomeViewModel HomeModel { get; }

		/// <summary>
		/// NotificationManager passes a null progress delegate here and waits for this call to
		/// finish before it resolves a notification's target.
		/// </summary>
		void GetContent(Action<float> progressUpdate, ServiceCallback<bool> callback);

		void InitChat();

		#endregion
	}

	public interface IEventAndSpeakersService : ICache
	{
		#region Events

		void GetSpeakers(ServiceCallback<IList<SpeakerModel>> callback);

		/// <summary>
		/// Returns synchronously, unlike the callback-based calls around it.
		/// </summary>
		EventModel GetEvent(int eventId);

		void GetEvents(ServiceCallback<EventModel[]> callback);

		void GetEventSpeakers(int EventId, ServiceCallback<EventSpeakerModel[]> callback);

		void SubscribeEvent(int EventId, ServiceCallback<bool> callback);

		void GetSurveys(ServiceCallback<SurveyModel[]> callback);

		void GetSurveyAnswers(int surveyId, ServiceCallback<SurveyAnswer[]> callback);

		void IsSurveyClose(int surveyId, ServiceCallback<bool> callback);

		#endregion
	}

	public interface INewsService : ICache
	{
		#region Events

		void GetNews(ServiceCallback<IList<NewsModel>> callback);

		void GetNotifications(ServiceCallback<IList<NotificationModel>> callback);

		void GetNotificationsNr(ServiceCallback<int> callback);

		void GetDownloads(ServiceCallback<IList<NewsModel>> callback);

		#endregion
	}

	public interface IUserService : ICache
	{
		// Events
		#region Events		
		UserModel CurrentUser { get; }

		/// <summary>
		/// getContent defaults to true.
		/// </summary>
		void Login(UserModel user, bool remember, ServiceCallback<bool> callback, bool getContent = true);

		void Register(UserModel user, RegisterType registerType, ServiceCallback<bool> callback);

		void Update(ServiceCallback<bool> callback);

		/// <summary>
		/// Called with the push token once device registration raises OnRegister;
		/// NotificationManager passes a null callback.
		/// </summary>
		void RegisterNotification(string token, ServiceCallback<bool> callback);

        void RecoverPassword(string email, ServiceCallback<bool> callback);

		#endregion
	}

	/// <summary>
	/// Funcion que retorna el resultado de un servicio
	/// </summary>
	public delegate void ServiceCallback(NetError error);

	/// <summary>
	/// Funcion que retorna el resultado de un servicio
	/// </summary>
	public delegate void ServiceCallback<T>(T result, NetError error);
}
