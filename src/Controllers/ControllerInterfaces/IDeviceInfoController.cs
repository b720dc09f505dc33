/*
 * Device-info controller: exposes device data as a dictionary and a user agent asynchronously,
 * logs device info, stores the publisher window and reports the app's width and height.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IDeviceInfoController : IBaseController
    {
        Task<IDictionary<string, string>> GetDataAsDictionary();
        void LogDeviceInfo();

        void SetPublisherWindow(Window publisherWindow);

        Window GetPublisherWindow();

        Task<string> GetUserAgent();

        long GetAppWidth();

        long GetAppHeight();
    }
}
