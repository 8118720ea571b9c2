/*
 * Deserializes the backend's request-category payload into ReqRep, ReqRepCateg and Module through
 * Newtonsoft.Json property names, then maps it to the app's RequestCategory. The list overload
 * walks each category and keeps only those that the single-item overload accepts. The result holds
 * the Id and Description of every category whose type is "request", in the payload's order.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Core.BackendModels
{
    #region Request categories
    public class ReqRep
    {
        public ReqRep()
        {

        }

        [JsonProperty("categories")]
        public List<ReqRepCateg> Categories { get; set; }
    }

    public class ReqRepCateg
    {
        public ReqRepCateg()
        {

        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("deleted")]
        public bool Deleted { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("lang")]
        public string Lang { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("modules")]
        public List<Module> Modules { get; set; }
    }

    public class Module
    {
        public Module()
        {

        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
    #endregion
}

namespace Core
{
    public class RequestCategory
    {
        public RequestCategory()
        {

        }

        #region Properties
        public int Id { get; set; }

        public string Description { get; set; }
        #endregion

        #region Statics

        public static RequestCategory FromReqRep(BackendModels.ReqRepCateg item)
        {
            // The comparison ignores case, so "Request" or "REQUEST" passes, and any other type,
            // such as "report", gives null. Type must not be null here, since ToLower is called on
            // it.
            if (item.Type.ToLower() != "request")
                return null;

            return new RequestCategory
            {
                Id = item.Id,
                Description = item.Description
            };
        }

        public static List<RequestCategory> FromReqRep(BackendModels.ReqRep item)
        {
            var result = new List<RequestCategory>();

            // A null payload or a null category list gives an empty list, never null.
            if (item == null || item.Categories == null)
                return result;

            RequestCategory resultTo;

            // Example: categories typed "request", "report" and "Request" give a list holding the
            // first and third, in that order.
            foreach (var categories in item.Categories)
            {
                resultTo = FromReqRep(categories);
                if (resultTo != null)
                    result.Add(resultTo);
            }

            return result;
        }
        #endregion
    }
}
