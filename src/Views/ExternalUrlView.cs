/*
 * Handles both store and privacy commands with one launcher. It reads the url entry from the
 * command's query, unescapes it and hands it to the Windows launcher. A missing url is logged as
 * an error and any failure as an exception; neither reaches the caller.
 */
using System;
using System.Collections.Generic;
using ObleNex.CrossCuttingConcerns;
using Windows.System;

namespace ObleNex.Views
{
    /// <summary>
    /// Opens the URL an MRAID command carries in its url parameter with the user's default app.
    /// </summary>
    internal static class ExternalUrlView
    {
        internal static void OpenStoreUrl(string command, Dictionary<string, string> query) => LaunchUrl(command, query);

        internal static void OpenPrivacyUrl(string command, Dictionary<string, string> query) => LaunchUrl(command, query);

        /// <summary>
        /// async void: callers return at once and never see whether the launch worked, which is why
        /// every exception is caught and logged inside.
        /// </summary>
        private static async void LaunchUrl(string command, Dictionary<string, string> query)
        {
            try
            {
                if (!query.TryGetValue("url", out string url))
                {
                    Instrumentation.LogError($"{command} command without a url.", nameof(LaunchUrl));
                    return;
                }
                // Unescaping turns percent-encoded text such as %3A back into ":"; a value that
                // still isn't a valid absolute URI makes new Uri throw, and the catch logs it.
                await Launcher.LaunchUriAsync(new Uri(Uri.UnescapeDataString(url)));
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(LaunchUrl));
            }
        }
    }
}
