/*
 * Keeps statistics for one placement's creative. Actions with values are recorded in a stats
 * model, and any failure there is logged rather than thrown. A flag records that a rewarded ad was
 * watched. The controller also holds the placement controller it was created with.
 */
using System;
using ObleNex.Controllers.Placements;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.ServerURLs;
using ObleNex.Models.CreativeBundles;

namespace ObleNex.Controllers.CreativeBundles
{
    internal class CreativeBundleStatisticsController
    {
        private PlacementController m_placementController;
        private bool m_rewardedVideoWatched;
        /// <summary>
        /// Created along with the controller, and internal, so other code in the assembly can read
        /// the recorded statistics.
        /// </summary>
        internal CreativeBundleStatisticsModel m_statsModel = new CreativeBundleStatisticsModel();

        public CreativeBundleStatisticsController(PlacementController placementController)
        {
            m_placementController = placementController;
        }

        internal void RememberActionWithValue(string action, string actionValue)
        {
            try
            {
                // Delegates to the model; any exception is logged and swallowed, so recording
                // never disrupts the caller.
                m_statsModel.RememberActionWithValue(action, actionValue);
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(RememberActionWithValue));
            }
        }

        internal void RememberRewardedAdWatched(bool value)
        {
            m_rewardedVideoWatched = true;
        }


    }
}
