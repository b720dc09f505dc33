/*
 * Holds the publisher app's package name and four-part version, read from the running app package
 * when constructed, plus an app id its owner sets later; LogPublisherAppInfo writes all three as
 * one log line.
 */
using System;
using ObleNex.CrossCuttingConcerns;
using Windows.ApplicationModel;

namespace ObleNex.Models
{
    /// <summary>
    /// The publisher's app: its package name and version from the app package, and its app id.
    /// </summary>
    internal class PublisherAppInfo : IPublisherAppInfo
    {
        public string AppPackageName { get; private set; } = string.Empty;

        public string AppId { get; set; } = string.Empty;

        public string AppVersion { get; private set; } = string.Empty;

        public PublisherAppInfo()
        {
            // Package.Current throws when the process has no package identity; the exception is
            // only logged and both package fields stay empty, so construction never fails.
            try
            {
                PackageId packageId = Package.Current.Id;
                AppPackageName = packageId.Name;
                AppVersion = $"{packageId.Version.Major}.{packageId.Version.Minor}.{packageId.Version.Build}.{packageId.Version.Revision}";
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(PublisherAppInfo));
            }
        }

        public void LogPublisherAppInfo()
        {
            Instrumentation.LogMessage($"AppId: {AppId}, AppPackageName: {AppPackageName}, AppVersion: {AppVersion}", nameof(LogPublisherAppInfo));
        }
    }
}
