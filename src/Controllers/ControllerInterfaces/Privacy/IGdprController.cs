/*
 * GDPR consent contract: status, whether consent is needed, source, version, and a timestamp as a
 * long, plus the title, body and both button texts. It also offers a dictionary of its data.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace ObleNex.Controllers.ControllerInterfaces.Privacy
{
    // ReSharper disable once InconsistentNaming
    internal interface IGdprController : IBaseController
    {
        IDictionary<string, string> GetDataAsDictionary();

        string GetConsentStatus();

        bool GetConsentNeeded();

        string GetConsentSource();

        string GetConsentVersion();

        long GetConsentTimestamp();

        string GetConsentTitle();

        string GetConsentBody();

        string GetConsentPrimaryButtonText();

        string GetConsentSecondaryButtonText();
    }
}
