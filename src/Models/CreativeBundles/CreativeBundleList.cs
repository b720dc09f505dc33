using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces.Creatives;
using ObleNex.Controllers.CreativeBundles;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.Models.CreativeBundles
{
    /// <summary>
    /// A placement's creative bundles, each with its ad's expiry. A bundle can play while it is
    /// LOAD, all its parts are stored and it has not expired.
    /// </summary>
    internal class CreativeBundleList
    {
        private ConcurrentDictionary<CreativeBundleController, double> m_bundles = new ConcurrentDictionary<CreativeBundleController, double>();

        /// <summary>
        /// Makes the bundle's controller, in a folder of its own, and keeps it.
        /// </summary>
        internal CreativeBundleController SaveCreativeInfo(AdResponse adResponse, string placementName)
        {
            var bundleController = new CreativeBundleController(adResponse, placementName, Guid.NewGuid().ToString());
            m_bundles[bundleController] = adResponse.Expiry;
            return bundleController;
        }

        internal int GetReadyBundleCount()
        {
            return m_bundles.Keys.Count(IsPlayable);
        }

        /// <summary>
        /// Clears out stale and bad bundles, then gives the first one that can play, or null.
        /// </summary>
        internal async Task<CreativeBundleController> GetNextPlayableBundleController()
        {
            await CheckForStaleOrBadBundles();
            return m_bundles.Keys.FirstOrDefault(IsPlayable);
        }

        internal void RememberBundleWasSeen(ICreativeBundleController bundleController)
        {
            bundleController.SetBundleStatus(CreativeBundleModel.AdBundleState.SEEN);
        }

        /// <summary>
        /// Drops and deletes the BAD, SEEN and expired bundles.
        /// </summary>
        internal async Task CheckForStaleOrBadBundles()
        {
            foreach (var bundle in m_bundles.Keys)
            {
                if (bundle.GetBundleStatus() != CreativeBundleModel.AdBundleState.LOAD || IsExpired(bundle))
                {
                    m_bundles.TryRemove(bundle, out _);
                    await bundle.DeleteBundle();
                }
            }
        }

        private bool IsPlayable(CreativeBundleController bundle)
        {
            return bundle.GetBundleStatus() == CreativeBundleModel.AdBundleState.LOAD && bundle.BundleIsReadyToPlay() && !IsExpired(bundle);
        }

        private bool IsExpired(CreativeBundleController bundle)
        {
            return m_bundles.TryGetValue(bundle, out double expiry) && expiry > 0 && expiry < DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
