// Stand-in for the company portal and the company backend, which cannot be had here.
// Serves the portal lookup and the backend calls (auth, sync) from a JSON data file.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviNix.Backend
{
    public class BackendServer
    {
        private const string CallPrefix = "?BELVINIXMobile/1_0/";

        private static readonly Regex TokenPattern = new Regex("token=\"([^\"]+)\"", RegexOptions.IgnoreCase);

        private readonly DataStore _store;

        // Access token -> user id. Memory only, so a new instance (a restart) expires them.
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();

        private HttpListener _listener;

        public BackendServer(string dataFile, int port)
        {
            _store = new DataStore(dataFile);
            Port = port;
        }

        public int Port { get; }

        public void Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Prefixes.Add($"http://localhost:{Port}/");
            listener.Start();
            _listener = listener;
            Task.Run(() => AcceptLoop(listener));
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Close();
        }

        internal static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        private async Task AcceptLoop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            JToken body;
            try
            {
                (status, body) = Route(request);
            }
            catch (JsonException)
            {
                (status, body) = Error(400, "invalid JSON body");
            }
            catch (Exception exception)
            {
                (status, body) = Error(500, exception.Message);
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort(); // client gone or server stopped
            }
        }

        private (int, JToken) Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (path == "/portal")
            {
                return request.HttpMethod == "GET" ? Portal(request.QueryString["company"]) : Error(405, "GET only");
            }

            const string backendPath = "/backend/";
            if (path.StartsWith(backendPath, StringComparison.Ordinal)
                && int.TryParse(path.Substring(backendPath.Length), out var backendId)
                && _store.FindCompanyByBackend(backendId) != null)
            {
                // The call is read from the raw query: "?BELVINIXMobile/1_0/sync&token=...".
                var query = request.Url.Query;
                if (!query.StartsWith(CallPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return Error(404, "unknown call");
                }
                var parts = query.Substring(CallPrefix.Length).Split('&');
                return Backend(request, backendId, parts[0], parts.Skip(1).ToArray());
            }
            return Error(404, "not found");
        }

        private (int, JToken) Portal(string companyId)
        {
            var company = _store.FindCompany(companyId?.Trim());
            if (company == null)
            {
                return Error(404, "unknown company");
            }
            var id = (int)company["backend_id"];
            return (200, new JObject { ["id"] = id, ["url"] = $"http://localhost:{Port}/backend/{id}" });
        }

        private (int, JToken) Backend(HttpListenerRequest request, int backendId, string call, string[] flags)
        {
            var method = request.HttpMethod;
            if (call == "auth")
            {
                if (method != "POST")
                {
                    return Error(405, "POST only");
                }
                var login = DataStore.Parse(ReadBody(request)) as JObject;
                if (login == null)
                {
                    return Error(400, "expected a JSON object");
                }
                var userId = (string)login["user_id"];
                var user = _store.FindUser(userId);
                if (flags.Contains("check_user"))
                {
                    return (200, new JObject { ["user_exists"] = user != null });
                }
                return Authenticate(user, (string)login["password"], backendId);
            }

            if (call != "sync")
            {
                return Error(404, "unknown call");
            }

            // Every sync call needs an access token this instance issued.
            var match = TokenPattern.Match(request.Headers["Authorization"] ?? string.Empty);
            if (!match.Success || !_accessTokens.TryGetValue(match.Groups[1].Value, out var staffId))
            {
                return Error(401, "missing or expired access token");
            }

            var ackToken = flags.FirstOrDefault(f => f.StartsWith("token=", StringComparison.Ordinal));
            switch (method)
            {
                case "GET":
                    return (200, _store.Download(DeviceKey(request, staffId), flags.Contains("full")));
                case "POST":
                    var upload = DataStore.Parse(ReadBody(request)) as JObject;
                    if (upload == null)
                    {
                        return Error(400, "expected a JSON object");
                    }
                    return (200, new JObject { ["stored"] = _store.Upload(upload) });
                case "PUT" when ackToken != null:
                    var token = WebUtility.UrlDecode(ackToken.Substring("token=".Length));
                    return _store.Acknowledge(token) ? (200, new JObject()) : Error(404, "unknown completeness token");
                default:
                    return Error(405, "method not allowed for sync");
            }
        }

        private (int, JToken) Authenticate(JObject user, string password, int backendId)
        {
            if (user == null || password == null || (string)user["password"] != password)
            {
                return Error(401, "wrong staff number or password");
            }
            var token = NewToken();
            _accessTokens[token] = (string)user["user_id"];
            return (200, new JObject
            {
                ["accesstoken"] = token,
                ["api_version"] = 1,
                ["api_revision"] = 0,
                ["displayname"] = user["displayname"],
                ["initials"] = user["initials"],
                ["company"] = _store.FindCompanyByBackend(backendId)["name"],
                ["team"] = user["team"],
                ["rmforcefullsync"] = false,
                ["instantsync"] = true,
                ["networktimeout"] = 30,
                ["logretaintimespan"] = 7
            });
        }

        /// <summary>
        /// The device-id header of the app (its name ends in "-Device-ID"); without it, the staff
        /// member stands for the device.
        /// </summary>
        private static string DeviceKey(HttpListenerRequest request, string staffId)
        {
            var header = request.Headers.AllKeys
                .FirstOrDefault(k => k != null && k.EndsWith("-Device-ID", StringComparison.OrdinalIgnoreCase));
            var device = header == null ? null : request.Headers[header];
            return string.IsNullOrWhiteSpace(device) ? "staff:" + staffId : device;
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static (int, JToken) Error(int status, string message)
        {
            return (status, new JObject { ["error"] = message });
        }
    }
}
