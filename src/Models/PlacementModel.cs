/*
 * Holds an immutable snapshot of one placement's settings, copied from the server's placement
 * configuration.
 */
using System.Collections.Concurrent;
using ObleNex.Models.ServerModels;

namespace ObleNex.Models
{
    internal class PlacementModel
    {
        public string Name { get; }
        public bool IsAutoCached { get; }
        public bool IsIncentivized { get; }
        public bool IsHeaderBidding { get; }
        public int MaxHeaderBiddingCache { get; }

        /// <summary>
        /// Copies all five values once, and the get-only properties keep them fixed afterwards. A
        /// null placementInfo throws at the first read.
        /// </summary>
        public PlacementModel(PlacementConfigFromServer placementInfo)
        {
            Name = placementInfo.Name;
            IsAutoCached = placementInfo.IsAutoCached;
            IsIncentivized = placementInfo.IsIncentivized;
            IsHeaderBidding = placementInfo.IsHeaderBidding;
            MaxHeaderBiddingCache = placementInfo.MaxHeaderBiddingCache;
        }
    }
}
