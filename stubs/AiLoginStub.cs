// Stands in for the AI login server AiLoginService (src/track.application/Logic/AiLoginService.cs) signs in to:
// POST {base}/api/TokenAuth/Login with JSON {tenancyName, usernameOrEmailAddress, password, appName}.
// A posted tenancyName/usernameOrEmailAddress/password found in its user list gets 200
// {"userDto": {"accessToken", "refreshToken"}} with fresh tokens; an unknown user or wrong password gets 401, a body
// that is not JSON or lacks usernameOrEmailAddress/password gets 400, both with {"success": false, "error": {"message"}}.
// Unknown path: 404; not POST: 405.
// AiLoginService.Login(login, password, clientId) posts clientId as tenancyName, login as usernameOrEmailAddress
// and password as password; the stand-in checks the fields under their posted names.
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace track.stubs
{
    public class AiLoginStub : HttpStub
    {
        private readonly List<AiUser> _users = new List<AiUser>();

        /// <summary>Serves on the port (0: a free one).</summary>
        public static AiLoginStub Start(int port = 0)
        {
            var stub = new AiLoginStub();
            stub.Listen(port);
            return stub;
        }

        /// <summary>Lets in this tenancy (null for none), user name or e-mail, and password.</summary>
        public void AddUser(string tenancyName, string usernameOrEmailAddress, string password)
        {
            lock (_users) _users.Add(new AiUser(tenancyName, usernameOrEmailAddress, password));
        }

        /// <summary>JSON: {"users": [{tenancyName, usernameOrEmailAddress, password}]}.</summary>
        public override void Load(string file)
        {
            var data = JsonConvert.DeserializeObject<AiData>(File.ReadAllText(file));
            lock (_users) _users.AddRange(data.Users ?? new List<AiUser>());
        }

        protected override void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.Url.AbsolutePath != "/api/TokenAuth/Login")
            {
                Reply(response, 404, "text/plain", "No service at " + request.Url.AbsolutePath);
                return;
            }
            if (request.HttpMethod != "POST")
            {
                Reply(response, 405, "text/plain", "POST only");
                return;
            }

            JObject body;
            try
            {
                body = JObject.Parse(ReadBody(request));
            }
            catch (JsonException)
            {
                body = null;
            }
            string tenancy = body?["tenancyName"]?.ToString();
            string user = body?["usernameOrEmailAddress"]?.ToString();
            string password = body?["password"]?.ToString();
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                Error(response, 400, "usernameOrEmailAddress and password are required");
                return;
            }

            bool known;
            lock (_users)
            {
                known = _users.Any(u => string.Equals(u.TenancyName ?? "", tenancy ?? "", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(u.UsernameOrEmailAddress, user, StringComparison.OrdinalIgnoreCase)
                    && u.Password == password);
            }
            if (!known)
            {
                Error(response, 401, "Invalid user name or password");
                return;
            }

            var result = new JObject { ["userDto"] = new JObject { ["accessToken"] = NewToken(), ["refreshToken"] = NewToken() } };
            Reply(response, 200, "application/json; charset=utf-8", result.ToString(Formatting.None));
        }

        private static void Error(HttpListenerResponse response, int status, string message)
        {
            var error = new JObject { ["success"] = false, ["error"] = new JObject { ["message"] = message } };
            Reply(response, status, "application/json; charset=utf-8", error.ToString(Formatting.None));
        }

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        }

        private record AiUser(string TenancyName, string UsernameOrEmailAddress, string Password);

        private class AiData
        {
            public List<AiUser> Users { get; set; }
        }
    }
}
