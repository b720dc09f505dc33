/*
 * Thin wrapper that creates a crash-check model for one display ad controller and forwards each
 * latest event string to it unchanged.
 */
using ObleNex.Models.CreativeBundles;

namespace ObleNex.Controllers.CreativeBundles
{
    internal class CreativeHeartbeatController
    {
        internal CheckForCreativesThatCrashModel m_checkForCreativesThatCrash;

        internal CreativeHeartbeatController(DisplayAdControllerBase displayAdController)
        {
            m_checkForCreativesThatCrash = new CheckForCreativesThatCrashModel(displayAdController);
        }

        internal void UpdateWithLatestEvent(string lastEvent)
        {
            m_checkForCreativesThatCrash.UpdateWithLatestEvent(lastEvent);
        }

    }
}
