using Microsoft.UI.Xaml.Controls;

namespace ObleNex.Views
{
    internal static class WebView2Debugger
    {
        /// <summary>
        /// Opens the DevTools window for the creative's page.
        /// </summary>
        internal static void StartHtmlJavascriptDebugger(WebView2 webView)
        {
            webView.CoreWebView2.OpenDevToolsWindow();
        }
    }
}
