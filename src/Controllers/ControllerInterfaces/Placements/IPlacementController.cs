/*
 * Single placement contract: its name, an asynchronous load that returns a success flag, and
 * playing an ad with a config and play info.
 */
using System.Threading.Tasks;
using ObleNex.Public;

namespace ObleNex.Controllers.ControllerInterfaces.Placements
{
    // ReSharper disable once InconsistentNaming
    internal interface IPlacementController
    {
        string PlacementName { get; }

        Task<bool> LoadAd();

        Task<DravatorAdPlayInfo> PlayAd(AdConfig config, DravatorAdPlayInfo info);
    }
}
