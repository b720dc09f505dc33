/*
 * Wraps one DeviceInfo instance and hands its readings to the rest of the SDK, mostly as a flat
 * string dictionary with bracketed form-style keys. The async members first await
 * IsDeviceInfoReady, so they read values only after the device info reports it is ready. The
 * synchronous getters for app width, app height and the publisher window read the current values
 * without waiting. The publisher window is stored on the device info object, so SetPublisherWindow
 * must run before callers such as the display ad controller ask for it.
 */
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.DeviceModels;
using Microsoft.UI.Xaml;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObleNex.Controllers
{
    internal class DeviceInfoController : IDeviceInfoController
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every call on this controller
        /// reads the same device info object.
        /// </summary>
        private IDeviceInfo m_deviceInfo;

        public DeviceInfoController()
        {
            m_deviceInfo = new DeviceInfo();
        }

        public async Task<IDictionary<string, string>> GetDataAsDictionary()
        {
            // Awaited before the dictionary is built; otherwise the values below could be read
            // before the device info has finished gathering them.
            await m_deviceInfo.IsDeviceInfoReady();

            var data = new Dictionary<string, string>() {
                { "device[osv]", m_deviceInfo.OsVersion },
                { "device[os]", "windows" },
                { "device[h]", m_deviceInfo.ScreenHeight.ToString() },
                { "device[w]", m_deviceInfo.ScreenWidth.ToString() },
                { "device[ua]", m_deviceInfo.UserAgent },
                { "device[model]", m_deviceInfo.Model },
                { "device[ifa]", m_deviceInfo.AdvertiserId },
                { "device[lmt]", !m_deviceInfo.AdTrackingEnabled ? "1" : "0" },
                { "device[make]", m_deviceInfo.Manufacturer },
                { "device[ext][zenteza][windows][locale]", m_deviceInfo.Locale },
                { "device[ext][zenteza][windows][msaid]", InstanceManager.PrivacyController.GetAdvertiserIdIfWeShould(m_deviceInfo.AdvertiserId) },
                { "device[ext][zenteza][windows][s(ashwid)]", InstanceManager.PrivacyController.GetAshwidIfWeShould(m_deviceInfo.HardwareId) },
                { "device[ext][zenteza][windows][language]", m_deviceInfo.Language },
                { "device[ext][zenteza][windows][connection_type]", m_deviceInfo.ConnectionType },
                { "device[ext][zenteza][windows][battery_state]", m_deviceInfo.BatteryState },
                { "device[ext][zenteza][windows][battery_saver_enabled]", m_deviceInfo.BatterySaverEnabledStatus },
                { "device[ext][zenteza][windows][battery_level]", m_deviceInfo.BatteryLevel },
                { "device[ext][zenteza][windows][storage_bytes_available]", m_deviceInfo.FreeSpace.ToString() },
                { "device[ext][zenteza][windows][time_zone]", m_deviceInfo.TimeZone },
                { "device[ext][zenteza][windows][os_name]", m_deviceInfo.OsName },
            };

            return data;
        }

        public async Task<string> GetUserAgent()
        {
            await m_deviceInfo.IsDeviceInfoReady();
            return m_deviceInfo.UserAgent;
        }

        public void LogDeviceInfo()
        {
            m_deviceInfo.LogDeviceInfo();
        }

        public void SetPublisherWindow(Window publisherWindow)
        {
            m_deviceInfo.SetPublisherWindow(publisherWindow);
        }

        public Window GetPublisherWindow()
        {
            return m_deviceInfo.GetPublisherWindow();
        }

        /// <summary>
        /// Returns the device info's ScreenWidth without waiting for readiness; the display ad
        /// controller subtracts its X offset from this value to size its popup.
        /// </summary>
        public long GetAppWidth()
        {
            return m_deviceInfo.ScreenWidth;
        }

        public long GetAppHeight()
        {
            return m_deviceInfo.ScreenHeight; 

        }

        /// <summary>
        /// Lets callers await readiness without reading any value; whenever the wait completes, the
        /// result is true.
        /// </summary>
        public async Task<bool> WaitUntilReady()
        {
            await m_deviceInfo.IsDeviceInfoReady();
            return true;
        }
    }
}
