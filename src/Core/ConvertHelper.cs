/*
 * Static converters from backend and web-service types to the models used elsewhere in Core. None
 * of them keeps state; each call builds a new object or list from its argument.
 */
using TalraFen.ContentManager;
using Core.BackendModels;
using Core.Extensions;
using Core.Net;
using Core.ViewModels;
using Newtonsoft.Json;
using TalraFen.Api.WebService;
using System.Collections.Generic;
using System.Linq;
using TalraFen.Api.Models;

namespace Core
{
    public static class ConvertHelper
    {
        /// <summary>
        /// Reads the untyped value through its string form: null, "[]" or "{}" give an empty list.
        /// Otherwise the text is parsed as a JSON list of Image, and each entry becomes a URL
        /// through ImageExtension.GetUrl. Any failure while parsing or building the URLs also gives
        /// an empty list.
        /// </summary>
        public static IList<string> ImagesConvert(object imgsList)
        {
            string data = imgsList?.ToString();
            if (imgsList == null || data == "[]" || data == "{}")
            {
                return new List<string>();
            }
            try
            {
                IList<Image> imgs = JsonConvert.DeserializeObject<IList<Image>>(data);
                return imgs.Select(ImageExtension.GetUrl).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        public static NetError ServiceErrorConvert(ServiceError err)
        {
            if(err == null)
            {
                return null;
            }
            return new NetError(err.Exception, err.HaveInternet);
        }

        public static DateModel DateConvert(CustomDate date)
        {
            return new DateModel()
            {
                Date = date.Date,
                TimezoneType = date.TimezoneType,
                Timezone = date.Timezone
            };
        }

        /// <summary>
        /// Only the name and email come from the user. Address is null, mobile number and note are
        /// empty, gender is always Male and people is 1.
        /// </summary>
        public static SubscribeModel SubscribeConvert(Core.ViewModels.UserModel user)
        {
            return new SubscribeModel()
            {
                Name = TalraFen.Api.Models.UserModel.SetName(user.FirstName, user.LastName),
                Address = null,
                Email = user.Email,
                MobileNumber = string.Empty,
                Note = string.Empty,
                Gender = TalraFen.Api.Models.Gender.Male,
                People = 1
            };
        }
    }
}
