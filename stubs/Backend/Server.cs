// Stands in for the app's backend server: the api, backend and content hosts that the TalraFen
// client calls (inventory/talrafen.md §2), replaced here by one HttpListener server. Its state
// starts from a JSON data file and lives in memory; every answer is computed from that state.
// Images are served from the "images" folder beside the data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class User
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("email")] public string Email { get; set; }
        [JsonProperty("password")] public string Password { get; set; }
        /// <summary>"First,Last", as the client sends and reads it.</summary>
        [JsonProperty("name")] public string Name { get; set; } = ",";
        [JsonProperty("lang")] public string Lang { get; set; } = "it";
        [JsonProperty("gender")] public string Gender { get; set; } = "";
        [JsonProperty("registrationType")] public string RegistrationType { get; set; } = "";
        [JsonProperty("telberel")] public string Telberel { get; set; } = "";
        [JsonProperty("registrationNumber")] public string RegistrationNumber { get; set; } = "";
        [JsonProperty("enabledNotifications")] public bool EnabledNotifications { get; set; }
        [JsonProperty("imei")] public string Imei { get; set; } = "";
        [JsonProperty("phoneModel")] public string PhoneModel { get; set; } = "";
        [JsonProperty("mobileNumber")] public string MobileNumber { get; set; } = "";
        [JsonProperty("address")] public string Address { get; set; } = "";
        [JsonProperty("cap")] public string Cap { get; set; } = "";
        [JsonProperty("city")] public string City { get; set; } = "";
        [JsonProperty("prov")] public string Prov { get; set; } = "";
        [JsonProperty("country")] public string Country { get; set; } = "";
        [JsonProperty("privacyFlag")] public bool PrivacyFlag { get; set; }
        [JsonProperty("authPrivacyFlag")] public bool AuthPrivacyFlag { get; set; }
        [JsonProperty("geoMarketing")] public bool GeoMarketing { get; set; }
        [JsonProperty("androidToken")] public string AndroidToken { get; set; } = "";
        [JsonProperty("iosToken")] public string IosToken { get; set; } = "";
        [JsonProperty("dateInstalled")] public string DateInstalled { get; set; }

        [JsonIgnore] public string FirstName => (Name ?? "").Split(',')[0];
        [JsonIgnore] public string LastName => (Name ?? "").Split(',').ElementAtOrDefault(1);
        [JsonIgnore] public bool IsGuest => string.IsNullOrEmpty(Telberel) && string.IsNullOrEmpty(RegistrationNumber);
    }

    public class ChatImage
    {
        [JsonProperty("path")] public string Path { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public class ChatMessage
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        /// <summary>"app" (the user) or "web" (the operator).</summary>
        [JsonProperty("sender")] public string Sender { get; set; }
        [JsonProperty("gps")] public string Gps { get; set; } = "null";
        [JsonProperty("date"), JsonConverter(typeof(SqlDateConverter))] public DateTime Date { get; set; }
        [JsonProperty("images")] public List<ChatImage> Images { get; set; } = new List<ChatImage>();
    }

    public class ChatRequest
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("userId")] public int UserId { get; set; }
        [JsonProperty("date"), JsonConverter(typeof(SqlDateConverter))] public DateTime Date { get; set; }
        [JsonProperty("lang")] public string Lang { get; set; }
        [JsonProperty("categoryId")] public int CategoryId { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("module")] public int Module { get; set; }
        [JsonProperty("contentId")] public int? ContentId { get; set; }
        /// <summary>"rr_open" or "rr_closed".</summary>
        [JsonProperty("status")] public string Status { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        /// <summary>In the order they were written.</summary>
        [JsonProperty("messages")] public List<ChatMessage> Messages { get; set; } = new List<ChatMessage>();
    }

    public class Subscription
    {
        [JsonProperty("event")] public int Event { get; set; }
        [JsonProperty("user")] public int User { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("email")] public string Email { get; set; }
        [JsonProperty("address")] public string Address { get; set; }
        [JsonProperty("mobileNumber")] public string MobileNumber { get; set; }
        [JsonProperty("gender")] public string Gender { get; set; }
        [JsonProperty("peopleNumber")] public int PeopleNumber { get; set; } = 1;
        [JsonProperty("note")] public string Note { get; set; }
        [JsonProperty("date"), JsonConverter(typeof(SqlDateConverter))] public DateTime Date { get; set; }
    }

    /// <summary>One user's answer to one question; a new answer replaces the old one.</summary>
    public class SurveyAnswerRecord
    {
        [JsonProperty("user")] public int User { get; set; }
        [JsonProperty("survey")] public int Survey { get; set; }
        [JsonProperty("event")] public int? Event { get; set; }
        [JsonProperty("speech")] public int? Speech { get; set; }
        [JsonProperty("question")] public int Question { get; set; }
        /// <summary>"answer1" .. "answer5".</summary>
        [JsonProperty("answer")] public string Answer { get; set; }
        [JsonProperty("date"), JsonConverter(typeof(SqlDateConverter))] public DateTime Date { get; set; }
    }

    public class NotificationMark
    {
        [JsonProperty("id")] public int Id { get; set; }
        /// <summary>The dates as the client sent them.</summary>
        [JsonProperty("dateDelivered")] public string DateDelivered { get; set; }
        [JsonProperty("dateRead")] public string DateRead { get; set; }
    }

    public class SqlDateConverter : JsonConverter<DateTime>
    {
        public const string Format = "yyyy-MM-dd HH:mm:ss";

        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
            => reader.Value is DateTime d ? d : DateTime.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
            => writer.WriteValue(value.ToString(Format, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The backend: one HttpListener on http://127.0.0.1:PORT/ serving the api, backend and content
    /// paths. Public members give tests read access to the state; lock <see cref="SyncRoot"/> while
    /// the server runs.
    /// </summary>
    public class Server : IDisposable
    {
        private class DataFile
        {
            [JsonProperty("clientId")] public int ClientId { get; set; } = 99;
            [JsonProperty("users")] public List<User> Users { get; set; } = new List<User>();
            [JsonProperty("closedSurveys")] public List<int> ClosedSurveys { get; set; } = new List<int>();
            [JsonProperty("surveyAnswers")] public List<SurveyAnswerRecord> SurveyAnswers { get; set; } = new List<SurveyAnswerRecord>();
            [JsonProperty("subscriptions")] public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
            [JsonProperty("requestCategories")] public JArray RequestCategories { get; set; } = new JArray();
            [JsonProperty("requests")] public List<ChatRequest> Requests { get; set; } = new List<ChatRequest>();
            [JsonProperty("notifications")] public List<NotificationMark> Notifications { get; set; } = new List<NotificationMark>();
            [JsonProperty("content")] public JObject Content { get; set; } = new JObject();
        }

        private class Reply
        {
            public int Status;
            public byte[] Body;
            public string ContentType;
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        private const string RequestImagesPath = "resources/requests/";

        private readonly object _sync = new object();
        private readonly string _imagesDir;
        private readonly Dictionary<string, byte[]> _uploads = new Dictionary<string, byte[]>();
        private HttpListener _listener;
        private Thread _loop;

        public Server(string dataFile, int port)
        {
            var data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(dataFile), Settings);
            _imagesDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "images");
            Port = port != 0 ? port : FreePort();
            ClientId = data.ClientId;
            Users = data.Users;
            ClosedSurveys = new HashSet<int>(data.ClosedSurveys);
            SurveyAnswers = data.SurveyAnswers;
            Subscriptions = data.Subscriptions;
            RequestCategories = data.RequestCategories;
            Requests = data.Requests;
            Notifications = data.Notifications.ToDictionary(n => n.Id);
            Content = data.Content;
        }

        #region State

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>Where each request is logged, one line each; null for none.</summary>
        public TextWriter Log { get; set; }
        public object SyncRoot => _sync;

        public int ClientId { get; }
        /// <summary>The content JSON served to the client (#37).</summary>
        public JObject Content { get; }
        public List<User> Users { get; }
        public HashSet<int> ClosedSurveys { get; }
        public List<SurveyAnswerRecord> SurveyAnswers { get; }
        public List<Subscription> Subscriptions { get; }
        public JArray RequestCategories { get; }
        public List<ChatRequest> Requests { get; }
        public Dictionary<int, NotificationMark> Notifications { get; }
        /// <summary>Emails for which a password recovery was asked, in order.</summary>
        public List<string> PasswordRecoveries { get; } = new List<string>();

        public User FindUser(int id) => Users.FirstOrDefault(u => u.Id == id);

        public User FindUser(string email) =>
            Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Question id → counts of answer1..answer5 (index 0..4) for one survey.</summary>
        public Dictionary<int, int[]> CountAnswers(int surveyId)
        {
            lock (_sync)
            {
                var result = new Dictionary<int, int[]>();
                foreach (var item in FindSurvey(surveyId)?["items"] ?? new JArray())
                    result[(int)item["id"]] = new int[5];
                foreach (var a in SurveyAnswers.Where(a => a.Survey == surveyId))
                {
                    if (!result.TryGetValue(a.Question, out var counts))
                        result[a.Question] = counts = new int[5];
                    var i = AnswerIndex(a.Answer);
                    if (i >= 0)
                        counts[i]++;
                }
                return result;
            }
        }

        #endregion

        #region Listener

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _loop = new Thread(Loop) { IsBackground = true, Name = "Backend" };
            _loop.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
                return;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            _loop?.Join(2000);
        }

        public void Dispose() => Stop();

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void Loop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = ctx.Request.RawUrl.Split('?')[0];
                var seg = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                lock (_sync)
                    reply = Route(ctx.Request.HttpMethod, seg, body);
            }
            catch (Exception e)
            {
                reply = Json(500, Fail(e.Message));
            }

            var log = Log;
            if (log != null)
                lock (log)
                    log.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + reply.Status);

            try
            {
                var res = ctx.Response;
                res.StatusCode = reply.Status;
                res.ContentType = reply.ContentType;
                res.ContentLength64 = reply.Body.Length;
                res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                res.Close();
            }
            catch (Exception) { }
        }

        #endregion

        #region Routing

        private Reply Route(string method, string[] seg, string body)
        {
            bool get = method == "GET", post = method == "POST";
            int n = seg.Length;
            string S(int i) => i < n ? seg[i] : null;

            if (S(0) != "api")
                return get ? Image(seg) : Json(405, Fail("method"));

            switch (S(1))
            {
                case "login-user" when post && n == 2: return Login(body);
                case "user" when post && n == 2: return Register(body);
                case "user" when n == 3 && Id(S(2), out var uid):
                    return get ? GetUser(uid) : post ? UpdateUser(uid, body) : Json(405, Fail("method"));
                case "recover-password" when post && n == 2: return RecoverPassword(body);
                case "client" when get && n == 5 && S(3) == "modules" && Id(S(2), out var cid) && Id(S(4), out var cu):
                    return ClientContent(cid, cu);
                case "event-confirm" when post && n == 4 && Id(S(2), out var eid) && Id(S(3), out var eu):
                    return EventConfirm(eid, eu, body);
                case "get-survey-answer-report" when get && n == 3 && Id(S(2), out var sid):
                    return SurveyReport(sid);
                case "answer-survey" when post && n == 2: return AnswerSurvey(body);
                case "notification" when post && n == 4 && S(2) == "edit" && Id(S(3), out var nid):
                    return NotificationEdit(nid, body);
                case "request-report" when n == 4 && Id(S(3), out var x):
                    switch (S(2))
                    {
                        case "request-categories" when get: return RequestCategoriesOf(x);
                        case "all" when post: return RequestsOf(x, body);
                        case "new" when post: return NewRequest(x, body);
                        case "request-get-answers" when post: return RequestMessages(x, body);
                        case "answer" when post: return AnswerRequest(x, body);
                    }
                    break;
            }
            return Json(404, Fail("Risorsa non trovata"));
        }

        private static bool Id(string s, out int id) => int.TryParse(s, NumberStyles.Integer, Inv, out id);

        private static Reply Json(int status, JToken body) => new Reply
        {
            Status = status,
            Body = new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None)),
            ContentType = "application/json; charset=utf-8"
        };

        private static Reply Ok(JToken body) => Json(200, body);

        private static JObject Fail(string message, int code = 0) =>
            new JObject { ["success"] = false, ["error"] = new JObject { ["code"] = code, ["message"] = message } };

        /// <summary>The failure shape the TalraFen login and recover calls read: success + data.</summary>
        private static JObject FailData(JToken data) => new JObject { ["success"] = false, ["data"] = data };

        /// <summary>The failure shape of register and update: success + userId + error.</summary>
        private static JObject FailUser(int code, string message) =>
            new JObject { ["success"] = false, ["userId"] = 0, ["error"] = new JObject { ["code"] = code, ["message"] = message } };

        private static JObject ParseBody(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                    return JObject.Load(reader);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static Reply BadBody() => Json(400, Fail("JSON non valido"));

        private static string Str(JObject o, string key)
        {
            var t = o?[key];
            return t == null || t.Type == JTokenType.Null ? null : (string)t;
        }

        private static int? Int(JObject o, string key)
        {
            var s = Str(o, key);
            return int.TryParse(s, NumberStyles.Integer, Inv, out var i) ? i : (int?)null;
        }

        private static bool? Flag(JObject o, string key)
        {
            var s = Str(o, key)?.ToLowerInvariant();
            if (s == null || s == "") return null;
            return s == "1" || s == "true";
        }

        private static DateTime Now()
        {
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        private static JObject DateJson(DateTime d) => new JObject
        {
            ["date"] = d.ToString(SqlDateConverter.Format, Inv),
            ["timezone_type"] = 3,
            ["timezone"] = "Europe/Rome"
        };

        private static int AnswerIndex(string key) =>
            key != null && key.StartsWith("answer") && int.TryParse(key.Substring(6), out var i) && i >= 1 && i <= 5 ? i - 1 : -1;

        #endregion

        #region Content lookups

        private JObject EventsModule =>
            Content["client_modules"]?.OfType<JObject>().FirstOrDefault(m => (string)m["type"] == "events");

        private JObject FindEvent(int id) =>
            EventsModule?["fields_content"]?["it"]?["events"]?.OfType<JObject>().FirstOrDefault(e => (int?)e["id"] == id);

        private JObject FindSurvey(int id) =>
            EventsModule?["fields_content"]?["surveys"]?.OfType<JObject>().FirstOrDefault(s => (int?)s["id"] == id);

        private JObject FindSpeech(int id) =>
            EventsModule?["fields_content"]?["speeches"]?.OfType<JObject>().FirstOrDefault(s => (int?)s["id"] == id);

        private JObject MenuEntry(Func<JObject, bool> match) =>
            Content["main_menu"]?.OfType<JObject>().FirstOrDefault(match);

        private int? RequestReportModule => (int?)MenuEntry(m => (string)m["type"] == "request-report")?["id"];

        private int NextMessageId() => Requests.SelectMany(r => r.Messages).Select(m => m.Id).DefaultIfEmpty(0).Max() + 1;

        #endregion

        #region Users (#32-#36)

        private Reply Login(string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            if (Str(b, "client_id") != ClientId.ToString(Inv))
                return Ok(FailData("Cliente sconosciuto"));
            var user = FindUser(Str(b, "email"));
            if (user == null)
                return Ok(FailData("Email non registrata"));
            if (user.Password != Str(b, "password"))
                return Ok(FailData("Password errata"));
            if (!string.IsNullOrEmpty(Str(b, "android_token"))) user.AndroidToken = Str(b, "android_token");
            if (!string.IsNullOrEmpty(Str(b, "ios_token"))) user.IosToken = Str(b, "ios_token");
            if (!string.IsNullOrEmpty(Str(b, "imei"))) user.Imei = Str(b, "imei");
            return Ok(new JObject { ["success"] = true, ["data"] = user.Id });
        }

        private Reply Register(string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            if (Str(b, "client_id") != ClientId.ToString(Inv))
                return Ok(FailUser(3, "Cliente sconosciuto"));
            var email = Str(b, "email")?.Trim();
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
                return Ok(FailUser(2, "Email non valida"));
            if (string.IsNullOrEmpty(Str(b, "password")))
                return Ok(FailUser(2, "Password obbligatoria"));
            if (FindUser(email) != null)
                return Ok(FailUser(1, "Email già registrata"));

            var user = new User { Id = Users.Select(u => u.Id).DefaultIfEmpty(0).Max() + 1, Email = email };
            Apply(user, b);
            Users.Add(user);
            return Ok(new JObject { ["success"] = true, ["userId"] = user.Id });
        }

        private Reply UpdateUser(int id, string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            var user = FindUser(id);
            if (user == null)
                return Ok(FailUser(4, "Utente non trovato"));
            var email = Str(b, "email")?.Trim();
            if (email != null)
            {
                if (email == "" || !email.Contains("@"))
                    return Ok(FailUser(2, "Email non valida"));
                var other = FindUser(email);
                if (other != null && other != user)
                    return Ok(FailUser(1, "Email già registrata"));
                user.Email = email;
            }
            Apply(user, b);
            return Ok(new JObject { ["success"] = true, ["userId"] = user.Id });
        }

        /// <summary>
        /// Copies the fields of a register/update body. Membership fields and the notification
        /// switch are taken as sent (empty clears them); the others only when non-empty, since the
        /// client sends empty strings for fields it has no value for; a null password keeps it.
        /// </summary>
        private static void Apply(User user, JObject b)
        {
            string Keep(string key, string old) => string.IsNullOrEmpty(Str(b, key)) ? old : Str(b, key);

            user.Password = Keep("password", user.Password);
            user.Name = Keep("name", user.Name);
            if (b["telberel"] != null) user.Telberel = Str(b, "telberel") ?? "";
            if (b["registrationNumber"] != null) user.RegistrationNumber = Str(b, "registrationNumber") ?? "";
            if (Flag(b, "enabledNotifications") is bool notify) user.EnabledNotifications = notify;
            user.Lang = Keep("lang", user.Lang);
            user.Gender = Keep("gender", user.Gender);
            user.RegistrationType = Keep("registrationType", user.RegistrationType);
            user.Imei = Keep("imei", user.Imei);
            user.PhoneModel = Keep("phoneModel", user.PhoneModel);
            user.MobileNumber = Keep("mobileNumber", user.MobileNumber);
            user.Address = Keep("address", user.Address);
            user.Cap = Keep("cap", user.Cap);
            user.City = Keep("city", user.City);
            user.Prov = Keep("prov", user.Prov);
            user.Country = Keep("country", user.Country);
            user.AndroidToken = Keep("androidToken", user.AndroidToken);
            user.IosToken = Keep("iosToken", user.IosToken);
            user.DateInstalled = Keep("dateInstalled", user.DateInstalled);
            if (Flag(b, "privacyFlag") is bool p) user.PrivacyFlag = p;
            if (Flag(b, "authPrivacyFlag") is bool ap) user.AuthPrivacyFlag = ap;
            if (Flag(b, "geoMarketing") is bool g) user.GeoMarketing = g;
        }

        private Reply GetUser(int id)
        {
            var u = FindUser(id);
            if (u == null)
                return Json(404, Fail("Utente non trovato"));
            JToken installed = JValue.CreateNull();
            if (DateTime.TryParse(u.DateInstalled, Inv, DateTimeStyles.None, out var d))
                installed = DateJson(d);
            return Ok(new JObject
            {
                ["id"] = u.Id,
                ["imei"] = u.Imei,
                ["phoneModel"] = u.PhoneModel,
                ["lang"] = u.Lang,
                ["email"] = u.Email,
                ["mobileNumber"] = u.MobileNumber,
                ["name"] = u.Name ?? ",",
                ["address"] = u.Address,
                ["cap"] = u.Cap,
                ["city"] = u.City,
                ["prov"] = u.Prov,
                ["country"] = u.Country,
                ["gender"] = u.Gender,
                ["privacyFlag"] = u.PrivacyFlag,
                ["authPrivacyFlag"] = u.AuthPrivacyFlag,
                ["androidToken"] = u.AndroidToken,
                ["iosToken"] = u.IosToken,
                ["dateInstalled"] = installed,
                ["salesAgent"] = false,
                ["dateUninstalled"] = null,
                ["uninstalled"] = false,
                ["registrationType"] = u.RegistrationType,
                ["notificationInstall"] = u.EnabledNotifications,
                ["notificationOrderBooking"] = u.EnabledNotifications,
                ["notificationEventConfirmation"] = u.EnabledNotifications,
                ["notificationInviteFriend"] = u.EnabledNotifications,
                ["geoMarketing"] = u.GeoMarketing,
                ["lastUpdate"] = Content["lastUpdate"]?.DeepClone(),
                ["lastUpdateDate"] = null,
                ["telberel"] = u.Telberel,
                ["registrationNumber"] = u.RegistrationNumber,
                ["isGuest"] = u.IsGuest,
                ["enabledNotifications"] = u.EnabledNotifications
            });
        }

        private Reply RecoverPassword(string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            var user = FindUser(Str(b, "email"));
            if (user == null)
                return Ok(FailData("Email non registrata"));
            PasswordRecoveries.Add(user.Email);
            return Ok(new JObject { ["success"] = true, ["data"] = "Email di recupero inviata a " + user.Email });
        }

        #endregion

        #region Content, events, surveys (#37, #39, #40, #43)

        private Reply ClientContent(int clientId, int userId)
        {
            if (clientId != ClientId)
                return Json(404, Fail("Cliente sconosciuto"));
            if (FindUser(userId) == null)
                return Json(404, Fail("Utente non trovato"));
            return Ok(Content);
        }

        private Reply EventConfirm(int eventId, int userId, string body)
        {
            var ev = FindEvent(eventId);
            if (ev == null)
                return Json(404, Fail("Evento non trovato"));
            var user = FindUser(userId);
            if (user == null)
                return Json(404, Fail("Utente non trovato"));
            if ((int?)ev["canConfirm"] == 0)
                return Json(409, Fail("Iscrizioni chiuse"));
            var b = ParseBody(body) ?? new JObject();

            Subscriptions.RemoveAll(s => s.Event == eventId && s.User == userId);
            Subscriptions.Add(new Subscription
            {
                Event = eventId,
                User = userId,
                Name = Str(b, "name") ?? user.Name,
                Email = Str(b, "email") ?? user.Email,
                Address = Str(b, "address"),
                MobileNumber = Str(b, "mobileNumber"),
                Gender = Str(b, "gender"),
                PeopleNumber = Int(b, "peopleNumber") ?? 1,
                Note = Str(b, "note"),
                Date = Now()
            });
            var people = Subscriptions.Where(s => s.Event == eventId).Sum(s => s.PeopleNumber);
            return Ok(new JObject { ["success"] = true, ["data"] = new JObject { ["event"] = eventId, ["user"] = userId, ["peopleNumber"] = people } });
        }

        private Reply SurveyReport(int surveyId)
        {
            var survey = FindSurvey(surveyId);
            if (survey == null)
                return Json(404, Fail("Questionario non trovato"));
            if (!ClosedSurveys.Contains(surveyId))
                return Ok(FailData(new JObject { ["answers"] = "open" }));

            var answers = new JObject();
            foreach (var pair in CountAnswers(surveyId))
            {
                var item = survey["items"]?.OfType<JObject>().FirstOrDefault(i => (int?)i["id"] == pair.Key);
                var q = new JObject();
                for (int i = 0; i < 5; i++)
                {
                    var key = "answer" + (i + 1);
                    q[key] = string.IsNullOrEmpty(Str(item, key)) && pair.Value[i] == 0 ? JValue.CreateNull() : new JValue(pair.Value[i]);
                }
                answers[pair.Key.ToString(Inv)] = q;
            }
            return Ok(new JObject { ["success"] = true, ["data"] = new JObject { ["answers"] = answers } });
        }

        private Reply AnswerSurvey(string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            var userId = Int(b, "user") ?? 0;
            if (FindUser(userId) == null)
                return Ok(FailData("Utente non trovato"));
            var surveyId = Int(b, "survey") ?? 0;
            var survey = FindSurvey(surveyId);
            if (survey == null)
                return Ok(FailData("Questionario non trovato"));
            if (ClosedSurveys.Contains(surveyId))
                return Ok(FailData("Questionario chiuso"));

            int? eventId = Int(b, "event"), speechId = Int(b, "speech");
            var ev = eventId.HasValue ? FindEvent(eventId.Value) : null;
            if (eventId.HasValue && ev == null)
                return Ok(FailData("Evento non trovato"));
            if (speechId.HasValue)
            {
                var speech = FindSpeech(speechId.Value);
                if (speech == null || (int?)speech["survey"] != surveyId)
                    return Ok(FailData("Il questionario non appartiene all'intervento"));
                if (ev != null && !(ev["speeches"]?.Any(s => (int?)s == speechId) ?? false))
                    return Ok(FailData("L'intervento non appartiene all'evento"));
            }
            else if (ev != null && (int?)ev["eventSurvey"] != surveyId)
                return Ok(FailData("Il questionario non appartiene all'evento"));

            var items = b["items"] as JArray;
            if (items == null || items.Count == 0)
                return Ok(FailData("Nessuna risposta"));
            var answers = new List<SurveyAnswerRecord>();
            foreach (var it in items.OfType<JObject>())
            {
                var qid = Int(it, "id") ?? 0;
                var answer = Str(it, "answer");
                var question = survey["items"]?.OfType<JObject>().FirstOrDefault(q => (int?)q["id"] == qid);
                if (question == null)
                    return Ok(FailData("Domanda non trovata: " + qid));
                if (AnswerIndex(answer) < 0 || string.IsNullOrEmpty(Str(question, answer)))
                    return Ok(FailData("Risposta non valida: " + answer));
                answers.Add(new SurveyAnswerRecord
                {
                    User = userId, Survey = surveyId, Event = eventId, Speech = speechId, Question = qid, Answer = answer, Date = Now()
                });
            }
            foreach (var a in answers)
            {
                SurveyAnswers.RemoveAll(o => o.User == a.User && o.Survey == a.Survey && o.Event == a.Event && o.Speech == a.Speech && o.Question == a.Question);
                SurveyAnswers.Add(a);
            }
            return Ok(new JObject { ["success"] = true, ["data"] = new JObject { ["survey"] = surveyId, ["answered"] = answers.Count } });
        }

        #endregion

        #region Requests / chat (#6, #15-#18)

        private Reply RequestCategoriesOf(int module)
        {
            if (module != RequestReportModule)
                return Json(404, Fail("Modulo non trovato"));
            return Ok(new JObject { ["categories"] = RequestCategories });
        }

        private JObject RequestJson(ChatRequest r) => new JObject
        {
            ["id"] = r.Id,
            ["date"] = DateJson(r.Date),
            ["lang"] = r.Lang,
            ["categoryId"] = r.CategoryId,
            ["type"] = r.Type,
            ["module"] = r.Module,
            ["contentId"] = r.ContentId,
            ["contentTitle"] = r.ContentId.HasValue ? (string)FindEvent(r.ContentId.Value)?["title"] : null,
            ["moduleTitle"] = (string)MenuEntry(m => (int?)m["id"] == r.Module)?["name"],
            ["status"] = r.Status,
            ["title"] = r.Title
        };

        private Reply RequestsOf(int module, string body)
        {
            if (module != RequestReportModule)
                return Json(404, Fail("Modulo non trovato"));
            var b = ParseBody(body);
            if (b == null) return BadBody();
            var userId = Int(b, "user_id");
            if (userId == null)
                return Json(400, Fail("user_id mancante"));
            var type = Str(b, "type") ?? "request";
            int limit = Math.Max(0, Int(b, "limit") ?? 10), offset = Math.Max(0, Int(b, "offset") ?? 0);

            var mine = Requests.Where(r => r.UserId == userId && r.Type == type)
                .OrderByDescending(r => r.Date).ThenByDescending(r => r.Id).ToList();
            return Ok(new JObject
            {
                ["total"] = mine.Count,
                ["requests"] = new JArray(mine.Skip(offset).Take(limit).Select(RequestJson))
            });
        }

        /// <summary>Decodes the {"0":{name,data}} images of a message into in-memory uploads.</summary>
        private List<ChatImage> StoreImages(int requestId, int messageId, JToken images)
        {
            var result = new List<ChatImage>();
            var i = 0;
            foreach (var img in (images as JObject)?.Properties().Select(p => p.Value).OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var data = Str(img, "data");
                if (string.IsNullOrEmpty(data))
                    continue;
                var bytes = Convert.FromBase64String(data);
                var name = Path.GetFileName(Str(img, "name") ?? "");
                if (name == "") name = "immagine.jpg";
                var stored = new ChatImage { Path = RequestImagesPath + requestId + "/", Name = messageId + "-" + i++ + "-" + name };
                _uploads[stored.Path + stored.Name] = bytes;
                result.Add(stored);
            }
            return result;
        }

        private Reply NewRequest(int userId, string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            if (FindUser(userId) == null)
                return Ok(Fail("Utente non trovato"));
            if (Int(b, "module_link_id") != RequestReportModule)
                return Ok(Fail("Modulo richieste non valido"));
            var type = Str(b, "type") ?? "request";
            var categoryId = Int(b, "category");
            var category = RequestCategories.OfType<JObject>().FirstOrDefault(c => (int?)c["id"] == categoryId && (bool?)c["deleted"] != true);
            if (category == null || !string.Equals((string)category["type"], type, StringComparison.OrdinalIgnoreCase))
                return Ok(Fail("Categoria non valida"));
            var text = Str(b, "description")?.Trim();
            if (string.IsNullOrEmpty(text))
                return Ok(Fail("Messaggio vuoto"));

            var request = new ChatRequest
            {
                Id = Requests.Select(r => r.Id).DefaultIfEmpty(0).Max() + 1,
                UserId = userId,
                Date = Now(),
                Lang = (Str(b, "language") ?? "it").ToLowerInvariant(),
                CategoryId = categoryId.Value,
                Type = type,
                Module = Int(b, "module") ?? (int?)EventsModule?["id"] ?? 0,
                ContentId = Int(b, "contentId"),
                Status = "rr_open",
                Title = Str(b, "title") ?? (string)category["description"]
            };
            var msg = new ChatMessage { Id = NextMessageId(), Description = text, Sender = "app", Gps = Str(b, "gps") ?? "null", Date = request.Date };
            msg.Images = StoreImages(request.Id, msg.Id, b["images"]);
            request.Messages.Add(msg);
            Requests.Add(request);
            return Ok(new JObject { ["success"] = true, ["request_report_id"] = request.Id });
        }

        /// <summary>
        /// Pages from the newest message back (offset 0 = the latest ones); each page is in
        /// written order. A top-level array, as the client reads it.
        /// </summary>
        private Reply RequestMessages(int requestId, string body)
        {
            var request = Requests.FirstOrDefault(r => r.Id == requestId);
            if (request == null)
                return Json(404, Fail("Richiesta non trovata"));
            var b = ParseBody(body);
            int limit = Math.Max(0, Int(b, "limit") ?? 10), offset = Math.Max(0, Int(b, "offset") ?? 0);
            var all = request.Messages;
            var end = Math.Max(0, all.Count - offset);
            var start = Math.Max(0, end - limit);

            var page = new JArray();
            for (var i = start; i < end; i++)
            {
                var m = all[i];
                page.Add(new JObject
                {
                    ["id"] = m.Id,
                    ["description"] = m.Description,
                    ["status"] = request.Status,
                    ["gps"] = m.Gps ?? "null",
                    ["date"] = DateJson(m.Date),
                    ["sender"] = m.Sender,
                    ["total"] = all.Count,
                    ["images"] = new JArray(m.Images.Select(img => new JObject { ["path"] = img.Path, ["name"] = img.Name }))
                });
            }
            return Ok(page);
        }

        private Reply AnswerRequest(int userId, string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            var request = Requests.FirstOrDefault(r => r.Id == Int(b, "request_report_id"));
            if (request == null)
                return Json(404, Fail("Richiesta non trovata"));
            if (FindUser(userId) == null)
                return Json(404, Fail("Utente non trovato"));
            if (request.UserId != userId)
                return Json(403, Fail("La richiesta appartiene a un altro utente"));
            if (request.Status != "rr_open")
                return Json(409, Fail("Richiesta chiusa"));
            var text = Str(b, "description")?.Trim() ?? "";
            var msg = new ChatMessage { Id = NextMessageId(), Description = text, Sender = "app", Gps = Str(b, "gps") ?? "null", Date = Now() };
            msg.Images = StoreImages(request.Id, msg.Id, b["images"]);
            if (text == "" && msg.Images.Count == 0)
                return Json(400, Fail("Messaggio vuoto"));
            request.Messages.Add(msg);
            return Ok(new JObject { ["success"] = true, ["answer_id"] = msg.Id });
        }

        #endregion

        #region Notifications (#41, #42) and images (#44b)

        private Reply NotificationEdit(int id, string body)
        {
            var b = ParseBody(body);
            if (b == null) return BadBody();
            string delivered = Str(b, "dateDelivered"), read = Str(b, "dateRead");
            if (delivered == null && read == null)
                return Json(400, Fail("dateDelivered o dateRead mancante"));
            if (!Notifications.TryGetValue(id, out var mark))
                Notifications[id] = mark = new NotificationMark { Id = id };
            if (delivered != null) mark.DateDelivered = delivered;
            if (read != null) mark.DateRead = read;
            return Ok(new JObject { ["success"] = true });
        }

        private Reply Image(string[] seg)
        {
            byte[] bytes = null;
            var path = string.Join("/", seg);
            if (seg.Length == 3 && seg[0] == "resources" && seg[1] == "images" && Path.GetFileName(seg[2]) == seg[2])
            {
                var file = Path.Combine(_imagesDir, seg[2]);
                if (File.Exists(file))
                    bytes = File.ReadAllBytes(file);
            }
            else
                _uploads.TryGetValue(path, out bytes);
            if (bytes == null)
                return Json(404, Fail("Immagine non trovata"));

            var ext = Path.GetExtension(path).ToLowerInvariant();
            return new Reply
            {
                Status = 200,
                Body = bytes,
                ContentType = ext == ".png" ? "image/png" : ext == ".gif" ? "image/gif" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream"
            };
        }

        #endregion
    }
}
