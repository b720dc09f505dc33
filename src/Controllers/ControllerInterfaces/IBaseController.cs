/*
 * Readiness contract that every controller interface here extends.
 */
using System.Threading.Tasks;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IBaseController
    {
         Task<bool> WaitUntilReady();
    }
}
