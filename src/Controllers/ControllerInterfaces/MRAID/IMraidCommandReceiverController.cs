/*
 * Processes one received MRAID command string. The display ad controller may be null, which the
 * nullable annotation allows.
 */
namespace ObleNex.Controllers.ControllerInterfaces.MRAID
{
    internal interface IMraidCommandReceiverController : IBaseController
    {
#nullable enable
        bool ProcessReceivedMraidCommand(string fullCommandString, DisplayAdControllerBase? displayAdController);
    }
}
