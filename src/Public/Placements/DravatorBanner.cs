/*
 * Pairs a banner placement identifier with an optional bid response, which stays null until one is
 * loaded.
 */
namespace ObleNex.Public.Placements
{
    public sealed class DravatorBanner
    {
        public string PlacementId { get; private set; }
        public string? BidResponse { get; set; } = null;

        public DravatorBanner(string placementId)
        {
            PlacementId = placementId;
        }

        /// <summary>
        /// Only stores the string and overwrites any earlier response. Nothing here validates or
        /// parses it.
        /// </summary>
        public void LoadWithBidResponse(string bidResponse)
        {
            BidResponse = bidResponse;
        }
    }
}
