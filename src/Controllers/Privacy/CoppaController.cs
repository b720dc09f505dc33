using System.Collections.Generic;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces.Privacy;

namespace ObleNex.Controllers.Privacy
{
    /// <summary>
    /// COPPA status. Nothing asks the publisher, so it is unknown and sent empty.
    /// </summary>
    internal class CoppaController : ICoppaController
    {
        public IDictionary<string, string> GetDataAsDictionary()
        {
            return new Dictionary<string, string>
            {
                { "user[coppa][is_coppa]", "---NULL---_JSON--VALUE--" }
            };
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
