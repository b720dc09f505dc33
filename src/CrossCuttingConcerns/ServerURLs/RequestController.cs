using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.Models.Database;
using ObleNex.Models.SerializationModels;
using ObleNex.Models.ServerModels.Requests;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.CrossCuttingConcerns.ServerURLs
{
    /// <summary>
    /// Keeps the SDK's requests in a table and sends those that are due. A send that gets no
    /// answer, a 5xx, or a part that can't be stored is tried again after RetryPeriod, up to
    /// RetryCount tries; then the response goes out with Result ERROR. Every finished request
    /// raises RequestComplete, and its group tells the listeners whose it is.
    /// </summary>
    internal class RequestController : IRequestController
    {
        private DbTable<RequestBase> m_requests = new DbTable<RequestBase>();
        private object m_syncObject = new object();

        public event EventHandler<ResponseBase> RequestComplete;

        public string ConfigGroup { get; } = GetCustomGroupName(InstanceManager.NameSpace, "_config");

        public string TPATGroup { get; } = GetCustomGroupName(InstanceManager.NameSpace, "_tpat");

        internal static string GetCustomGroupName(string nameSpace, string suffix)
        {
            return nameSpace + suffix;
        }

        public async Task SendConfigRequest()
        {
            var request = new ServerRequests()
            {
                Url = InstanceManager.EndpointController.ConfigEndpoint,
                Group = ConfigGroup
            };
            await AddRequestData(request);
            m_requests.AddRequest(request.Id, request);
            await CheckForPendingRequests();
        }

        public async Task SendAdRequest(string placementName, bool isHeaderBidding)
        {
            var request = new AdRequest(placementName, isHeaderBidding)
            {
                Url = InstanceManager.EndpointController.AdsEndpoint,
                Group = GetCustomGroupName(InstanceManager.NameSpace, $"_{placementName}_ad_request")
            };
            await AddRequestData(request);
            AddData(request, JsonDictionaryModel.FillDictionaryWithPlacementInfo(placementName, isHeaderBidding));
            m_requests.AddRequest(request.Id, request);
            await CheckForPendingRequests();
        }

        /// <summary>
        /// Queues the part; it is sent at the next CheckForPendingRequests and stored under its
        /// URL's file name in the bundle's folder.
        /// </summary>
        public bool DownloadAsset(string placementName, string uri, string eventId, string key, string folderName)
        {
            try
            {
                var request = new AssetRequest()
                {
                    Url = uri,
                    Group = GetCustomGroupName(InstanceManager.NameSpace, $"_{placementName}_ad_part"),
                    FileName = Path.GetFileName(new Uri(uri).LocalPath),
                    BundleFolderName = folderName
                };
                m_requests.AddRequest(request.Id, request);
                return true;
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(DownloadAsset));
                return false;
            }
        }

        public async Task SendTpat(string url)
        {
            var request = new TpatRequest() { Url = url, Group = TPATGroup };
            m_requests.AddRequest(request.Id, request);
            await CheckForPendingRequests();
        }

        /// <summary>
        /// Sends every request that is due and waits for them; true when there was one.
        /// </summary>
        public async Task<bool> CheckForPendingRequests()
        {
            List<RequestBase> pendingRequests;
            lock (m_syncObject)
            {
                // Marked SENT under the lock, so two checks never send the same request.
                pendingRequests = m_requests.GetPendingRequests();
                pendingRequests.ForEach(request => request.State = NetworkRequestState.SENT);
            }

            await Task.WhenAll(pendingRequests.Select(Send));
            return pendingRequests.Count > 0;
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }

        private async Task Send(RequestBase request)
        {
            ResponseBase response = CreateResponse(request);
            try
            {
                using HttpResponseMessage reply = await HttpClientModel.GetHttpClient().SendAsync(CreateMessage(request));
                response.Status = (int)reply.StatusCode;
                if (response.Status >= 500)
                {
                    throw new HttpRequestException($"{request.Url} answered {response.Status}");
                }

                if (request is AssetRequest assetRequest)
                {
                    ((AssetResponse)response).AssetRelativePath = await StoreAsset(assetRequest, reply.EnsureSuccessStatusCode());
                }
                else
                {
                    response.ResponseAsString = await reply.Content.ReadAsStringAsync();
                }
                response.Result = NetworkResultStatus.DONE;
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(Send));
                if (ScheduleRetry(request))
                {
                    return;
                }
                response.Result = NetworkResultStatus.ERROR;
            }

            request.State = NetworkRequestState.DONE;
            m_requests.RemoveRequest(request);
            RequestComplete?.Invoke(this, response);
        }

        /// <summary>
        /// Moves When on by RetryPeriod and checks the table again then; false once the last try
        /// has been made.
        /// </summary>
        private bool ScheduleRetry(RequestBase request)
        {
            request.RetryPass++;
            if (request.RetryPass >= request.RetryCount)
            {
                return false;
            }

            request.When = DateTime.UtcNow + request.RetryPeriod;
            request.State = NetworkRequestState.NEW;
            _ = CheckForPendingRequestsAt(request.When);
            return true;
        }

        private async Task CheckForPendingRequestsAt(DateTime when)
        {
            // A timer can wake a moment before the clock reaches When, so wait until it has.
            for (TimeSpan wait = when - DateTime.UtcNow; wait > TimeSpan.Zero; wait = when - DateTime.UtcNow)
            {
                await Task.Delay(wait);
            }
            await CheckForPendingRequests();
        }

        private static ResponseBase CreateResponse(RequestBase request)
        {
            ResponseBase response = request switch
            {
                AdRequest => new AdResponse(),
                AssetRequest => new AssetResponse(),
                ServerRequests => new ConfigResponse(),
                _ => new ResponseBase()
            };
            response.OriginalRequest = request;
            return response;
        }

        private static HttpRequestMessage CreateMessage(RequestBase request)
        {
            var message = new HttpRequestMessage(request.Method == NetworkRequestMethod.GET ? HttpMethod.Get : HttpMethod.Post, request.Url);
            if (request.Method == NetworkRequestMethod.POSTJSON)
            {
                string json = JsonDictionaryModel.DictionaryToJson(request.Data).ToJsonString();
                message.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            return message;
        }

        /// <summary>
        /// Writes the part into the bundle's folder under the creatives folder, unpacks a .zip
        /// there too, and gives the part's path relative to the creatives folder.
        /// </summary>
        private static async Task<string> StoreAsset(AssetRequest request, HttpResponseMessage reply)
        {
            await InstanceManager.FileSystemController.WaitUntilReady();
            var bundleFolder = InstanceManager.FileSystemController.CreativesFolder.CreateSubFolder(request.BundleFolderName);
            string path = Path.Combine(bundleFolder.UwpStorageFolder.Path, request.FileName);
            await File.WriteAllBytesAsync(path, await reply.Content.ReadAsByteArrayAsync());
            if (path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                ZipFile.ExtractToDirectory(path, bundleFolder.UwpStorageFolder.Path, true);
            }
            return Path.Combine(request.BundleFolderName, request.FileName);
        }

        /// <summary>
        /// The device, app, config extension and privacy maps that config and ad requests carry.
        /// </summary>
        private static async Task AddRequestData(RequestBase request)
        {
            AddData(request, await InstanceManager.DeviceInfoController.GetDataAsDictionary());
            AddData(request, InstanceManager.PublisherAppInfoController.GetDataAsDictionary());
            AddData(request, InstanceManager.InitializationController.GetDataAsDictionary());
            AddData(request, InstanceManager.GdprController.GetDataAsDictionary());
            AddData(request, InstanceManager.CcpaController.GetDataAsDictionary());
            AddData(request, InstanceManager.CoppaController.GetDataAsDictionary());
        }

        private static void AddData(RequestBase request, IEnumerable<KeyValuePair<string, string>> data)
        {
            foreach (var pair in data)
            {
                request.Data[pair.Key] = pair.Value;
            }
        }
    }
}
