// Stands in for the game's server ("Teldevel" gateway): the endpoints the game calls, on 127.0.0.1, answering from what it stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Welvalin.GameServer
{
    public class ServerUser
    {
        public string DeviceId { get; set; }
        public string AuthId { get; set; }
        public string Token { get; set; }
        public string SupportId { get; set; }
    }

    public class Server : IDisposable
    {
        public const int DefaultPort = 5080;
        public const string DefaultApiKey = "welvalin-local-api";
        private const string CookieName = "_req_struct_token";
        private const string BasePath = "api-gw";
        private const string AndroidPackageName = "com.garrono.welvalin";
        private const string SaveName = "u_save";
        // The store stand-in's Google Play signing key (UnityEngine.Purchasing.Security.GooglePlayTangle), which Google would hold.
        private const string GooglePlayKey = "stand-in store: google play signing key";
        private const int ValidPayment = 20;
        private const int FraudPayment = 10;

        private readonly object _lock = new object();
        private readonly string _dataDir;
        private readonly List<ServerUser> _users;
        private readonly Dictionary<string, string> _accounts;
        private readonly Dictionary<string, JsonObject> _packages = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, JsonObject> _saves = new Dictionary<string, JsonObject>();
        private readonly HashSet<string> _payments;
        private HttpListener _listener;

        public Server(string dataDir, string packagesDir = null, string apiKey = null)
        {
            _dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(_dataDir);
            ApiKey = apiKey ?? DefaultApiKey;
            _users = ReadJson(Path.Combine(_dataDir, "users.json"))?.Deserialize<List<ServerUser>>() ?? new List<ServerUser>();
            _accounts = ReadJson(Path.Combine(_dataDir, "accounts.json"))?.Deserialize<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            _payments = ReadJson(Path.Combine(_dataDir, "payments.json"))?.Deserialize<HashSet<string>>() ?? new HashSet<string>();
            LoadFolder("packages", _packages);
            LoadFolder("saves", _saves);
            if (packagesDir == null)
            {
                return;
            }
            foreach (var file in Directory.GetFiles(packagesDir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                var data = ReadJson(file);
                if (!_packages.TryGetValue(name, out var stored) || !JsonNode.DeepEquals(stored["data"], data))
                {
                    Put(_packages, "packages", name, data);
                }
            }
        }

        public string ApiKey { get; }
        public string BuildVersion { get; set; }
        public string StoreLink { get; set; }
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/" + BasePath;

        public IReadOnlyList<ServerUser> Users
        {
            get { lock (_lock) return _users.ToList(); }
        }

        public IReadOnlyDictionary<string, string> Accounts
        {
            get { lock (_lock) return new Dictionary<string, string>(_accounts); }
        }

        public static string Sha256Hex(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        public void Start(int port = DefaultPort)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        public ServerUser FindUser(string deviceId)
        {
            lock (_lock) return _users.FirstOrDefault(u => u.DeviceId == deviceId);
        }

        public ServerUser AddUser(string deviceId)
        {
            lock (_lock)
            {
                var user = new ServerUser
                {
                    DeviceId = deviceId,
                    AuthId = Guid.NewGuid().ToString("N"),
                    Token = NewToken(),
                    SupportId = Guid.NewGuid().ToString()
                };
                _users.Add(user);
                SaveUsers();
                return user;
            }
        }

        public string GetSave(string supportId)
        {
            lock (_lock) return _saves.TryGetValue(supportId, out var save) ? save["data"]?.ToJsonString() : null;
        }

        public string GetSaveRevision(string supportId)
        {
            lock (_lock) return _saves.TryGetValue(supportId, out var save) ? (string)save["drev"] : null;
        }

        public void AddPackage(string name, string dataJson)
        {
            lock (_lock) Put(_packages, "packages", name, JsonNode.Parse(dataJson));
        }

        public void BindAccount(string accountId, string supportId)
        {
            lock (_lock)
            {
                _accounts[accountId] = supportId;
                WriteJson("accounts.json", JsonSerializer.SerializeToNode(_accounts));
            }
        }

        private async Task Listen()
        {
            var listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string setToken = null;
            JsonObject answer;
            try
            {
                lock (_lock) answer = Route(request, body, ref setToken);
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] " + e);
                answer = Code(500);
            }
            var code = (int)answer["code"];
            Console.WriteLine("[GameServer] " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + code);
            response.StatusCode = code == 404 || code == 500 ? code : 200;
            response.ContentType = "application/json";
            if (setToken != null)
            {
                response.AppendHeader("Set-Cookie", CookieName + "=" + setToken + "; Path=/");
            }
            var bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            try
            {
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        private JsonObject Route(HttpListenerRequest request, string body, ref string setToken)
        {
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            if (parts.Length < 4 || parts[1] != "gpgs" || (parts[0] != BasePath && parts[0] != BasePath + "-simulate"))
            {
                return Code(404);
            }
            var post = request.HttpMethod == "POST";
            var action = parts[3];
            var value = string.Join("/", parts.Skip(4));
            if (parts[0] != BasePath)
            {
                if (!post && action == "download" && value == "c_mainparam")
                {
                    return MainParam();
                }
                return !post && action == "report-online" && value == "" ? Code(200) : Code(404);
            }
            var signature = request.Headers["X-Req-Struct-Signature"] ?? "";
            if (post && action == "sign-up" && value == "")
            {
                var deviceId = request.QueryString["base_id"];
                if (string.IsNullOrEmpty(deviceId))
                {
                    return Code(400);
                }
                return IsSigned(signature, deviceId, action) ? SignUp(deviceId, Parse(body), ref setToken) : Code(403);
            }
            var token = ReadCookie(request.Headers["Cookie"]);
            var user = string.IsNullOrEmpty(token) ? null : _users.FirstOrDefault(u => u.Token == token);
            if (user == null)
            {
                return Code(422);
            }
            if (!IsSigned(signature, user.AuthId, action))
            {
                return Code(403);
            }
            switch ((post, action, value))
            {
                case (true, "auth", ""):
                    return Auth(user, Parse(body));
                case (true, "select-user", ""):
                    return SelectUser(user, Parse(body));
                case (false, "index", ""):
                    return Index(user);
                case (false, "download", _):
                    return Download(user, value);
                case (true, "upload", SaveName):
                    var data = Parse(body)?["data"];
                    if (data == null)
                    {
                        return Code(400);
                    }
                    var save = Put(_saves, "saves", user.SupportId, data.DeepClone());
                    return Answer(new JsonObject { ["name_admin"] = SaveName, ["drev"] = (string)save["drev"] }, "pack");
                case (true, "upload", "u_payment"):
                    return Answer(new JsonObject { ["status_fraud"] = Payment(Parse(body)?["data"]) });
                default:
                    return Code(404);
            }
        }

        // Valid: a Google Play purchase of this app, of the product named, signed with the store's key, its transaction not paid for before.
        private int Payment(JsonNode data)
        {
            var receipt = Inner(data?["ext_receipt"]);
            var text = receipt?["receipt"] is JsonValue value && value.TryGetValue<string>(out var json) ? json : receipt?["receipt"]?.ToJsonString();
            var purchase = text == null ? null : Parse(text);
            var transaction = (string)data?["ext_transact"];
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(GooglePlayKey));
            var valid = purchase != null && transaction != null && (string)purchase["orderId"] == transaction
                        && (string)purchase["packageName"] == AndroidPackageName && (string)purchase["productId"] == (string)data["name_bundle"]
                        && (int?)purchase["purchaseState"] == 0
                        && Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))) == (string)data["extra_info"]
                        && _payments.Add(transaction);
            if (valid)
            {
                WriteJson("payments.json", JsonSerializer.SerializeToNode(_payments));
            }
            return valid ? ValidPayment : FraudPayment;
        }

        // A JSON value the game may send double-encoded (a string holding JSON).
        private static JsonNode Inner(JsonNode node) => node is JsonValue value && value.TryGetValue<string>(out var text) ? Parse(text) : node;

        private JsonObject MainParam()
        {
            var list = new JsonArray();
            AddParam(list, "google_play_build_version", BuildVersion);
            AddParam(list, "google_play_store_link", StoreLink);
            return Answer(new JsonObject { ["MainParam"] = list });
        }

        private static void AddParam(JsonArray list, string name, string value)
        {
            if (value != null)
            {
                var key = (AndroidPackageName + "." + name).Replace(".", "_").ToLowerInvariant();
                list.Add(new JsonObject { ["var_name"] = key, ["var_val"] = value });
            }
        }

        private JsonObject SignUp(string deviceId, JsonNode body, ref string setToken)
        {
            var user = FindUser(deviceId);
            if (user == null)
            {
                user = AddUser(deviceId);
            }
            else
            {
                user.Token = NewToken();
                SaveUsers();
            }
            BindFreeAccounts(user, body);
            setToken = user.Token;
            var answer = Answer(null);
            answer["actions"] = new JsonArray("save-token", "save-auth_id");
            answer["auth_id"] = user.AuthId;
            answer["support_id"] = user.SupportId;
            return answer;
        }

        private JsonObject Auth(ServerUser user, JsonNode body)
        {
            var others = Holders(body).Where(s => s != user.SupportId).ToList();
            var answer = Answer(null);
            answer["support_id"] = user.SupportId;
            if (others.Count == 0)
            {
                BindFreeAccounts(user, body);
                return answer;
            }
            answer["actions"] = new JsonArray("select-user");
            answer["data"] = new JsonArray(others.Prepend(user.SupportId).Select(s => (JsonNode)new JsonObject { ["support_id"] = s }).ToArray());
            return answer;
        }

        private JsonObject SelectUser(ServerUser user, JsonNode body)
        {
            var chosen = (string)body?["select_support_id"];
            if (chosen != user.SupportId && !Holders(body).Contains(chosen))
            {
                return Code(404);
            }
            user.SupportId = chosen;
            SaveUsers();
            var answer = Answer(null);
            answer["support_id"] = chosen;
            return answer;
        }

        private JsonObject Index(ServerUser user)
        {
            var list = new JsonArray();
            foreach (var package in _packages.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                list.Add(Row(package.Key, package.Value, true));
            }
            if (_saves.TryGetValue(user.SupportId, out var save))
            {
                list.Add(Row(SaveName, save, true));
            }
            return Answer(list);
        }

        private JsonObject Download(ServerUser user, string name)
        {
            var stored = name == SaveName ? _saves.GetValueOrDefault(user.SupportId) : _packages.GetValueOrDefault(name);
            if (stored == null)
            {
                return Code(404);
            }
            var answer = Answer(stored["data"]?.DeepClone());
            answer["pack"] = Row(name, stored, false);
            return answer;
        }

        private static JsonObject Row(string name, JsonObject stored, bool withTime)
        {
            var row = new JsonObject { ["name_admin"] = name, ["drev"] = (string)stored["drev"] };
            if (withTime)
            {
                row["t_upd"] = (long)stored["t_upd"];
            }
            return row;
        }

        private IEnumerable<string> Holders(JsonNode body)
        {
            return AccountIds(body).Where(_accounts.ContainsKey).Select(id => _accounts[id]).Distinct();
        }

        private void BindFreeAccounts(ServerUser user, JsonNode body)
        {
            var free = AccountIds(body).Where(id => !_accounts.ContainsKey(id)).ToList();
            if (free.Count > 0)
            {
                free.ForEach(id => _accounts[id] = user.SupportId);
                WriteJson("accounts.json", JsonSerializer.SerializeToNode(_accounts));
            }
        }

        private static IEnumerable<string> AccountIds(JsonNode body)
        {
            if (body?["accounts"] is not JsonArray accounts)
            {
                return Enumerable.Empty<string>();
            }
            return accounts.OfType<JsonObject>()
                .Select(a => (a["base_id"] ?? a["fb_id"])?.GetValue<string>())
                .Where(id => !string.IsNullOrEmpty(id));
        }

        private bool IsSigned(string signature, string id, string action)
        {
            return string.Equals(signature, Sha256Hex(id + action + ApiKey), StringComparison.OrdinalIgnoreCase);
        }

        private static string ReadCookie(string header)
        {
            foreach (var pair in (header ?? "").Split(';'))
            {
                var at = pair.IndexOf('=');
                if (at > 0 && pair.Substring(0, at).Trim() == CookieName)
                {
                    return pair.Substring(at + 1).Trim();
                }
            }
            return null;
        }

        private static JsonObject Code(int code)
        {
            return new JsonObject { ["code"] = code };
        }

        private static JsonObject Answer(JsonNode data, string field = "data")
        {
            var answer = Code(200);
            if (data != null)
            {
                answer[field] = data;
            }
            return answer;
        }

        private static JsonNode Parse(string text)
        {
            try
            {
                return JsonNode.Parse(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        }

        private JsonObject Put(Dictionary<string, JsonObject> store, string folder, string name, JsonNode data)
        {
            var revision = store.TryGetValue(name, out var old) ? int.Parse((string)old["drev"]) + 1 : 1;
            var stored = new JsonObject
            {
                ["drev"] = revision.ToString(),
                ["t_upd"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["data"] = data
            };
            store[name] = stored;
            WriteJson(Path.Combine(folder, name + ".json"), stored);
            return stored;
        }

        private void LoadFolder(string folder, Dictionary<string, JsonObject> store)
        {
            var path = Path.Combine(_dataDir, folder);
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(path, "*.json"))
            {
                if (ReadJson(file) is JsonObject stored)
                {
                    store[Path.GetFileNameWithoutExtension(file)] = stored;
                }
            }
        }

        private void SaveUsers()
        {
            WriteJson("users.json", JsonSerializer.SerializeToNode(_users));
        }

        private void WriteJson(string relativePath, JsonNode node)
        {
            var path = Path.Combine(_dataDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        private static JsonNode ReadJson(string path)
        {
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }
    }
}
