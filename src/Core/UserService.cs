/*
 * Handles the signed-in user: login, registration, password recovery, profile updates and
 * push-token registration. Each of these goes to a private subclass of the library UserService
 * that adds app-specific fields and maps between the app's UserModel and the library's models. A
 * remembered login is kept in user.bin with its password encrypted, and is decrypted again when
 * the service is created. A successful login stores the user id in the credentials, AppConfig and
 * the content manager. By default it then fetches content and the full user profile in parallel
 * and reports once both have answered. Push registration asked for before login is queued and run
 * after that profile fetch succeeds.
 */
using System;
using System.Collections.Generic;
using Core.Net;
using Core.ViewModels;
using Core.Utils;
using System.IO;
using Core.Services;
using TalraFen.Api;
using Newtonsoft.Json;
using static TalraFen.Api.WebService.UserService;
using TalraFen.ContentManager.Manager;

namespace Core
{
    public class UserService : BaseService , IUserService ,ICache
    {
        /// <summary>
        /// Key for StringCipher when saving and loading the remembered password.
        /// </summary>
        private const string PassPhrase = "YOUR_PASSPHRASE_HERE";

        /// <summary>
        /// Holds only the email and encrypted password of a remembered login.
        /// </summary>
        private static readonly string UserPath = Constants.RootPath + "/user.bin";

        /// <summary>
        /// Every account call this service makes goes through this one instance.
        /// </summary>
        private CustomUserService _customUser = new CustomUserService(99, Net.NetworkConfig.Default.BackendUrl);

        /// <summary>
        /// Actions waiting for a logged-in user; RegisterNotification fills the list and
        /// DoAllActions empties it.
        /// </summary>
        private IList<Action> _actionAfterLogin = new List<Action>();

        /// <summary>
        /// Stays -1 until a login succeeds; RegisterNotification uses it to decide whether to
        /// queue.
        /// </summary>
        public int UserId { get; private set; } = -1;
        public UserService()
        {
            if (File.Exists(UserPath))
            {
                CurrentUser=ObjectExtension.ReadFromBinaryFile<UserModel>(UserPath);
                // The stored password is encrypted, so it is decrypted before use.
                CurrentUser.Password = StringCipher.Decrypt(CurrentUser.Password, PassPhrase);
            }
        }
        public UserModel CurrentUser { get;private set; }

        public void Reset()
        {
        }

        /// <summary>
        /// Register push notifications for user
        /// </summary>
        /// <param name="token"></param>
        public void RegisterNotification(string token,ServiceCallback<bool> callback)
        {
            // Built now, and run either right away or once the user has been fetched after login.
            Action action = () =>
            {
                _customUser.RegisterNotification(CurrentUser, token, (result, error) =>
                {
                   callback?.Invoke(result, GetError(error));
                });
            };
            if (UserId == -1)
                _actionAfterLogin.Add(action);
            else
                action();
        }

        public void RecoverPassword(string email, ServiceCallback<bool> callback)
        {
            _customUser.RecoverPassword(email, (result, error) =>
            {
                callback?.Invoke(result, GetError(error));
            });
        }
        /// <summary>
        /// Login existing user
        /// </summary>
        /// <param name="user"></param>
        /// <param name="callback"></param>
        /// <param name="getContent">Try get content after login success</param>
        public void Login(UserModel user, bool remember, ServiceCallback<bool> callback,bool getContent = true)
        {
            // Set before the server answers, so CurrentUser holds these details even if login
            // fails.
            this.CurrentUser = user;
            // Remembering writes only the email and the encrypted password; not remembering
            // deletes any earlier saved login.
            if (remember)
            {
                var model = new UserModel
                {
                    Email = user.Email,
                    Password = StringCipher.Encrypt(user.Password, PassPhrase)
                };
                ObjectExtension.WriteToBinaryFile(model, UserPath);
            }
            else if (File.Exists(UserPath))
                File.Delete(UserPath);

            _customUser.Login(user, (result, error) =>
            {
                if (error != null)
                {
                    callback?.Invoke(result, GetError(error));
                    return;
                }
                // Plain credentials are kept for later use, such as Update restoring an empty
                // password.
                Models.UserCredential.Password = user.Password;
                Models.UserCredential.User = user.Email;
                // The server's user id must be numeric, since int.Parse throws otherwise; setting
                // AppConfig.UserId also saves the app config in the background.
                var id = int.Parse(_customUser.UserId);
                UserId = id;
                AppConfig.UserId = id;
                MainApp.Instance.ContentManager.ContentValues.UserId = UserId.ToString();
                // With getContent false the callback succeeds at once and queued actions stay
                // queued, since only InitializeContent runs them.
                if (getContent)
                    InitializeContent(callback);
                else
                    callback?.Invoke(true, null);
            });
        }

        public void Register(UserModel user ,RegisterType registerType, ServiceCallback<bool> callback)
        {
            _customUser.Register(user, (result, error) =>
              {
                  callback?.Invoke(result, GetError(error));
              });
        }

        /// <summary>
        /// An empty password falls back to the one kept at login or at the last update, so the
        /// update keeps the current password.
        /// </summary>
        public void Update(ServiceCallback<bool> callback)
        {
            if(string.IsNullOrEmpty(CurrentUser.Password))
                this.CurrentUser.Password = Models.UserCredential.Password;
            // Captured now so the stored password changes only when the server accepts the update.
            var password = CurrentUser.Password;
            _customUser.UpdateUser(CurrentUser,(result,error) =>
            {
                if (result)
                    Models.UserCredential.Password = password;
                callback?.Invoke(result, GetError(error));
            });
        }

        private void DoAllActions()
        {
            // Each action runs once, and the list is emptied afterwards.
            foreach (var action in _actionAfterLogin)
                action?.Invoke();
            _actionAfterLogin.Clear();
        }

        private void InitializeContent(ServiceCallback<bool> callback)
        {
            // Content and user requests run in parallel. Each callback sets its own flag, and
            // whichever finishes second reports for both, while the first stores its error in err.
            // The callback succeeds only if neither request failed; if both fail, the error of the
            // request that finished first is reported.
            bool gotContent = false;
            bool gotUser = false;
            NetError err = null;
            var cservice = new Services.ContentService();
            cservice.GetContent(null, (result, error) =>
            {
                gotContent = true;
                if (gotUser)
                {
                    if (err == null && error == null)
                        callback?.Invoke(true, null);
                    else
                        callback?.Invoke(false, err ?? error);
                    return;
                }
                err = error;

            });
            _customUser.GetUser((result, error) =>
            {
                gotUser = true;
                if (result != null)
                {
                    // The fetched profile carries no password, so the current one is copied across
                    // before replacing CurrentUser.
                    result.Password = this.CurrentUser.Password;
                    CurrentUser = result;
                    // Queued actions run once, on the first successful fetch after they were queued.
                    DoAllActions();
                }
                if (gotContent)
                {
                    if (err == null && error == null)
                        callback?.Invoke(true, null);
                    else
                        callback?.Invoke(false, err ?? ConvertHelper.ServiceErrorConvert(error));
                    return;
                }
                err = GetError(error);
            });
        }
        /// <summary>
        /// Converts a library error into the app's NetError.
        /// </summary>
        private NetError GetError(TalraFen.Api.WebService.ServiceError err)
        {
            return ConvertHelper.ServiceErrorConvert(err);
        }


   
        // rewrite main user service because of 
        // extra fields
        private class CustomUserService : TalraFen.Api.WebService.UserService
        {
            /// <summary>
            /// Passes the client id and server address on to the library service.
            /// </summary>
            public CustomUserService(int clientId, string server) : base(clientId, server)
            {
            }

            /// <summary>
            /// Registering apple push or google push notification 
            /// </summary>
            /// <param name="userModel"></param>
            public void RegisterNotification(UserModel userModel, string token, ServiceCallback<bool> callback)
            {
                // Sends the whole profile along with the token as a user update; the token goes to
                // androidToken on Android and to iosToken on every other device.
                var user = new CustomRegistrationInput();
                user.email = userModel.Email;
                user.name = TalraFen.Api.Models.UserModel.SetName(userModel.FirstName, userModel.LastName);
                user.password = userModel.Password;
                user.telberel = userModel.TELBERELMember;
                user.registrationNumber = userModel.OrderNumber;
                user.enabledNotifications = userModel.ShowNotification;
                InitDefaultFields(user);
                if (DeviceInfo.Device == DeviceType.Android)
                    user.androidToken = token;
                else
                    user.iosToken = token;

                UpdateUserInternal(user.ToJSON(), callback);
            }

            public void Login(UserModel userModel, ServiceCallback<bool> callback)
            {
                var user = new TalraFen.Api.Models.UserModel
                {
                    Email = userModel.Email,
                    Password = userModel.Password
                };

                // Calls the library's Login with a library user holding only the email and
                // password.
                Login(user, callback);
            }

            public void Register(UserModel userModel, ServiceCallback<bool> callback)
            {
                var user = ConvertUser(userModel);
                var json = user.ToJSON();
                // Registration sends the converted user as JSON.
                RegisterInternal(json, callback);
            }

            public void RecoverPassword(string email, ServiceCallback<bool> callback)
            {
                RecoverPasswordInternal(email, callback);
            }

            public void UpdateUser(UserModel userModel, ServiceCallback<bool> callback)
            {
                var user = new CustomRegistrationInput();
                user.email = userModel.Email;
                user.name = TalraFen.Api.Models.UserModel.SetName(userModel.FirstName, userModel.LastName);
                user.password = userModel.Password;
                // An empty password is sent as null instead of an empty string.
                if (string.IsNullOrEmpty(user.password))
                    user.password = null;
                user.telberel = userModel.TELBERELMember;
                user.registrationNumber = userModel.OrderNumber;
                user.enabledNotifications = userModel.ShowNotification;
                InitDefaultFields(user);

                UpdateUserInternal(user.ToJSON(), callback);
            }

            public void GetUser(ServiceCallback<UserModel> callback)
            {
                GetUserInternal((result, error) =>
                {
                    // A failed fetch passes its error straight to the caller with no user.
                    if (error != null)
                    {
                        callback?.Invoke(null, error);
                        return;
                    }
                    // The reply is read into CustomInfoOutput for the app's extra fields and
                    // converted to the library UserModel for names and email; Password is left
                    // unset.
                    var info = JsonConvert.DeserializeObject<CustomInfoOutput>(result);
                    var _info = (TalraFen.Api.Models.UserModel)info;
                    var user = new UserModel
                    {
                        TELBERELMember = info.telberel, 
                        OrderNumber = info.registrationNumber,
                        FirstName = _info.Firstname, LastName = _info.Lastname,
                        Email = _info.Email,
                        Id = info.id,
                        ShowNotification = info.enabledNotifications
                    };
                    callback?.Invoke(user, null);
                });
            }

            private CustomRegistrationInput ConvertUser(UserModel model)
            {
                var user = new CustomRegistrationInput();
                // Default fields are set first, then the user's own values.
                InitDefaultFields(user);
                user.name = TalraFen.Api.Models.UserModel.SetName(model.FirstName, model.LastName);
                user.password = model.Password;
                user.email = model.Email;
                user.telberel = model.TELBERELMember;
                user.registrationNumber = model.OrderNumber;
                return user;
            }
      


            /// <summary>
            /// Registration input with the app's extra fields added to the library's own.
            /// </summary>
            protected class CustomRegistrationInput : RegisterInput
            {
                public CustomRegistrationInput()
                {
                }

 
                public string telberel { get; set; }
                public bool enabledNotifications { get; set; }
                public string registrationNumber { get; set; }
              
            }

            /// <summary>
            /// User info reply with the app's extra fields added to the library's own.
            /// </summary>
            protected class CustomInfoOutput : UserInfoOutput
            {
                public CustomInfoOutput()
                {
                }

                public string telberel { get; set; }
                public string registrationNumber { get; set; }
                public bool isGuest { get; set; }
                public bool enabledNotifications { get; set; }
            }
        }
    }
}
