/*
 * Holds the service endpoint URLs as settable strings. Only the config endpoint gets a value here:
 * the constructor sets a default, and AddConfigPathToUrl can replace it by joining "config" onto a
 * supplied base. WaitUntilReady completes immediately with true, because nothing is loaded
 * asynchronously.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.ServerModels;
using ObleNex.Controllers.ControllerInterfaces;
namespace ObleNex.Controllers
{
    internal class EndpointController : IEndpointController
    {
        public string ConfigEndpoint { get; set; } = System.String.Empty;
        public string NewEndpoint { get; set; } = System.String.Empty;
        public string AdsEndpoint { get; set; } = System.String.Empty;
        public string CacheBustEndpoint { get; set; } = System.String.Empty;
        public string LogEndpoint { get; set; } = System.String.Empty;
        public string EarlyRewardEndpoint { get; set; } = System.String.Empty;
        public string SdkBiEndpoint { get; set; } = System.String.Empty;
        public EndpointController()
        {
            // The default config URL is the built-in base joined with /config; a later
            // AddConfigPathToUrl call overwrites it.
            this.ConfigEndpoint = UrlUtilities.UriCombine("https://config.adservice.example/", "/config");
        }
        public void AddConfigPathToUrl(string endpoint)
        {
            try
            {
                // A null, empty or whitespace endpoint is ignored, so the previous config URL
                // stays in effect.
                if (string.IsNullOrWhiteSpace(endpoint))
                {
                    Instrumentation.LogWarning("Received bad endpoint.  Ignoring...", nameof(AddConfigPathToUrl));
                    return;
                }
                this.ConfigEndpoint = UrlUtilities.UriCombine(endpoint, "config");
            }
            catch (System.Exception e)
            {
                Instrumentation.LogException(e, nameof(AddConfigPathToUrl));
            }
        }
        public async System.Threading.Tasks.Task<bool> WaitUntilReady()
        {
            await System.Threading.Tasks.Task.CompletedTask;
            return true;
        }
    }
}
