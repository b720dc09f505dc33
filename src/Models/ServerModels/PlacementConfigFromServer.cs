/*
 * Holds one placement's settings as read from the server; only code in the same assembly can set
 * them.
 */
namespace ObleNex.Models.ServerModels
{
    public sealed class PlacementConfigFromServer
    {
        public string Name { internal set; get; }
        public bool IsAutoCached { internal set; get; }
        public bool IsIncentivized { internal set; get; }
        public bool IsHeaderBidding { internal set; get; }
        public int MaxHeaderBiddingCache { internal set; get; }
    }
}
