using System.Collections.Generic;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.Models
{
    /// <summary>
    /// The ad's tracking URLs by event name.
    /// </summary>
    internal class TpatsModel
    {
        private IDictionary<string, List<string>> m_tpats;

        public TpatsModel(AdResponse adResponse)
        {
            m_tpats = adResponse.Tpats;
        }

        /// <summary>
        /// The URLs for the event; empty when the ad has none.
        /// </summary>
        internal List<string> GetUrls(string eventName)
        {
            return m_tpats.TryGetValue(eventName, out var urls) ? urls : new List<string>();
        }
    }
}
