using System.Collections.Generic;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces.Privacy;

namespace ObleNex.Controllers.Privacy
{
    /// <summary>
    /// GDPR consent. Nothing asks the user, so it holds the state of no consent asked.
    /// </summary>
    internal class GdprController : IGdprController
    {
        public IDictionary<string, string> GetDataAsDictionary()
        {
            return new Dictionary<string, string>
            {
                { "user[gdpr][consent_status]", GetConsentStatus() },
                { "user[gdpr][consent_source]", GetConsentSource() },
                { "user[gdpr][consent_message_version]", GetConsentVersion() },
                { "user[gdpr][consent_timestamp]", GetConsentTimestamp().ToString() }
            };
        }

        public string GetConsentStatus() => "unknown";

        public bool GetConsentNeeded() => false;

        public string GetConsentSource() => "no_interaction";

        public string GetConsentVersion() => string.Empty;

        public long GetConsentTimestamp() => 0;

        public string GetConsentTitle() => string.Empty;

        public string GetConsentBody() => string.Empty;

        public string GetConsentPrimaryButtonText() => string.Empty;

        public string GetConsentSecondaryButtonText() => string.Empty;

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
