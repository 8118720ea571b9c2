/*
 * Adds two extension helpers and declares the JSON shapes of the backend's request-and-report
 * list. GetCurrentLanguage returns the content's It member, and ToDateModel hands a CustomDate to
 * ConvertHelper.DateConvert. Requests wraps a total count together with a list of Request items,
 * each field bound to its JSON key by attribute.
 */
using System;
using System.Collections.Generic;

using TalraFen.ContentManager;

using Newtonsoft.Json;

using Core.ViewModels;
using Core.BackendModels;

using ModelNotification = TalraFen.Api.Models.NotificationModel;

namespace Core
{
    public static class FieldContentExtension
    {
        /// <summary>
        /// Reads content.It directly, so a null content throws on the member access.
        /// </summary>
        public static Language GetCurrentLanguage(this FieldsContent content)
        {
            return content.It;
        }
    }

    public static class CustomDateExtensions
    {
        public static DateModel ToDateModel(this CustomDate date)
        {
            return ConvertHelper.DateConvert(date);
        }
    }
}


namespace Core.BackendModels
{
    #region InitRequestAndReport

    public class Request
    {
        public Request()
        {

        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("date")]
        public CustomDate Date { get; set; }

        [JsonProperty("lang")]
        public string Lang { get; set; }

        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("module")]
        public int Module { get; set; }

        /// <summary>
        /// Nullable, so a request tied to no content deserializes as null rather than 0.
        /// </summary>
        [JsonProperty("contentId")]
        public int? ContentId { get; set; }

        [JsonProperty("contentTitle")]
        public string ContentTitle { get; set; }

        [JsonProperty("moduleTitle")]
        public string ModuleTitle { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

    }

    public class Requests
    {
        public Requests()
        {

        }

        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>
        /// The property name is singular but the JSON key is "requests"; the attribute links them,
        /// so renaming the property keeps the wire format.
        /// </summary>
        [JsonProperty("requests")]
        public IList<Request> Request { get; set; }
    }
    #endregion
}
