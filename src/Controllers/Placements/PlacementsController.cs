/*
 * Routes load and play calls by placement name to one PlacementController per placement.
 * Placements are registered from server configs in a concurrent dictionary, and calls for names
 * that were never added are logged and rejected.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Models.ServerModels;
using ObleNex.Public;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace ObleNex.Controllers.Placements
{
    internal class PlacementsController : IPlacementsController
    {
        /// <summary>
        /// Keyed by placement name; TryAdd keeps the first config added for a name and ignores
        /// later duplicates.
        /// </summary>
        private ConcurrentDictionary<string, IPlacementController> m_placments = new();
        public bool LoadAd(string placement)
        {
            if (!m_placments.ContainsKey(placement))
            {
                Instrumentation.LogError("Don't have a placement with that name!", nameof(LoadAd));
                return false;
            }
            // The load task is started but not awaited, so true only means the placement exists,
            // not that an ad loaded.
            m_placments[placement].LoadAd();
            return true;
        }

        public async Task<DravatorAdPlayInfo> PlayAd(string placement, AdConfig config, DravatorAdPlayInfo info)
        {
            // The placement name is set on info first, so failure results also carry it.
            info.Placement = placement;
            if (!m_placments.ContainsKey(placement))
            {
                info.Success = false;
                info.ErrorMessage = $"Don't have a placement with that name ({placement})!";
                info.Placement = placement;
                Instrumentation.LogError(info.ErrorMessage, nameof(PlayAd));
                return info;
            }
            return await m_placments[placement].PlayAd(config, info);
        }

        public void AddPlacement(PlacementConfigFromServer placementInfo)
        {
            if (placementInfo == null)
            {
                Instrumentation.LogError("Missing Placement Name", nameof(AddPlacement));
                return;
            }
            m_placments.TryAdd(placementInfo.Name, new PlacementController(placementInfo));
        }

        /// <summary>
        /// Has nothing to prepare, so it completes at once and reports ready.
        /// </summary>
        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
