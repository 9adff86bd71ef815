// Stand-in for the shop's web services (appservices.php and services.php), written from the app's proxies: it
// decodes and checks the signed requests the way BaseServiceProxy composes them, keeps the data file's seller,
// shop, queue, languages and configuration values in memory, and logs each request on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServices
{
    public class ShopServer : IDisposable
    {
        const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        readonly HttpListener listener = new HttpListener();
        readonly object stateLock = new object();
        readonly TextWriter log;
        readonly JObject seller, shop;
        readonly JArray queue, languages, configurationValues;
        long notificationCount;
        int lastEntryId = 100;

        public int Port { get; }
        public string Address => $"http://127.0.0.1:{Port}";

        /// <summary>Push token of each device, by its device token.</summary>
        public Dictionary<string, string> PushTokens { get; } = new Dictionary<string, string>();
        public HashSet<long> SentNotifications { get; } = new HashSet<long>();
        public bool IsQueuePaused { get; private set; }
        public JObject Shop => shop;
        public JArray Queue => queue;

        public ShopServer(string dataFile, int port, TextWriter log)
        {
            Port = port;
            this.log = log;
            var data = JObject.Parse(File.ReadAllText(dataFile));
            seller = (JObject)data["seller"];
            shop = (JObject)data["shop"];
            languages = (JArray)data["languages"];
            configurationValues = (JArray)data["configuration_values"];
            queue = new JArray();
            // Queue times in the file are minutes from the server's start.
            var start = DateTime.Now;
            foreach (JObject entry in data["queue"])
            {
                entry["entry_timestamp"] = start.AddMinutes((int)entry["created_minutes"]).ToString(DateFormat);
                entry["dated_at"] = entry["dated_minutes"].Type == JTokenType.Null ? null : start.AddMinutes((int)entry["dated_minutes"]).ToString(DateFormat);
                entry.Remove("created_minutes");
                entry.Remove("dated_minutes");
                queue.Add(entry);
                lastEntryId = Math.Max(lastEntryId, (int)entry["ID"]);
            }
        }

        public void Start()
        {
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => answer(context));
                }
            });
        }

        public void Dispose() => listener.Close();

        /// <summary>A customer joins today's queue; returns the new entry, with its QR text.</summary>
        public JObject Join(string name, string phone, int? minutes, int type)
        {
            lock (stateLock)
            {
                var id = ++lastEntryId;
                var entry = new JObject
                {
                    ["ID"] = id, ["entry_timestamp"] = DateTime.Now.ToString(DateFormat), ["entry_type"] = type,
                    ["dated_at"] = minutes.HasValue ? DateTime.Now.AddMinutes(minutes.Value).ToString(DateFormat) : null,
                    ["name"] = name, ["phone"] = phone, ["email"] = "", ["associate_id"] = "-", ["associate_status"] = "",
                    ["is_confirmed"] = 0, ["is_consumed"] = 0, ["time_frame"] = "", ["people"] = 1,
                    ["qr"] = $"Q{shop["ID"]}-{id}-{Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant()}"
                };
                queue.Add(entry);
                return entry;
            }
        }

        void answer(HttpListenerContext context)
        {
            string service = "?";
            JObject reply;
            int status = 200;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var form = parseForm(body);
                lock (stateLock)
                {
                    if (context.Request.Url.AbsolutePath.EndsWith("/services.php"))
                    {
                        service = form.GetValueOrDefault("service");
                        reply = notify(service, form);
                    }
                    else
                    {
                        var request = decode(form.TryGetValue("service", out service) ? form.GetValueOrDefault("data") : form.GetValueOrDefault("request_id"),
                            context.Request.Headers["Service-Endpoint"], context.Request.Headers["Service-Offset"]);
                        service = service ?? (string)request?["service_name"];
                        // The request is signed for the service it names, which must be the one it is sent to.
                        if (request == null || (string)request["service_name"] != service)
                        {
                            status = 403;
                            reply = refuse("Firma no válida");
                        }
                        else
                            reply = dispatch(service, request);
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reply = refuse(ex.Message);
            }
            log?.WriteLine($"{DateTime.Now:HH:mm:ss} {service} -> {status} {reply["result"]}{(reply["message"] != null ? ": " + reply["message"] : "")}");
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Form fields as PHP reads them: a repeated field keeps its last value.
        /// </summary>
        static Dictionary<string, string> parseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        /// <summary>
        /// Base64 of a UTF-8 JSON object, signed as BaseServiceProxy signs it; null when the signature is wrong.
        /// </summary>
        static JObject decode(string encoded, string endpoint, string offset)
        {
            var json = Encoding.UTF8.GetString(Convert.FromBase64String(encoded ?? ""));
            var request = JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            var signed = new StringBuilder();
            foreach (var property in request.Properties().Where(p => p.Name != "signature"))
                signed.Append(property.Name).Append(property.Value.ToString());
            var signingToken = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{request["service_name"]}{endpoint}{offset}"));
            signed.Append("signing_token").Append(signingToken);
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(signed.ToString()));
            return Convert.ToHexString(hash) == (string)request["signature"] ? request : null;
        }

        JObject dispatch(string service, JObject request)
        {
            switch (service)
            {
                case "service_general_getlanguages":
                    return ok(new JObject { ["data"] = new JArray(languages.Select(l => new JObject { ["name"] = l["name"], ["code"] = l["code"], ["imgurl"] = l["imgurl"], ["default"] = l["default"] })) });
                case "service_general_getlanguagetranslations":
                    var language = languages.FirstOrDefault(l => (string)l["code"] == (string)request["lang_id"]);
                    return language == null ? refuse("Idioma desconocido") : ok(new JObject { ["data"] = language["translations"] });
                case "service_general_getconfigurationvalues":
                    return ok(new JObject { ["configuration_values"] = configurationValues });
                case "service_seller_signin":
                    if ((string)request["email"] != (string)seller["email"] || !samePassword(request))
                        return new JObject { ["result"] = "singin_failed" };
                    return ok(new JObject { ["user"] = new JObject { ["ID"] = seller["ID"], ["name"] = seller["name"], ["email"] = seller["email"], ["shop"] = shop } });
                case "service_seller_recoverpassword":
                    return (string)request["email"] == (string)seller["email"]
                        ? ok(new JObject { ["message"] = $"Te hemos enviado a {seller["email"]} un correo para cambiar la contraseña." })
                        : refuse("No hay ninguna tienda registrada con ese correo.");
                case "service_seller_updatepushtoken":
                    PushTokens[(string)request["device_token"]] = (string)request["push_token"];
                    return ok(new JObject());
            }
            if ((int?)request["shop_id"] != (int)shop["ID"])
                return refuse("Tienda desconocida");
            switch (service)
            {
                case "service_shop_getcurrentcapacity":
                    return ok(new JObject { ["is_capacity_blocked"] = shop["is_capacity_blocked"], ["current_capacity"] = shop["current_capacity"] });
                case "service_shop_changecurrentcapacity":
                    var capacity = (int)shop["current_capacity"] + (int)request["increment"];
                    if ((int)shop["is_capacity_blocked"] == 1)
                        return refuse("El aforo está bloqueado.");
                    if (capacity < 0 || capacity > (int)shop["capacity"])
                        return refuse($"El aforo debe quedar entre 0 y {shop["capacity"]}.");
                    shop["current_capacity"] = capacity;
                    return notification();
                case "service_shop_blockcapacity":
                case "service_shop_unblockcapacity":
                    shop["is_capacity_blocked"] = service == "service_shop_blockcapacity" ? 1 : 0;
                    return notification();
                case "service_shop_blockqueue":
                case "service_shop_unblockqueue":
                    IsQueuePaused = service == "service_shop_blockqueue";
                    return notification();
                case "service_shop_getqueue":
                    return ok(new JObject { ["entries"] = new JArray(queue.Select(served)) });
                case "service_shop_evaluateqr":
                    var scanned = queue.FirstOrDefault(e => (string)e["qr"] == (string)request["qr_string"]);
                    if (scanned == null)
                    {
                        var refused = notification();
                        refused["result"] = "qr_invalid";
                        refused["message"] = "El código QR no corresponde a ninguna cita de esta tienda.";
                        return refused;
                    }
                    scanned["is_consumed"] = 1;
                    var evaluated = notification();
                    evaluated["entry"] = served(scanned);
                    return evaluated;
                case "service_shop_deletequeueentry":
                    var deleted = queue.FirstOrDefault(e => (int)e["ID"] == (int)request["entry_id"]);
                    if (deleted == null)
                        return refuse("La cita no existe.");
                    deleted.Remove();
                    return notification();
            }
            return refuse("Servicio desconocido");
        }

        JObject notify(string service, Dictionary<string, string> form)
        {
            if (service != "service_shop_notify_shop_users" || !long.TryParse(form.GetValueOrDefault("notification_id"), out var id))
                return refuse("Servicio desconocido");
            SentNotifications.Add(id);
            return ok(new JObject());
        }

        bool samePassword(JObject request)
        {
            var password = (string)seller["password"];
            var temporal = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
            var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(password)));
            return (string)request["password"] == Convert.ToBase64String(Encoding.UTF8.GetBytes(hash)) + temporal
                && (string)request["password_length"] == Convert.ToBase64String(Encoding.UTF8.GetBytes(temporal.Length.ToString()));
        }

        static JObject served(JToken entry)
        {
            var copy = (JObject)entry.DeepClone();
            copy.Remove("qr");
            return copy;
        }

        JObject notification() => ok(new JObject { ["notification_id"] = ++notificationCount });

        static JObject ok(JObject reply)
        {
            reply.AddFirst(new JProperty("result", "Ok"));
            return reply;
        }

        static JObject refuse(string message) => new JObject { ["result"] = "error", ["message"] = message };
    }
}
