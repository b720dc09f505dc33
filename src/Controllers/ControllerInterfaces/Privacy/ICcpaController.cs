/*
 * CCPA controller contract, which returns its data as a thread-safe concurrent dictionary.
 */
using System.Collections.Concurrent;

namespace ObleNex.Controllers.ControllerInterfaces.Privacy
{
    // ReSharper disable once InconsistentNaming
    internal interface ICcpaController : IBaseController
    {
        ConcurrentDictionary<string, string> GetDataAsDictionary();
    }
}
