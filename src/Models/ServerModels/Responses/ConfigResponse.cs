using System.Collections.Generic;

namespace ObleNex.Models.ServerModels.Responses
{
    /// <summary>
    /// The /config reply; InitializationController fills Placements from it.
    /// </summary>
    class ConfigResponse : ResponseBase
    {
        public List<PlacementConfigFromServer> Placements { get; set; } = new List<PlacementConfigFromServer>();

        public string ConfigExtension { get; set; } = string.Empty;
    }
}
