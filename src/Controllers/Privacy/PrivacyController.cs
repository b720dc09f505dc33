/*
 * Decides whether device identifiers are passed along or replaced with an empty string. The check
 * uses flags on the initialization controller, and an identifier is withheld when that controller
 * is missing.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Controllers.ControllerInterfaces.Privacy;
using System.Threading.Tasks;

namespace ObleNex.Controllers.Privacy
{
    internal class PrivacyController : IPrivacyController
    {
        /// <summary>
        /// Returns empty when there is no initialization controller or when ad ids are disabled;
        /// otherwise it returns the given id unchanged.
        /// </summary>
        public string GetAdvertiserIdIfWeShould(string msaid)
        {
            if (InstanceManager.InitializationController == null)
            {
                return string.Empty;
            }
            if (InstanceManager.InitializationController.DisableAdId)
            {
                return string.Empty;
            }
            return msaid;
        }

        /// <summary>
        /// Follows the same rule as the ad id, but uses the DisableAshwid flag.
        /// </summary>
        public string GetAshwidIfWeShould(string ashwid)
        {
            if (InstanceManager.InitializationController == null)
            {
                return string.Empty;
            }
            if (InstanceManager.InitializationController.DisableAshwid)
            {
                return string.Empty;
            }
            return ashwid;
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
