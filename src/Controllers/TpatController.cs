using System.Collections.Generic;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.CrossCuttingConcerns;

namespace ObleNex.Controllers
{
    internal class TpatController : ITpatController
    {
        /// <summary>
        /// Sends each tracking URL the ad holds for the command's event.
        /// </summary>
        public void FireTpat(DisplayAdControllerBase displayController, Dictionary<string, string> commandParams)
        {
            if (!commandParams.TryGetValue("event", out string eventName))
            {
                Instrumentation.LogError("TPAT command without an event.", nameof(FireTpat));
                return;
            }

            foreach (string url in displayController.TpatsModel.GetUrls(eventName))
            {
                _ = InstanceManager.RequestController.SendTpat(url);
            }
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
