using System.Threading.Tasks;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IRequestController : IBaseController
    {
        /// <summary>
        /// Loads the game configuration from the server.
        /// </summary>
        /// <returns>A task that completes when the <see cref="IRequestController"/> request has either completed or failed.</returns>
        Task SendConfigRequest();
        /// <summary>
        /// Requests an ad from the server.
        /// </summary>
        /// <param name="placementName">The placement name that identifies this ad.</param>
        /// <param name="isHeaderBidding">True if this is a header bidding ad, false otherwise.</param>
        /// <returns>A task that completes when the <see cref="IRequestController"/> request has either completed or failed.</returns>
        Task SendAdRequest(string placementName, bool isHeaderBidding);
        /// <summary>
        /// Download an asset from the server.
        /// </summary>
        /// <param name="placementName">The placement name that identifies this asset.</param>
        /// <param name="uri">The uniform resource identifier pointing to the resource.</param>
        /// <param name="eventId">The event id identifying this asset.</param>
        /// <param name="key">The key identifying this asset.</param>
        /// <param name="folderName">The folder name identifying this asset.</param>
        /// <returns>Returns true when the asset is downloaded from the server, or false otherwise.</returns>
        bool DownloadAsset(string placementName, string uri, string eventId, string key, string folderName);
        /// <summary>
        /// Checks for pending requests.
        /// </summary>
        /// <returns>True if there are pending requests, or false otherwise.</returns>
        Task<bool> CheckForPendingRequests();

        /// <summary>
        /// Sends a third-party ad tracker (TPAT) request.
        /// </summary>
        /// <param name="url">The uniform resource identifier pointing to the resource.</param>
        /// <returns>A task that completes when the <see cref="IRequestController"/> request has either completed or failed.</returns>
        public Task SendTpat(string url);

        /// <summary>
        /// Emit an event whenever a Request completes.
        /// </summary>
        event System.EventHandler<ResponseBase> RequestComplete;

        /// <summary>
        /// Group names used to route RequestComplete events to the handler that sent the request.
        /// </summary>
        public string ConfigGroup { get; }

        public string TPATGroup { get; }
    }
}
