/*
 * Keeps process-wide static switches for routing traffic through a proxy and for WebView2
 * debugging. They start disabled or empty.
 */
namespace ObleNex.Public
{
    internal class DebuggingUtilities
    {
        internal static bool s_useCharlesProxy = false;
        internal static string s_charlesProxyAddress = string.Empty;
        internal static string s_charlesProxyPort = string.Empty;

        internal static bool s_useWebView2Debugging = false;
    }
}
