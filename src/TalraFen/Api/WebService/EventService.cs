/*
 * Sends event requests for one user against a fixed base URL: it fetches a survey's answer report
 * as text and confirms a sign-up for an event. Each public method prepares its input and calls a
 * protected Internal method, which builds the full URL from a format constant, creates the request
 * and hands it to RunRequest with a body and a callback. When an error arrives, the callback gets
 * a fallback value (an empty string or false) together with that error.
 */
using System;
using TalraFen.Api.Models;

namespace TalraFen.Api.WebService
{
    public class EventService : BaseService
    {
        /// <summary>
        /// Filled with the event id and then the stored user id: event 12 and user 7 give
        /// "api/event-confirm/12/7".
        /// </summary>
        private const string SubscribeEndPoint = "api/event-confirm/{0}/{1}";
        private const string GETANSWERS = "api/get-survey-answer-report/{0}";

        private readonly string BaseUrl;
        private readonly int UserId;

        public EventService(string baseUrl, int userId)
        {
            BaseUrl = baseUrl;
            UserId = userId;
        }

        public void GeAnswers(int surveyId, ServiceCallback<string> callback)
        {
            GeAnswersInternal(surveyId, callback);
        }

        protected void GeAnswersInternal(int surveyId, ServiceCallback<string> callback)
        {
            // BaseUrl is joined with no separator, so it must end with a slash; survey 5 appends
            // "api/get-survey-answer-report/5".
            var request = CreateRequest(BaseUrl + string.Format(GETANSWERS, surveyId), new HttpConfig(MethodType.Get, ContentType.None));
            RunRequest(request, (response, err) => 
            {
                if (err != null)
                {
                    callback?.Invoke(string.Empty, err);
                    return;
                }

                // The response body is handed on as text, without any parsing.
                callback?.Invoke(response.GetString(), null);
            }, string.Empty);
        }

        public void Subscribe(int eventId, SubscribeModel subscribe, ServiceCallback<bool> callback) 
        {
            var json = ConvertSubscribe(subscribe).ToJSON();
            SubscribeInternal(eventId, json, callback);
        }

        protected void SubscribeInternal(int eventId, string json, ServiceCallback<bool> callback) 
        {
            // The user id comes from the constructor, not from the caller, so one instance always
            // confirms for the same user.
            var request = CreateRequest(BaseUrl + string.Format(SubscribeEndPoint,eventId, UserId), new HttpConfig(MethodType.Post, ContentType.Json));
            RunRequest(request, (response,err) => 
            {
                if (err != null)
                {
                    callback?.Invoke(false, err);
                    return;
                }

                // The response is closed and its content ignored; any reply that comes without an
                // error counts as success.
                response.Close();
                callback?.Invoke(true, null);
            },json);
        }

        #region Request
        /// <summary>
        /// Maps the model to the wire fields: the gender enum name is lower-cased (Male becomes
        /// "male"), and the address goes through its ToString, or stays null when there is none.
        /// </summary>
        protected static SubscribeInput ConvertSubscribe(SubscribeModel model) => new SubscribeInput
        {
            name = model.Name,
            peopleNumber = model.People,
            mobileNumber = model.MobileNumber,
            address = model.Address?.ToString(),
            email = model.Email,
            gender = model.Gender.ToString().ToLower(),
            note = model.Note
        };

        protected class SubscribeInput 
        {
            public string name { get; set; }
            public string address { get; set; }
            public string mobileNumber { get; set; }
            public string email { get; set; }
            public string gender { get; set; }
            /// <summary>
            /// Starts at 1, but ConvertSubscribe always overwrites it with model.People, so a 0
            /// there is sent as 0.
            /// </summary>
            public int peopleNumber { get; set; } = 1;
            public string note { get; set; }
        }
        #endregion
    }
}
