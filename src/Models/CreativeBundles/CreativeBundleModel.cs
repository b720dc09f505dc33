using System.Collections.Concurrent;
using System.Linq;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.Models.CreativeBundles
{
    /// <summary>
    /// One ad's creative parts: the URLs to download and those already stored, keyed by URL.
    /// </summary>
    internal class CreativeBundleModel
    {
        internal enum AdBundleState
        {
            LOAD,
            SEEN,
            BAD
        }

        public string EventId { get; private set; }

        public AdBundleState Status { get; set; } = AdBundleState.LOAD;

        public ConcurrentDictionary<string, string> PartsUrls { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The stored parts: URL to path relative to the creatives folder.
        /// </summary>
        public ConcurrentDictionary<string, string> UrlsDownloaded { get; } = new ConcurrentDictionary<string, string>();

        public CreativeBundleModel(AdResponse adResponse)
        {
            EventId = adResponse.EventId;
        }

        internal bool CheckIfAllPartsHaveBeenDownloaded()
        {
            return PartsUrls.Values.All(url => UrlsDownloaded.ContainsKey(url));
        }
    }
}
