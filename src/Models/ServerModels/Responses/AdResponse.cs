using System.Collections.Concurrent;
using System.Collections.Generic;
using ObleNex.Models.ServerModels.Responses.JSON;

namespace ObleNex.Models.ServerModels.Responses
{
    /// <summary>
    /// The /ads reply; Parse fills the ad's values from its ad_markup.
    /// </summary>
    class AdResponse : ResponseBase
    {
        public string AdType { get; private set; } = string.Empty;
        public string TemplateUrl { get; private set; } = string.Empty;
        public string TemplateType { get; private set; } = string.Empty;
        public string EventId { get; private set; } = string.Empty;
        public string CampaignId { get; private set; } = string.Empty;
        public string CreativeId { get; private set; } = string.Empty;

        /// <summary>
        /// Unix time in seconds after which the ad may no longer play; 0 when the reply has none.
        /// </summary>
        public double Expiry { get; private set; }

        public ConcurrentDictionary<string, string> NormalReplacements { get; private set; } = new();
        public ConcurrentDictionary<string, string> CacheableReplacements { get; private set; } = new();

        /// <summary>
        /// Tracking URLs by event name.
        /// </summary>
        public ConcurrentDictionary<string, List<string>> Tpats { get; private set; } = new();

        internal void Parse(ParseAdResponseModel parser)
        {
            AdType = parser.GetAdType();
            TemplateUrl = parser.TemplateUrl();
            TemplateType = parser.GetTemplateType();
            EventId = parser.GetId();
            CampaignId = parser.CampaignId();
            CreativeId = parser.CreativeId();
            Expiry = parser.Expiry();
            NormalReplacements = parser.GetNormalReplacements();
            CacheableReplacements = parser.GetCacheableReplacements();
            Tpats = parser.GetTpatUrls();
        }

        /// <summary>
        /// A new map of the normal and cacheable replacements plus templateURL, for the creative.
        /// </summary>
        internal ConcurrentDictionary<string, string> GetAllAdReplacements()
        {
            var replacements = new ConcurrentDictionary<string, string>(NormalReplacements);
            foreach (var pair in CacheableReplacements)
            {
                replacements[pair.Key] = pair.Value;
            }
            replacements["templateURL"] = TemplateUrl;
            return replacements;
        }
    }
}
