/*
 * Publisher app info contract: sets and gets the app id, returns the data as a dictionary, and
 * logs the publisher info.
 */
using System.Collections.Generic;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IPublisherAppInfoController : IBaseController
    {
        IDictionary<string, string> GetDataAsDictionary();
        void LogPublisherInfo();

        void SetPublisherAppId(string appId);

        string GetPublisherAppId();
    }
}
