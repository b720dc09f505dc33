/*
 * Stub database controller whose readiness wait completes at once and always reports true, so
 * callers that await readiness never block on it.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ObleNex.CrossCuttingConcerns;

namespace ObleNex.Controllers.ControllerInterfaces
{
    // ReSharper disable once InconsistentNaming
    internal class DatabaseController : IDatabaseController
    {

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
