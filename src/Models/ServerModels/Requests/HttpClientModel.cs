/*
 * Hands out one shared HttpClient. It is built lazily and rebuilt whenever the proxy flag in
 * DebuggingUtilities differs from the flag it was built with, so requests follow the current proxy
 * choice. Each client it builds gets a one-minute timeout.
 */
using ObleNex.Public;
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace ObleNex.Models.ServerModels.Requests
{
    class HttpClientModel
    {
        static HttpClient httpClient = null;
        /// <summary>
        /// Remembers the flag the current client was built with; a mismatch on a later call is what
        /// triggers a rebuild.
        /// </summary>
        static bool s_lastCharlesSetting = DebuggingUtilities.s_useCharlesProxy;

        /// <summary>
        /// Synchronized locks the whole method, so two callers can't build clients at once or get
        /// one before its timeout is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static HttpClient GetHttpClient()
        {
            if (httpClient == null || s_lastCharlesSetting != DebuggingUtilities.s_useCharlesProxy)
            {
                s_lastCharlesSetting = DebuggingUtilities.s_useCharlesProxy;

                if (DebuggingUtilities.s_useCharlesProxy)
                {
                    string charlesProxyString = $"http://{DebuggingUtilities.s_charlesProxyAddress}:{DebuggingUtilities.s_charlesProxyPort}";

                    // Setup a proxy so that we can debug the HTTP traffic
                    httpClient = new(new HttpClientHandler()
                    {
                        Proxy = new WebProxy(charlesProxyString),
                        UseProxy = true
                    });
                }
                else
                {
                    httpClient = new HttpClient();
                }

                //If it's taking more than 60 seconds then we're experiencing a network or server issue
                httpClient.Timeout = TimeSpan.FromMinutes(1);
            }

            return httpClient;
        }
    }
}
