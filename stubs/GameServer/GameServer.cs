// Stand-in for the game's own servers (data files and versioning, server time, analytics, receipt validation, promo codes, videos): one HTTP server on 127.0.0.1 working from a folder of files.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// Routes (any host; the engine stand-in sends every *.example request here keeping path and query):
    ///   GET  /access.php                           server time, obfuscated as PanCryptography.DecodeDateTime reads it
    ///   POST /analytics                            form analyticsData: stored; reply {"Success":true,"UserId":N}
    ///   POST /GoogleIABVerify                      receipt validation: {"err":0,"data":{"ProductID":...}} or err 1..4
    ///   POST /selfclaim/claimPromoCode/{game}      form promo, userID: err 0 / 100 / 101 / 102 / 103
    ///   GET  any other path                        the file at www/{path} in the data folder (404 if none)
    /// Data folder: www/ (data/android/{version}/*.bytes, videos/) and promocodes.json.
    /// Writable state (analytics.jsonl, analytics-users.json): env GAME_SERVER_STATE, else a new temp folder.
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        /// <summary>The key that QuadaLia.GetServerTime passes to PanCryptography.DecodeDateTime.</summary>
        private const string ServerTimeKey = "<SERVER_TIME_KEY>";
        /// <summary>The secret that StoreController.ValidatePayment sends.</summary>
        private const string ValidationSecret = "YOUR_VALIDATION_SECRET";

        private readonly HttpListener _listener;
        private readonly string _dataFolder;
        private readonly object _gate = new object();
        private readonly List<string> _received = new List<string>();
        private readonly Dictionary<string, int> _analyticsUsers;
        private readonly Dictionary<string, HashSet<string>> _promoUses = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _validatedReceipts = new HashSet<string>();

        /// <summary>The key shared with the billing service, read once when the server starts.</summary>
        private readonly string _signingKey = SigningKey();

        public int Port { get; }
        public string Address { get { return "127.0.0.1:" + Port; } }
        public string StateFolder { get; }

        /// <summary>The analyticsData JSON of every analytics POST, in arrival order.</summary>
        public IReadOnlyList<string> Received
        {
            get { lock (_gate) return _received.ToArray(); }
        }

        private GameServer(HttpListener listener, int port, string dataFolder)
        {
            _listener = listener;
            Port = port;
            _dataFolder = Path.GetFullPath(dataFolder);
            var state = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
            StateFolder = string.IsNullOrEmpty(state) ? Directory.CreateTempSubdirectory("game-server-").FullName : Directory.CreateDirectory(state).FullName;
            var usersFile = Path.Combine(StateFolder, "analytics-users.json");
            _analyticsUsers = File.Exists(usersFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(usersFile))
                : new Dictionary<string, int>();
        }

        public static GameServer Start(string dataFolder, int port = 0)
        {
            for (var attempt = 0; ; attempt++)
            {
                var chosen = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 10) throw;
                    continue;
                }
                var server = new GameServer(listener, chosen, dataFolder);
                Task.Run(server.Loop);
                return server;
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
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
            try
            {
                var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                if (request.HttpMethod == "POST")
                {
                    var form = ReadForm(request);
                    if (path == "/analytics") Analytics(form, response);
                    else if (path == "/GoogleIABVerify") ValidateReceipt(form, response);
                    else if (path.StartsWith("/selfclaim/claimPromoCode/", StringComparison.Ordinal)) ClaimPromoCode(form, response);
                    else Reply(response, 404, "text/plain", "not found");
                }
                else if (request.HttpMethod == "GET" && path == "/access.php")
                {
                    Reply(response, 200, "text/plain", EncodeServerTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ServerTimeKey));
                }
                else if (request.HttpMethod == "GET")
                {
                    ServeFile(path, response);
                }
                else
                {
                    Reply(response, 405, "text/plain", "method not allowed");
                }
            }
            catch (Exception e)
            {
                try { Reply(response, 500, "text/plain", e.Message); } catch (Exception) { }
            }
        }

        #region Routes
        /// <summary>
        /// Each digit of the Unix time (seconds) is shifted up by a key character, the key index
        /// running one behind (wrapping to the last character), then the ISO-8859-1 bytes are Base64.
        /// </summary>
        private static string EncodeServerTime(long unixSeconds, string key)
        {
            var plain = unixSeconds.ToString(CultureInfo.InvariantCulture);
            var encoded = new char[plain.Length];
            for (var i = 0; i < plain.Length; i++)
            {
                var keyIndex = ((i % key.Length) - 1 + key.Length) % key.Length;
                encoded[i] = (char)(plain[i] + key[keyIndex]);
            }
            return Convert.ToBase64String(Encoding.Latin1.GetBytes(encoded));
        }

        private void ServeFile(string path, HttpListenerResponse response)
        {
            var root = Path.Combine(_dataFolder, "www") + Path.DirectorySeparatorChar;
            var file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                Reply(response, 404, "text/plain", "not found");
                return;
            }
            var type = Path.GetExtension(file).ToLowerInvariant() switch
            {
                ".mp4" => "video/mp4",
                ".png" => "image/png",
                _ => "application/octet-stream"
            };
            Reply(response, 200, type, File.ReadAllBytes(file));
        }

        private void Analytics(NameValueCollection form, HttpListenerResponse response)
        {
            var data = form["analyticsData"];
            JObject package;
            try
            {
                package = string.IsNullOrEmpty(data) ? null : JObject.Parse(data);
            }
            catch (JsonException)
            {
                package = null;
            }
            if (package == null)
            {
                Reply(response, 400, "application/json", "{\"Success\":false,\"UserId\":0}");
                return;
            }

            int userId;
            lock (_gate)
            {
                _received.Add(data);
                File.AppendAllText(Path.Combine(StateFolder, "analytics.jsonl"), data.Replace("\r", "").Replace("\n", " ") + "\n");

                userId = (int?)package["UserId"] ?? 0;
                if (userId == 0)
                {
                    var deviceId = DeviceId(package["DeviceInfo"] as JObject);
                    if (deviceId == null)
                    {
                        Reply(response, 400, "application/json", "{\"Success\":false,\"UserId\":0}");
                        return;
                    }
                    if (!_analyticsUsers.TryGetValue(deviceId, out userId))
                    {
                        userId = _analyticsUsers.Count == 0 ? 1 : _analyticsUsers.Values.Max() + 1;
                        _analyticsUsers[deviceId] = userId;
                        File.WriteAllText(Path.Combine(StateFolder, "analytics-users.json"), JsonConvert.SerializeObject(_analyticsUsers));
                    }
                }
            }
            Reply(response, 200, "application/json", JsonConvert.SerializeObject(new { Success = true, UserId = userId }));
        }

        private static string DeviceId(JObject deviceInfo)
        {
            var value = deviceInfo?["DeviceId"];
            return value == null || value.Type == JTokenType.Null ? null : (string)value;
        }

        /// <summary>
        /// Checks the client secret, then that Signature is the billing service's HMAC-SHA256 (Base64)
        /// of Receipt, that the receipt is a completed purchase of ProductID, and that it was not validated before.
        /// </summary>
        private void ValidateReceipt(NameValueCollection form, HttpListenerResponse response)
        {
            var receipt = form["Receipt"] ?? string.Empty;
            int err;
            string productId = null;
            if (form["Secret"] != ValidationSecret)
            {
                err = 1;
            }
            else if (!SignatureMatches(receipt, form["Signature"]))
            {
                err = 2;
            }
            else
            {
                productId = ReceiptProductId(receipt);
                if (productId == null || productId != form["ProductID"])
                {
                    err = 3;
                }
                else
                {
                    lock (_gate) err = _validatedReceipts.Add(receipt) ? 0 : 4;
                }
            }
            var body = err == 0
                ? JsonConvert.SerializeObject(new { err, data = new { ProductID = productId } })
                : JsonConvert.SerializeObject(new { err });
            Reply(response, 200, "application/json", body);
        }

        private static string SigningKey()
        {
            var key = Environment.GetEnvironmentVariable("BILLING_SIGNING_KEY");
            return string.IsNullOrEmpty(key) ? "local-billing-stand-in" : key;
        }

        private bool SignatureMatches(string receipt, string signature)
        {
            if (string.IsNullOrEmpty(receipt) || string.IsNullOrEmpty(signature)) return false;
            var expected = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(_signingKey), Encoding.UTF8.GetBytes(receipt)));
            return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(signature));
        }

        /// <summary>The receipt's productId when it records a completed purchase (purchaseState 0).</summary>
        private static string ReceiptProductId(string receipt)
        {
            try
            {
                var parsed = JObject.Parse(receipt);
                return (int?)parsed["purchaseState"] == 0 ? (string)parsed["productId"] : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Codes come from promocodes.json: [{"code","id","sourceType","credit","useLimit","expires"}].
        /// Uses are counted in memory for this server instance.
        /// </summary>
        private void ClaimPromoCode(NameValueCollection form, HttpListenerResponse response)
        {
            var code = (form["promo"] ?? string.Empty).Trim();
            var userId = form["userID"] ?? string.Empty;
            var codes = JArray.Parse(File.ReadAllText(Path.Combine(_dataFolder, "promocodes.json")));
            var entry = code.Length == 0 ? null : codes.OfType<JObject>()
                .FirstOrDefault(c => string.Equals((string)c["code"], code, StringComparison.OrdinalIgnoreCase));

            object answer;
            lock (_gate)
            {
                HashSet<string> users;
                if (entry == null)
                {
                    answer = new { err = 100 };
                }
                else if (entry["expires"] != null && (DateTime)entry["expires"] < DateTime.UtcNow)
                {
                    answer = new { err = 103 };
                }
                else if (_promoUses.TryGetValue(code, out users) && users.Contains(userId))
                {
                    answer = new { err = 101 };
                }
                else if (users != null && entry["useLimit"] != null && users.Count >= (int)entry["useLimit"])
                {
                    answer = new { err = 102 };
                }
                else
                {
                    if (users == null) _promoUses[code] = users = new HashSet<string>();
                    users.Add(userId);
                    answer = new
                    {
                        err = 0,
                        data = new
                        {
                            _id = (string)entry["id"],
                            sourceType = (string)entry["sourceType"],
                            content = new { credit = (int)entry["credit"] }
                        }
                    };
                }
            }
            Reply(response, 200, "application/json", JsonConvert.SerializeObject(answer));
        }
        #endregion

        #region HTTP helpers
        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            return HttpUtility.ParseQueryString(body);
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string body)
        {
            Reply(response, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(body));
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
        #endregion
    }
}
