/*
 * Placements contract keyed by placement name: registers a placement from server config, loads an
 * ad synchronously, and plays an ad, passing in the play info to return.
 */
using System.Threading.Tasks;
using ObleNex.Models.ServerModels;
using ObleNex.Public;

namespace ObleNex.Controllers.ControllerInterfaces.Placements
{
    // ReSharper disable once InconsistentNaming
    internal interface IPlacementsController : IBaseController
    {
        bool LoadAd(string placement);

        Task<DravatorAdPlayInfo> PlayAd(string placement, AdConfig config, DravatorAdPlayInfo retVal);

        void AddPlacement(PlacementConfigFromServer placementInfo);
    }
}
