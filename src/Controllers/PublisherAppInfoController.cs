/*
 * Wraps a PublisherAppInfo object created in the constructor and exposes its app id, package name
 * and version under bracketed keys. The app id is whatever SetPublisherAppId last stored, so it
 * has to be set before GetDataAsDictionary or GetPublisherAppId returns it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models;

namespace ObleNex.Controllers
{
    internal class PublisherAppInfoController : IPublisherAppInfoController
    {
        private IPublisherAppInfo m_publisherAppInfo;

        public PublisherAppInfoController()
        {
            m_publisherAppInfo = new PublisherAppInfo();
        }

        public IDictionary<string, string> GetDataAsDictionary()
        {
            return new Dictionary<string, string>
            {
                // App
                { "app[id]", m_publisherAppInfo.AppId },
                { "app[bundle]", m_publisherAppInfo.AppPackageName },
                { "app[ver]", m_publisherAppInfo.AppVersion }
            };
        }

        public void LogPublisherInfo()
        {
            m_publisherAppInfo.LogPublisherAppInfo();
        }

        public void SetPublisherAppId(string appId)
        {
            m_publisherAppInfo.AppId = appId;
        }

        public string GetPublisherAppId()
        {
            // If the info object is missing, logs an error and returns an empty string instead of
            // throwing.
            if (m_publisherAppInfo == null)
            {
                Instrumentation.LogError("Tried to get publisher AppID but we're not initialized yet", nameof(GetPublisherAppId));
                return string.Empty;
            }

            return m_publisherAppInfo.AppId;
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
