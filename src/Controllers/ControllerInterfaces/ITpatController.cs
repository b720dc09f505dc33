/*
 * Fires a TPAT for a display ad controller using the command's parameters.
 */
using System.Collections.Generic;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface ITpatController : IBaseController
    {
        void FireTpat(DisplayAdControllerBase displayController, Dictionary<string, string> commandParams);
    }
}
