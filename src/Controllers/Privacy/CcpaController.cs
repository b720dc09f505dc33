using System.Collections.Concurrent;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces.Privacy;

namespace ObleNex.Controllers.Privacy
{
    /// <summary>
    /// CCPA status. Nothing asks the user, so the user has not opted out.
    /// </summary>
    internal class CcpaController : ICcpaController
    {
        public ConcurrentDictionary<string, string> GetDataAsDictionary()
        {
            ConcurrentDictionary<string, string> data = new ConcurrentDictionary<string, string>();
            data.TryAdd("user[ccpa][status]", "opted_in");
            return data;
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
