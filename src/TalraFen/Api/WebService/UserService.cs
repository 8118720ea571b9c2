/*
 * Handles account calls for one client id against a base URL: login, registration, profile update,
 * profile fetch and password recovery. Public methods turn a UserModel into a lower-case wire
 * object and serialize it, and protected Internal methods then build the request, run it and read
 * the reply into small output classes. Login and registration store the returned id in UserId,
 * which the update and fetch calls put into their URLs, so one of those two has to succeed first.
 * On failure the callback gets false or null, normally together with an error.
 */
using Core.Lang;
using TalraFen.Api.Models;
using System;
using Newtonsoft.Json;

namespace TalraFen.Api.WebService
{
    public class UserService : BaseService
    {
        private const string LoginEndPoint = "api/login-user";
        private const string RegisterEndPoint = "api/user";
        private const string UpdateEndPoint = "api/user/{0}";
        private const string InfoEndPoint = "api/user/{0}";
        private const string RecoverPasswordEndPoint = "api/recover-password";

        private readonly int ClientId;
        private readonly string BaseUrl;

        public UserService(int clientId, string baseUrl)
        {
            ClientId = clientId;
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// Set only by a successful login or registration and null until then; while it is null,
        /// GetUserInternal throws and UpdateEndPoint formats to "api/user/".
        /// </summary>
        public virtual string UserId { get; private set; }

        public void Login(UserModel user, ServiceCallback<bool> callback) 
        {
            // Serialized with Newtonsoft, so LoginInput's property names become the JSON keys as
            // written; the two token fields stay empty strings because ConvertLoginModel never
            // sets them.
            var json = JsonConvert.SerializeObject(ConvertLoginModel(user));
            LoginInternal(json, callback);
        }

        protected void LoginInternal(string json, ServiceCallback<bool> callback) 
        {     
            // The base URL and the endpoint are joined directly, so BaseUrl needs a trailing
            // slash.
            var request = CreateRequest(BaseUrl + LoginEndPoint, new HttpConfig(MethodType.Post, ContentType.Json));
            RunRequest(request, (response, err) => 
            {
                if (err != null)
                {
                    callback?.Invoke(false, err);
                    return;
                }

                var loginOutput = response.GetObject<LoginOutput>();

                // When the server reports failure, data is turned into text and used as the
                // exception message, or the message is left empty when data is null.
                if (!loginOutput.success) 
                {
                    callback?.Invoke(false, new ServiceError(new Exception(loginOutput.data?.ToString())));
                    return;
                }

                // On success data is read as the user id; whatever JSON type it has, ToString
                // gives the text kept in UserId, for example 42 becomes "42".
                UserId = loginOutput.data.ToString();

                callback?.Invoke(true, null);
            }, json);            
        }

        /// <summary>
        /// Sends the email with the client id as client_group, and reads the reply in the same
        /// success and data shape as login. A missing or unsuccessful reply gives false with a null
        /// error, unlike a failed request, which comes with one.
        /// </summary>
        protected void RecoverPasswordInternal(string email, ServiceCallback<bool> callback)
        {
            var model = new RecoverPasswordModel();
            model.client_group = ClientId.ToString();
            model.email = email;
            var json = JsonConvert.SerializeObject(model);

            var request = CreateRequest(BaseUrl + RecoverPasswordEndPoint, new HttpConfig(MethodType.Post, ContentType.Json));
            RunRequest(request, (response, err) =>
            {
                if (err != null)
                {
                    callback?.Invoke(false, err);
                    return;
                }

                var RecoverPasswordOutput = response.GetObject<LoginOutput>();

                if (RecoverPasswordOutput == null || !RecoverPasswordOutput.success)
                {
                    callback?.Invoke(false, null);
                    return;
                }

                callback?.Invoke(true, null);
            }, json);
        }

        public void Register(UserModel user, ServiceCallback<bool> callback) 
        {
            // ConvertRegisterModel adds device, token and consent fields to the user's own data.
            var json = ConvertRegisterModel(user).ToJSON();
            RegisterInternal(json, callback);
        }

        protected void RegisterInternal(string json, ServiceCallback<bool> callback) 
        {
            var request = CreateRequest(BaseUrl + RegisterEndPoint, new HttpConfig(MethodType.Post, ContentType.Json));
            RunRequest(request, (response,err) => 
            {
                if (err != null)
                {
                    callback?.Invoke(false,err);
                    return;
                }

                var registerOutput = response.GetObject<RegisterOutput>();

                // error.message becomes the exception text; when the reply has no error object,
                // the message is an empty string.
                if (!registerOutput.success)
                {
                    var errorMessage = string.Empty;
                    if (registerOutput.error != null) errorMessage = registerOutput.error.message;

                    callback?.Invoke(false, new ServiceError(new Exception(errorMessage)));
                    return;
                }

                // The new id is kept both here and in DeviceInfo.UserId; the login path sets only
                // UserId.
                UserId = registerOutput.userId.ToString();
                DeviceInfo.UserId = registerOutput.userId;

                callback?.Invoke(true, null);
            }, json);
        }

        public void UpdateUser(UserModel user, ServiceCallback<bool> callback) 
        {
            // Update sends the same body as registration, including the device, token and consent
            // defaults.
            var json = ConvertRegisterModel(user).ToJSON();
            UpdateUserInternal(json, callback);
        }

        protected void UpdateUserInternal(string json, ServiceCallback<bool> callback) 
        {
            // Sent as a POST to "api/user/" followed by the stored id, so for user 42 the path is
            // "api/user/42".
            var request = CreateRequest(BaseUrl + string.Format(UpdateEndPoint, UserId), new HttpConfig(MethodType.Post, ContentType.Json));
            RunRequest(request, (response, err) =>
            {
                if (err != null)
                {
                    callback?.Invoke(false, err);
                    return;
                }

                var registerOutput = response.GetObject<RegisterOutput>();

                if (!registerOutput.success)
                {
                    var errorMessage = string.Empty;
                    if (registerOutput.error != null) errorMessage = registerOutput.error.message;

                    callback?.Invoke(false, new ServiceError(new Exception(errorMessage)));
                    return;
                }

                callback?.Invoke(true, null);
            }, json);
        }

        /// <summary>
        /// Takes the raw JSON from GetUserInternal, deserializes it into UserInfoOutput inside the
        /// callback, and turns it into a UserModel through that class's implicit operator.
        /// </summary>
        public void GetUser(ServiceCallback<UserModel> callback) 
        {
            GetUserInternal((result, error) => 
            {
                if (error != null)
                {
                    callback?.Invoke(null, error);
                    return;
                }

                UserModel user = (UserModel)JsonConvert.DeserializeObject<UserInfoOutput>(result);
                callback?.Invoke(user, null);
            });
        }

        /// <summary>
        /// Throws at once, before any request is made and without calling back, when no user id is
        /// stored.
        /// </summary>
        protected void GetUserInternal(ServiceCallback<string> callback) 
        {
            if (string.IsNullOrEmpty(UserId))
                throw new Exception("You need to log before accessing this method");

            // Uses a default HttpConfig, while the other calls pass an explicit method and content
            // type; the body is empty.
            var request = CreateRequest(BaseUrl + string.Format(InfoEndPoint, UserId), new HttpConfig());
            RunRequest(request, (response, err) => 
            {
                if (err != null)
                {
                    callback?.Invoke(null, err);
                    return;
                }

                var userInfoJson = response.GetJSON();
                // The JSON is read before the validity check so that an invalid reply can pass its
                // text on as the error message.
                if (!response.IsValid()) 
                {
                    callback?.Invoke(null, new ServiceError(new Exception(userInfoJson)));
                    return;
                }

                callback?.Invoke(userInfoJson, null);
            }, string.Empty);
        }

        /// <summary>
        /// client_id and imei come from the service and the device, not from the model.
        /// </summary>
        protected LoginInput ConvertLoginModel(UserModel model) 
        {
            return new LoginInput 
            {
                email = model.Email,
                password = model.Password,
                client_id = ClientId.ToString(),
                imei = DeviceInfo.DeviceID
            };
        }

        /// <summary>
        /// Device defaults are filled first and the user's fields after them. The address parts are
        /// copied only when an Address exists; otherwise they stay empty strings, and cap is never
        /// set here.
        /// </summary>
        RegisterInput ConvertRegisterModel(UserModel model) 
        {
            var inp = new RegisterInput();
            InitDefaultFields(inp);

            inp.email = model.Email;
            inp.name = UserModel.SetName(model.Firstname, model.Lastname);
            inp.password = model.Password;
            inp.lang = model.Language;
            // The enum name is lower-cased, for example Female becomes "female".
            inp.gender = model.Gender.ToString().ToLower();
            inp.registrationType = model.RegistrationType;

            if (model.Address != null)
            {
                inp.address = model.Address.Street;
                inp.city = model.Address.City;
                inp.country = model.Address.Country;
                inp.prov = model.Address.Province;
            }

            return inp;
        }

        /// <summary>
        /// Consent flags are sent as text: privacy and auth privacy "1", geo-marketing "0". The
        /// notification token goes to androidToken on Android and to iosToken for every other
        /// device type; the other token field stays empty.
        /// </summary>
        protected void InitDefaultFields(RegisterInput inp) 
        {
            inp.phoneModel = DeviceInfo.PhoneModel;
            inp.imei = DeviceInfo.DeviceID;
            inp.dateInstalled = DeviceInfo.InstallationDate;
            inp.authPrivacyFlag = "1";
            inp.privacyFlag = "1";
            inp.geoMarketing = "0";

            if (DeviceInfo.Device == DeviceType.Android) inp.androidToken = DeviceInfo.NotificationToken;
            else inp.iosToken = DeviceInfo.NotificationToken;

            inp.client_id = ClientId.ToString();
        }

        #region Requests

        /// <summary>
        /// Each property name becomes a JSON key as written, and every field defaults to an empty
        /// string, so unset ones are sent as "" rather than null.
        /// </summary>
        protected class LoginInput 
        {
            public string email { get; set; } = string.Empty;
            public string password { get; set; } = string.Empty;
            public string ios_token { get; set; } = string.Empty;
            public string android_token { get; set; } = string.Empty;
            public string client_id { get; set; } = string.Empty;
            public string imei { get; set; } = string.Empty;
        }

        /// <summary>
        /// Shared by login and password recovery; data is an object, so whatever JSON value arrives
        /// is kept and turned into text later.
        /// </summary>
        protected class LoginOutput 
        {
            public bool success { get; set; }
            public object data { get; set; }
        }

        /// <summary>
        /// Every field starts as an empty string, so any field the converters skip, such as cap,
        /// still goes out as "".
        /// </summary>
        protected class RegisterInput
        {
            public string client_id { get; set; } = string.Empty;
            public string imei { get; set; } = string.Empty;
            public string phoneModel { get; set; } = string.Empty;
            public string lang { get; set; } = string.Empty;
            public string name { get; set; } = string.Empty;
            public string email { get; set; } = string.Empty;
            public string password { get; set; } = string.Empty;
            public string city { get; set; } = string.Empty;
            public string prov { get; set; } = string.Empty;
            public string cap { get; set; } = string.Empty;
            public string address { get; set; } = string.Empty;
            public string country { get; set; } = string.Empty;
            public string gender { get; set; } = string.Empty;
            public string privacyFlag { get; set; } = string.Empty;
            public string authPrivacyFlag { get; set; } = string.Empty;
            public string geoMarketing { get; set; } = string.Empty;
            public string androidToken { get; set; } = string.Empty;
            public string iosToken { get; set; } = string.Empty;
            public string dateInstalled { get; set; } = string.Empty;
            public string registrationType { get; set; } = string.Empty;
        }

        /// <summary>
        /// userId is an int here, while the UserId property holds it as a string.
        /// </summary>
        protected class RegisterOutput
        {
            public bool success { get; set; }
            public int userId { get; set; }
            public ErrorOutput error { get; set; }
        }

        /// <summary>
        /// Nested date shape used by dateInstalled and dateUninstalled in the profile reply.
        /// </summary>
        protected class DateInfo
        {
            public string date { get; set; }
            public int timezone_type { get; set; }
            public string timezone { get; set; }
        }

        /// <summary>
        /// Full profile reply; only id, name, email, lang, gender and registrationType reach
        /// UserModel, through the operator below.
        /// </summary>
        protected class UserInfoOutput
        {
            public int id { get; set; }
            public string imei { get; set; }
            public string phoneModel { get; set; }
            public string lang { get; set; }
            public string email { get; set; }
            public string mobileNumber { get; set; }
            public string name { get; set; }
            public string address { get; set; }
            public string cap { get; set; }
            public string city { get; set; }
            public string prov { get; set; }
            public string country { get; set; }
            public string gender { get; set; }
            public bool privacyFlag { get; set; }
            public bool authPrivacyFlag { get; set; }
            public string androidToken { get; set; }
            public string iosToken { get; set; }
            public DateInfo dateInstalled { get; set; }
            public object salesAgent { get; set; }
            public DateInfo dateUninstalled { get; set; }
            public object uninstalled { get; set; }
            public string registrationType { get; set; }
            public bool notificationInstall { get; set; }
            public bool notificationOrderBooking { get; set; }
            public bool notificationEventConfirmation { get; set; }
            public bool notificationInviteFriend { get; set; }
            public bool geoMarketing { get; set; }
            public object lastUpdate { get; set; }
            public object lastUpdateDate { get; set; }

            /// <summary>
            /// The name is split by UserModel.GetName. Gender compares exactly with "male", so
            /// "male" gives Male, and anything else, including "Male" or null, gives Female.
            /// </summary>
            public static implicit operator UserModel(UserInfoOutput info) 
            {
                var name = UserModel.GetName(info.name);
                return new UserModel
                {
                    Id = info.id,
                    Firstname = name.Firstname,
                    Lastname = name.Lastname,
                    Email = info.email,
                    Language = info.lang,
                    Gender = (info.gender == "male" ? Gender.Male : Gender.Female),
                    RegistrationType = info.registrationType
                };
            }
        }

        #endregion
    }
}
