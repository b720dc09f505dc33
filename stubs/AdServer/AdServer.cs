// Stand-in for the SDK's ad server, an ad service that can't be had here. It is not the real
// service: a small HttpListener program on 127.0.0.1 that answers the SDK's /config and /ads
// requests from apps.json and from what the SDK sends, serves a creative (template.zip with an
// index.html) and an icon under /assets/, takes /tpat tracking calls, and prints each request.
// Start it with: dotnet run --project stubs/AdServer -- PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace AdServerStandIn
{
    public record ReceivedRequest(string Method, string Path, string Body);

    public class AdServer
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly JsonObject m_apps;
        private readonly string m_baseUrl;
        private readonly List<ReceivedRequest> m_requests = new List<ReceivedRequest>();

        private static readonly byte[] s_icon = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP438DwHwAGgAJ/EEwb4QAAAABJRU5ErkJggg==");

        private const string k_creative = @"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><title>Stand-in ad</title>
<style>body{margin:0;height:100vh;background:#222;color:#fff;font-family:sans-serif;display:flex;flex-direction:column;align-items:center;justify-content:center}</style>
</head><body><img id=""icon"" width=""64"" height=""64""><h1>Stand-in ad</h1><button id=""close"">Close</button>
<script>
window.zenteza = window.zenteza || {};
var bridge = window.zenteza.mraidBridge = window.zenteza.mraidBridge || {};
function send(command) { if (bridge.notifyContainer) { bridge.notifyContainer(command); } }
bridge.notifyPropertiesChange = function (properties) { send('mraid://propertiesChangeCompleted'); };
bridge.notifyReadyEvent = function (replacements) {
  document.getElementById('icon').src = 'file:///' + String(replacements.APP_ICON).replace(/\\/g, '/');
  send('mraid://tpat/?event=checkpoint.0');
  setTimeout(function () { send('mraid://tpat/?event=checkpoint.100'); }, 3000);
};
bridge.notifyCommandComplete = function () {};
document.getElementById('close').onclick = function () { send('mraid://close'); };
</script></body></html>";

        public AdServer(int port, string appsFile)
        {
            m_apps = JsonNode.Parse(File.ReadAllText(appsFile)).AsObject();
            m_baseUrl = $"http://127.0.0.1:{port}";
            m_listener.Prefixes.Add(m_baseUrl + "/");
        }

        public string BaseUrl => m_baseUrl;

        public List<ReceivedRequest> Requests
        {
            get { lock (m_requests) { return m_requests.ToList(); } }
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop() => m_listener.Close();

        private void Listen()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                // Stop closed the listener.
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var received = new ReceivedRequest(context.Request.HttpMethod, context.Request.Url.PathAndQuery, body);
                lock (m_requests) { m_requests.Add(received); }
                Console.WriteLine($"{received.Method} {received.Path} {received.Body}");

                (int status, string contentType, byte[] content) = context.Request.Url.AbsolutePath switch
                {
                    "/config" => Config(body),
                    "/ads" => Ads(body),
                    "/assets/template.zip" => (200, "application/zip", TemplateZip()),
                    "/assets/icon.png" => (200, "image/png", s_icon),
                    "/tpat" => (200, "text/plain", Array.Empty<byte>()),
                    _ => NotFound("Not found")
                };

                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.OutputStream.Write(content);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine($"Could not answer: {e.Message}");
            }
        }

        private (int, string, byte[]) Config(string body)
        {
            JsonObject app = FindApp(body);
            if (app == null)
            {
                return NotFound("Unknown app id");
            }

            var placements = new JsonArray();
            foreach (JsonNode placement in app["placements"].AsArray())
            {
                JsonObject copy = placement.DeepClone().AsObject();
                copy.Remove("sleep");
                copy.Remove("no_fill");
                placements.Add(copy);
            }

            var reply = new JsonObject
            {
                ["placements"] = placements,
                ["endpoints"] = new JsonObject
                {
                    ["ads"] = m_baseUrl + "/ads",
                    ["log"] = m_baseUrl + "/log",
                    ["new"] = m_baseUrl + "/new",
                    ["ri"] = m_baseUrl + "/ri",
                    ["sdk_bi"] = m_baseUrl + "/sdk_bi"
                },
                ["config"] = new JsonObject { ["refresh_time"] = 86400000 },
                ["template"] = new JsonObject { ["heartbeat_check_enabled"] = true },
                ["disable_ad_id"] = app["disable_ad_id"]?.DeepClone()
            };
            return Json(reply);
        }

        private (int, string, byte[]) Ads(string body)
        {
            JsonObject app = FindApp(body);
            string placementName = JsonNode.Parse(body)?["request"]?["placements"]?[0]?.ToString();
            JsonNode placement = app?["placements"].AsArray().FirstOrDefault(p => (string)p["reference_id"] == placementName);
            if (placement == null)
            {
                return NotFound("Unknown placement");
            }

            if ((bool?)placement["no_fill"] == true)
            {
                return Json(new JsonObject { ["ads"] = new JsonArray() });
            }

            JsonObject markup;
            long sleep = (long?)placement["sleep"] ?? 0;
            if (sleep > 0)
            {
                markup = new JsonObject { ["sleep"] = sleep, ["info"] = "Placement is resting" };
            }
            else
            {
                string id = Guid.NewGuid().ToString();
                markup = new JsonObject
                {
                    ["id"] = id,
                    ["adType"] = "zenteza_mraid",
                    ["campaign"] = "campaign|creative",
                    ["template_type"] = (bool?)placement["is_incentivized"] == true ? "rewarded" : "interstitial",
                    ["templateURL"] = m_baseUrl + "/assets/template.zip",
                    ["timestamp_delivered"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                    ["expiry"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
                    ["templateSettings"] = new JsonObject
                    {
                        ["normal_replacements"] = new JsonObject { ["START_MUTED"] = "false", ["INCENTIVIZED_TITLE_TEXT"] = "Close the ad?" },
                        ["cacheable_replacements"] = new JsonObject
                        {
                            ["APP_ICON"] = new JsonObject { ["url"] = m_baseUrl + "/assets/icon.png", ["extension"] = "png" }
                        }
                    },
                    ["tpat"] = new JsonObject
                    {
                        ["checkpoint.0"] = new JsonArray(m_baseUrl + $"/tpat?event=checkpoint.0&id={id}"),
                        ["checkpoint.100"] = new JsonArray(m_baseUrl + $"/tpat?event=checkpoint.100&id={id}")
                    }
                };
            }
            return Json(new JsonObject { ["ads"] = new JsonArray(new JsonObject { ["ad_markup"] = markup }) });
        }

        private JsonObject FindApp(string body)
        {
            try
            {
                string appId = JsonNode.Parse(body)?["app"]?["id"]?.ToString();
                return appId == null ? null : m_apps[appId]?.AsObject();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] TemplateZip()
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                using var writer = new StreamWriter(zip.CreateEntry("index.html").Open());
                writer.Write(k_creative);
            }
            return stream.ToArray();
        }

        private static (int, string, byte[]) Json(JsonNode reply) => (200, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString()));

        private static (int, string, byte[]) NotFound(string message) => (404, "text/plain", Encoding.UTF8.GetBytes(message));

        public static void Main(string[] args)
        {
            var server = new AdServer(int.Parse(args[0]), Path.Combine(AppContext.BaseDirectory, "apps.json"));
            server.Start();
            Console.WriteLine($"Ad server stand-in listening on {server.BaseUrl}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
