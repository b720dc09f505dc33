/*
 * Builds the JSON properties used to initialize a template, given whether it is incentivized.
 */
using System.Text.Json.Nodes;

namespace ObleNex.Controllers.ControllerInterfaces.MRAID
{
    internal interface IMraidBridgePropertiesController : IBaseController
    {
        JsonObject GetInitializeProperties(string templateName, bool isIncentivized);
    }
}
