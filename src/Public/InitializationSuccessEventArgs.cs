/*
 * Hands the server's placement configurations to handlers of a successful initialization.
 */
using ObleNex.Models.ServerModels;

namespace ObleNex.Public
{
    public sealed class InitializationSuccessEventArgs
    {
        public PlacementConfigFromServer[] Placements { get; private set; } = new PlacementConfigFromServer[0];
        /// <summary>
        /// With no arguments, params supplies an empty array. An explicit null leaves Placements
        /// null.
        /// </summary>
        public InitializationSuccessEventArgs(params PlacementConfigFromServer[] placements) => Placements = placements;
    }
}
