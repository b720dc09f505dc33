/*
 * Shows a display ad as an overlay by putting a WebView2 inside a Page inside a Popup that is tied
 * to the publisher window's XamlRoot. The constructor builds and opens the popup, sized to the app
 * width and height minus the configured offsets, and subscribes to window size changes so that
 * size keeps up with the window. Once the WebView2 core is initialized, the event handlers are
 * attached and the view navigates to index.html in the creative's folder. On the first content
 * load the MRAID script is injected. TearDown reports the end of the ad, closes the popup and
 * unsubscribes from the window.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Controls.Primitives;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Controllers.Placements;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Views;
using ObleNex.Public;
using System;
using Microsoft.UI;
using Microsoft.UI.Xaml;

namespace ObleNex.Controllers
{
    /// <summary>
    /// Uses m_webView, m_adConfig, m_adResponse, m_creativeFolderName and the initialization and
    /// MRAID helpers from DisplayAdControllerBase; this class supplies the XAML hosting around the
    /// web view.
    /// </summary>
    internal class DisplayAdController : DisplayAdControllerBase
    {
        /// <summary>
        /// Set to null in TearDown, and that null is how a later TearDown call skips the popup
        /// cleanup.
        /// </summary>
        private Popup m_popup;
        private Page m_page;

        internal DisplayAdController(string folderName, string templateName, bool isIncentivized, PlacementController placementController, AdResponse adResponse, AdConfig adConfig)
            : base(placementController, folderName, templateName, isIncentivized, adResponse, adConfig)
        {
            m_page = new Page();

            // Create the grid and add it as the content of the Page
            var grid = new Grid();
            grid.Background = new SolidColorBrush(Microsoft.UI.Colors.Black);
            grid.BorderBrush = new SolidColorBrush(Microsoft.UI.Colors.Black);
            m_page.Content = grid;

            // Create the WebView and Add it to the main grid
            m_webView = new WebView2();
            // Removing the handler before adding it keeps it from being attached twice; every
            // subscription in this class follows the same pattern.
            m_webView.CoreWebView2Initialized -= M_webView_CoreWebView2Initialized;
            m_webView.CoreWebView2Initialized += M_webView_CoreWebView2Initialized;
            grid.Children.Add(m_webView);

            // Example: an app width of 1280 with an XOffset of 100 gives a popup 1180 wide that
            // starts at x=100, so it ends at the app's right edge.
            var coreWidth = InstanceManager.DeviceInfoController.GetAppWidth() - m_adConfig.XOffset;
            var coreHeight = InstanceManager.DeviceInfoController.GetAppHeight() - m_adConfig.YOffset;

            // Create the popup control
            m_popup = new Popup()
            {
                HorizontalOffset = m_adConfig.XOffset,
                VerticalOffset = m_adConfig.YOffset,

                Width = coreWidth,
                Height = coreHeight,

                Child = m_page
            };

            // Add Loaded event handler for the popup
            m_popup.Loaded -= Popup_Loaded;
            m_popup.Loaded += Popup_Loaded;

            // Set the XamlRoot for the Popup
            m_popup.XamlRoot = InstanceManager.DeviceInfoController.GetPublisherWindow().Content.XamlRoot;

            m_page.Width = coreWidth;
            m_page.Height = coreHeight;

            // Set the popup control's child to the Page
            m_popup.Child = m_page;

            // Show the popup control
            m_popup.IsOpen = true;

            // The publisher window's event keeps a reference to this controller until TearDown
            // removes the handler.
            InstanceManager.DeviceInfoController.GetPublisherWindow().SizeChanged -= Window_SizeChanged;
            InstanceManager.DeviceInfoController.GetPublisherWindow().SizeChanged += Window_SizeChanged;
        }

        private void M_webView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            try
            {
                // One-shot: unsubscribing here means the handler setup and the navigation run once
                // for this web view.
                m_webView.CoreWebView2Initialized -= M_webView_CoreWebView2Initialized;

                m_webView.CoreWebView2.ContentLoading -= CoreWebView2_ContentLoading;
                m_webView.CoreWebView2.ContentLoading += CoreWebView2_ContentLoading;

                m_webView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                m_webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

                m_webView.CoreWebView2.WebMessageReceived -= CoreWebView2_WebMessageReceived;
                m_webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;

                if (DebuggingUtilities.s_useWebView2Debugging)
                {
                    WebView2Debugger.StartHtmlJavascriptDebugger(m_webView);
                }

                if(InstanceManager.FileSystemController != null)
                {
                    // Gets the creative's folder through CreateSubFolder under the creatives
                    // folder and navigates to its index.html; with no file system controller, no
                    // navigation happens.
                    var navigatePath = System.IO.Path.Combine(InstanceManager.FileSystemController.CreativesFolder.CreateSubFolder(m_creativeFolderName).UwpStorageFolder.Path, "index.html");
                    m_webView.CoreWebView2.Navigate(navigatePath);
                }
            } 
            catch(Exception e)
            {
                Instrumentation.LogException(e, "M_webView_CoreWebView2Initialized");
            }
        }

        /// <summary>
        /// Handles only the first content load, because it unsubscribes itself. Being async void,
        /// nothing awaits it, so any exception has to be caught and logged here.
        /// </summary>
        private async void CoreWebView2_ContentLoading(Microsoft.Web.WebView2.Core.CoreWebView2 sender, Microsoft.Web.WebView2.Core.CoreWebView2ContentLoadingEventArgs args)
        {
            try
            {
                sender.ContentLoading -= CoreWebView2_ContentLoading;

                await EnsureWebViewCoreIsInitialized();

                await InjectMraid(sender);
            }
            catch(Exception e)
            {
                Instrumentation.LogException(e, "CoreWebView2_ContentLoading");
            }
        }

        /// <summary>
        /// Awaits core initialization, after which CoreWebView2Initialized attaches handlers and
        /// navigates, then logs the browser version; both null branches log a warning instead of
        /// failing.
        /// </summary>
        private async void Popup_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_popup != null)
                {
                    m_popup.Loaded -= Popup_Loaded;
                }
                else
                {
                    Instrumentation.LogWarning("Popup was null after loading.", "Popup_Loaded");
                }

                if (m_webView != null)
                {
                    await EnsureWebViewCoreIsInitialized();
                    Instrumentation.LogMessage($"webView2 Version {m_webView.CoreWebView2.Environment.BrowserVersionString}", "Popup_Loaded");
                }
                else
                {
                    Instrumentation.LogWarning("webview was null after loading Popup.", "Popup_Loaded");
                }
            }
            catch(Exception ex)
            {
                Instrumentation.LogException(ex, "Popup_Loaded");
            }
        }

        private void Window_SizeChanged(object sender, WindowSizeChangedEventArgs e)
        {
            try
            {
                // Recomputes the same size as the constructor from the current app width and
                // height, so after a resize the popup still keeps its offsets.
                var coreWidth = InstanceManager.DeviceInfoController.GetAppWidth() - m_adConfig.XOffset;
                var coreHeight = InstanceManager.DeviceInfoController.GetAppHeight() - m_adConfig.YOffset;

                // Resize the Popup control
                m_popup.Width = coreWidth;
                m_popup.Height = coreHeight;

                m_page.Width = coreWidth;
                m_page.Height = coreHeight;
            }
            catch(Exception ex)
            {
                Instrumentation.LogException(ex, "Window_SizeChanged");
            }
        }

        /// <summary>
        /// NotifyAdEnd is sent on every call, while the popup-specific cleanup runs only while
        /// m_popup is still set.
        /// </summary>
        internal override void TearDown()
        {
            try
            {
                // Tell the SDK the ad is over
                DravatorAds.NotifyAdEnd(this, new AdEndEventArgs(m_adResponse.EventId, PlacementController.PlacementName));

                if (m_popup != null) 
                {
                    // Remove the page from the popup
                    m_popup.Child = null;

                    m_popup.IsOpen = false;
                    m_popup = null;
                    m_page = null;

                    // Removes this controller from the publisher window's resize event so that
                    // later resizes no longer call into it.
                    InstanceManager.DeviceInfoController.GetPublisherWindow().SizeChanged -= Window_SizeChanged;
                }
            }
            catch(Exception e)
            {
                Instrumentation.LogException(e, "TearDown");
            }
        }
    }
}
