/*
 * Contract for device facts: screen size, OS name and version, user agent, model, manufacturer,
 * hardware id, free space, battery, network operator, time zone, connection, language, locale,
 * advertiser id and ad-tracking flag. It also covers logging, an asynchronous readiness check, and
 * storing the publisher window.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;

namespace ObleNex.Models.DeviceModels
{
    internal interface IDeviceInfo
    {
        long ScreenWidth { get; }

        long ScreenHeight { get; }

        string OsVersion { get; }

        string UserAgent { get; }

        string Model { get; }

        string Manufacturer { get; }

        string OsName { get; }

        string HardwareId { get; }

        /// <summary>
        /// Unsigned 64-bit value, so it cannot be negative.
        /// </summary>
        UInt64 FreeSpace { get; }

        string BatteryLevel { get; }

        string BatterySaverEnabledStatus { get; }

        string BatteryState { get; }

        string NetworkOperator { get; }

        string TimeZone { get; }

        string ConnectionType { get; }

        string Language { get; }

        string Locale { get; }

        string AdvertiserId { get; }

        bool AdTrackingEnabled { get; }

        void LogDeviceInfo();

        Task<bool> IsDeviceInfoReady();
        
        /// <summary>
        /// Interface members marked internal can be called only from within this assembly.
        /// </summary>
        internal void SetPublisherWindow(Window publisherWindow);
        internal Window GetPublisherWindow();
    }
}
