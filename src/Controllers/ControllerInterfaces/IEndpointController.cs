/*
 * Settable endpoint URLs for config, new, ads, log, early-reward and SdkBi requests, plus a method
 * that adds the config path to a given endpoint URL.
 */
namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IEndpointController : IBaseController
    {
        public string ConfigEndpoint { get; set; }
        public string NewEndpoint { get; set; }
        public string AdsEndpoint { get; set; }
        public string LogEndpoint { get; set; }
        public string EarlyRewardEndpoint { get; set; }
        public string SdkBiEndpoint { get; set; }

        public void AddConfigPathToUrl(string endpoint);
    }
}
