/*
 * Initialization contract: Start takes an app id and config, and its outcome is reported through
 * the success or failure handler. The interface also exposes a data dictionary, a heartbeat flag,
 * and settable switches that disable the ad id and the Ashwid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObleNex.Public;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IInitializationController : IBaseController
    {
        IDictionary<string, string> GetDataAsDictionary();

        Task<bool> Start(string appID, ObleNexConfig config, System.EventHandler<InitializationSuccessEventArgs> onInitCompleted, System.EventHandler<InitializationFailureEventArgs> onInitFailed);

        public bool HeartbeatEnabled { get; }

        public bool DisableAdId { get; set; }
        public bool DisableAshwid { get; set; }
    }
}
