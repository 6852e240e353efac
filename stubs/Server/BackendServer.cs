// Stand-in of the event app's backend: answers the app's form POSTs to /COMAPP/*.php on 127.0.0.1,
// with the event from event.json and the attendees' data kept in memory.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public class Account
    {
        public string Password, FirebaseToken = "";
        public JsonObject Profile;
        public string ProfileToken = NewToken(), Agenda = "{\"dayData\":[]}", AgendaToken = NewToken();
        public string Notifications = "[]", NotificationsToken = NewToken(), Contacts = "[]", ContactsToken = NewToken();
        public static string NewToken() => Guid.NewGuid().ToString("N");
    }

    public record Push(string To, string Title, string Body);

    public class BackendServer : IDisposable
    {
        public WebApplication App { get; private set; }
        public string Url { get; private set; }
        public Dictionary<string, Account> Accounts { get; } = new(StringComparer.OrdinalIgnoreCase);
        public List<Push> Pushes { get; } = new();
        readonly Dictionary<string, string> sessions = new();
        readonly JsonNode data;
        const string SessionFailed = "Something failed checking the tokenSession", Stale = "Your contact made changes";

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            using var server = Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080");
            Console.WriteLine("Backend stand-in listening on " + server.Url);
            server.App.WaitForShutdown();
        }

        /// <summary>Starts a server with fresh state from event.json; "http://127.0.0.1:0" binds a free port, read from Url.</summary>
        public static BackendServer Start(string url)
        {
            var server = new BackendServer();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            server.App = builder.Build();
            server.App.Urls.Add(url);
            server.App.MapPost("/COMAPP/{name}", async (string name, HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (server) return server.Handle(name, form) is string reply ? Results.Text(reply) : Results.NotFound();
            });
            Task.Run(() => server.App.StartAsync()).GetAwaiter().GetResult();
            server.Url = server.App.Urls.First();
            return server;
        }

        BackendServer()
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "event.json")));
            foreach (var user in data["users"].AsArray())
                Accounts[(string)user["profile"]["email"]] = new Account { Password = (string)user["password"], Profile = user["profile"].DeepClone().AsObject() };
        }

        public void Dispose()
        {
            Task.Run(() => App.StopAsync()).GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }

        JsonObject ProfileOf(Account a)
        {
            var p = a.Profile.DeepClone().AsObject();
            p["eventID"] = (int)data["eventID"];
            p["eventName"] = (string)data["info"]["eventName"];
            return p;
        }

        static string Json(object o) => JsonSerializer.Serialize(o);

        string Handle(string name, IFormCollection f)
        {
            string F(string key) => f[key].ToString();
            Accounts.TryGetValue(F("email"), out var me);
            bool signed = me != null && sessions.TryGetValue(F("tokenSession"), out var owner) && Accounts[owner] == me;
            Account other = null;
            if (f.ContainsKey("contactEmail")) Accounts.TryGetValue(F("contactEmail"), out other);
            if (f.ContainsKey("tarjetEmail")) Accounts.TryGetValue(F("tarjetEmail"), out other);

            switch (name)
            {
                case "login.php":
                    if (me == null || me.Password != F("password")) return "failure";
                    var session = Account.NewToken();
                    sessions[session] = F("email");
                    if ((int?)me.Profile["connectedAnyTime"] != 1) { me.Profile["connectedAnyTime"] = 1; me.ProfileToken = Account.NewToken(); }
                    return session;
                case "app_restorePasswordTokenSender.php":
                    return me != null ? "Enviado!" : "no email in db";
                case "register_CheckEmail.php":
                    return !F("email").Contains('@') ? "failure" : me != null ? "email allready in db" : "ok";
                case "register_GetAllInfo.php":
                    return Register(F("registrationInfo"));
                case "profileup.php":
                    if (!signed) return "couldnt upload profile";
                    foreach (var (key, value) in f)
                    {
                        if (key == "email" || key == "tokenSession") continue;
                        string k = key == "imageURL" ? "imageUrl" : key, v = value.ToString();
                        me.Profile[k] = k == "connectedAnyTime" || k == "professionSince" || k.Contains("Time") ? int.TryParse(v, out var n) ? n : 0 : v;
                    }
                    return me.ProfileToken = Account.NewToken();
                case "persagendaup.php":
                    if (!signed || !IsJson(F("persAgendaData"))) return "cannot upload personal agenda";
                    me.Agenda = F("persAgendaData");
                    return me.AgendaToken = Account.NewToken();
            }
            if (!signed) return SessionFailed;
            if ((f.ContainsKey("contactEmail") || f.ContainsKey("tarjetEmail")) && other == null) return "failure";

            switch (name)
            {
                case "profiledown.php":
                    if (F("tokenProfile") == me.ProfileToken) return "profile allready updated";
                    var own = ProfileOf(me);
                    own["tokenProfile"] = me.ProfileToken;
                    return own.ToJsonString();
                case "persagendadown.php":
                    if (F("persAgendaToken") == me.AgendaToken) return "Personal agenda allready updated";
                    return Json(new { tokenPersAgenda = me.AgendaToken, personalAgendaJson = me.Agenda });
                case "eventagendadown.php": return data["agenda"].ToJsonString();
                case "eventmapdown.php": return data["map"].ToJsonString();
                case "eventinfodown.php": return data["info"].ToJsonString();
                case "AllEventUsers_Down.php": return new JsonArray(Accounts.Values.Select(a => (JsonNode)ProfileOf(a)).ToArray()).ToJsonString();
                case "Download_ContactProfile.php": return ProfileOf(other).ToJsonString();
                case "Download_ContactAgenda.php": return Json(new { tokenPersAgenda = other.AgendaToken, personalAgendaJson = other.Agenda });
                case "Retrieve_ContactNotifications.php": return Json(new { tokenNotifications = other.NotificationsToken, notificationsData = other.Notifications });
                case "Download_ContactsData.php": return Json(new { tokenContacts = other.ContactsToken, contactsData = other.Contacts });
                case "register.php":
                    me.FirebaseToken = F("firebaseToken");
                    return "ok";
                case "Upload_NotificationsData.php":
                    if (!f.ContainsKey("notificationsData"))
                        return F("tokenNotifications") == me.NotificationsToken ? "Notifications allready updated" : Json(new { tokenNotifications = me.NotificationsToken, notificationsData = me.Notifications });
                    me.Notifications = F("notificationsData");
                    return me.NotificationsToken = Account.NewToken();
                case "Upload_NotificationsDataContact.php":
                    if (F("tokenNotifications") != other.NotificationsToken) return Stale;
                    other.Notifications = F("notificationsData");
                    return other.NotificationsToken = Account.NewToken();
                case "Upload_ContactAgenda.php":
                    if (F("contactTokenAgenda") != other.AgendaToken) return Stale;
                    other.Agenda = F("contactAgendaData");
                    return other.AgendaToken = Account.NewToken();
                case "Upload_Contacts.php":
                    if (F("tokenContacts") != other.ContactsToken) return "failure";
                    other.Contacts = F("contactsData");
                    return other.ContactsToken = Account.NewToken();
                case "Send_MeetingRequest.php":
                    if (F("contactAgendaToken") != other.AgendaToken || F("contactNotificationsToken") != other.NotificationsToken) return Stale;
                    other.Notifications = F("newNotificationsData");
                    other.NotificationsToken = Account.NewToken();
                    me.Notifications = F("selfNotificationsData");
                    me.NotificationsToken = Account.NewToken();
                    Pushes.Add(new Push(F("contactEmail"), F("title"), F("subtitle")));
                    return Json(new { tokenPersAgenda = other.AgendaToken, personalAgendaJson = other.Agenda });
                case "Upload_NewPassword.php":
                    if (F("oldPassword") != me.Password) return "old password doesnt match";
                    me.Password = F("newPassword");
                    return "ok";
            }
            return null;
        }

        static bool IsJson(string s)
        {
            try { return JsonNode.Parse(s) != null; } catch (JsonException) { return false; }
        }

        string Register(string json)
        {
            if (!IsJson(json)) return "failure";
            var r = JsonNode.Parse(json);
            string S(string key) => (string)r[key] ?? "";
            string email = S("Email"), image = S("ImageBase64");
            if (!email.Contains('@') || S("Password") == "") return "failure";
            if (Accounts.ContainsKey(email)) return "email allready in db";
            Accounts[email] = new Account
            {
                Password = S("Password"),
                Profile = new JsonObject
                {
                    ["email"] = email, ["name"] = S("Name"), ["lastName"] = S("Lastname"), ["imageUrl"] = image[(image.IndexOf(',') + 1)..],
                    ["linkedInURL"] = S("linkedInURL"), ["connectedAnyTime"] = 0, ["profession"] = S("ProfessionName"),
                    ["professionPlace"] = S("ProfessionPlace"), ["professionSince"] = (int?)r["ProfessionSince"] ?? 0
                }
            };
            return "ok";
        }
    }
}
