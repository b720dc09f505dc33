/*
 * Persistent settings contract that holds only the disable-ad-id switch.
 */
namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IPersistentSettingsController : IBaseController
    {
        public bool DisableAdId { get; set; }
    }
}
