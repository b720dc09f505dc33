using System;

namespace ObleNex.CrossCuttingConcerns
{
    internal static class Constants
    {
        /// <summary>
        /// How often a playing creative is checked for signs of life.
        /// </summary>
        internal static readonly TimeSpan CHECK_FOR_BAD_CREATIVES_WAIT = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Replacement tokens the creative reads to start with its sound off.
        /// </summary>
        internal const string TEMPLATESETTINGS_NORMAL_REPLACEMENTS_START_MUTED = "START_MUTED";
        internal const string TEMPLATESETTINGS_NORMAL_REPLACEMENTS_REAL_START_MUTED = "REAL_START_MUTED";

        internal const string APIPARAM_TRUE = "true";

        /// <summary>
        /// Run as the creative starts loading: routes the bridge's notifyContainer to the host, so
        /// MRAID commands reach the SDK from the start. Evaluates to true.
        /// </summary>
        internal const string MRAID_INJECTION =
            "window.zenteza = window.zenteza || {};" +
            "window.zenteza.mraidBridge = window.zenteza.mraidBridge || {};" +
            "window.zenteza.mraidBridge.notifyContainer = function(message){window.chrome.webview.postMessage(message);};" +
            "true;";
    }
}
