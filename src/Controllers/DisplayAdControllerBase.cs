/*
 * Drives one displayed ad in a WebView2. The constructor stores the placement, creative folder,
 * template name, incentivized flag, ad response and config, and builds the statistics, heartbeat
 * and tpats helpers from them. When the navigation-completed handler fires, it detaches itself and
 * runs the start sequence: install a postMessage hook, push the initial properties, then send the
 * token map built by GetAllReplacements. The message handler passes each message the page posts to
 * the shared MRAID command receiver, and acknowledges a true result with notifyCommandComplete.
 * m_webView must be set before EnsureWebViewCoreIsInitialized or the start sequence can do
 * anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Windows.Web;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Controllers.CreativeBundles;
using ObleNex.Controllers.Placements;
using ObleNex.Models;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Public;

namespace ObleNex.Controllers
{
    internal abstract class DisplayAdControllerBase
    {
        internal PlacementController PlacementController { get; private set; }
        internal CreativeBundleStatisticsController CurrentBundleStatsController { get; private set; }
        public DisplayAdControllerBase(PlacementController placementController, string folderName, string templateName, bool isIncentivized, AdResponse adResponse, AdConfig adConfig)
        {
            this.PlacementController = placementController;
            this.m_creativeFolderName = folderName;
            this.m_templateName = templateName;
            this.m_isIncentivized = isIncentivized;
            this.m_adResponse = adResponse;
            this.m_adConfig = adConfig;


            // Each controller instance gets its own statistics controller, built from the same
            // placement controller.
            this.CurrentBundleStatsController = new CreativeBundleStatisticsController(placementController);

            // The heartbeat controller keeps a reference back to this instance and is fed through
            // UpdateWithLatestMraidEvent.
            this.m_heartBeatController = new Controllers.CreativeBundles.CreativeHeartbeatController(this);
            TpatsModel = new TpatsModel(adResponse);
        }
        
        protected string m_creativeFolderName;

        protected string m_templateName;
        protected bool m_isIncentivized;

        private CreativeHeartbeatController? m_heartBeatController;
        /// <summary>
        /// Exceptions from the heartbeat update are logged and swallowed, so the caller passing
        /// MRAID events never sees them.
        /// </summary>
        public void UpdateWithLatestMraidEvent(string lastEvent)
        {
            try
            {
                // The null-conditional call makes this a no-op when no heartbeat controller
                // exists.
                this.m_heartBeatController?.UpdateWithLatestEvent(lastEvent);
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(UpdateWithLatestMraidEvent));
            }
        }
        internal TpatsModel TpatsModel { get; set;}
        internal AdResponse? m_adResponse;
        internal AdConfig? m_adConfig;

        protected WebView2? m_webView;

        /// <summary>
        /// Builds the token map from the ad response's replacements. It points the URL-valued
        /// tokens at files in the local creative folder, then applies the publisher's text and mute
        /// overrides. If the response, file system controller or folder name is missing, it logs
        /// and returns an empty map instead.
        /// </summary>
        protected ConcurrentDictionary<string, string> GetAllReplacements()
        {
            if (m_adResponse == null || InstanceManager.FileSystemController == null || m_creativeFolderName == null)
            {
                Instrumentation.LogError("Can't GetAllReplacements because we're not initialized!", nameof(GetAllReplacements));
                return new ConcurrentDictionary<string, string>();
            }
            ConcurrentDictionary<string, string> tokenDict = m_adResponse.GetAllAdReplacements();

            // The per-creative subfolder's path is the base for every rewritten URL below.
            var templatesFolder = InstanceManager.FileSystemController.CreativesFolder.CreateSubFolder(m_creativeFolderName);

            // Replace all network URL references with local file paths
            List<string> replaceUrlKeys = new()
            {
                "templateURL",
                "APP_ICON",
                "APP_RATING",
                "FONT_URL",
                "MAIN_VIDEO"
            };
            foreach (var key in replaceUrlKeys)
            {
                // Keys the server did not send are skipped, so only tokens already present are
                // rewritten and none are added.
                if (!tokenDict.ContainsKey(key))
                {
                    continue;
                }
                // Only the file name of the URL path survives, so a value whose path is
                // /assets/img/icon.png becomes the creative folder path joined with icon.png. A
                // value that is not an absolute URI makes new Uri throw, and nothing in this
                // method catches it.
                var fileName = Path.GetFileName(new Uri(tokenDict[key]).LocalPath);
                tokenDict[key] = Path.Combine(templatesFolder.UwpStorageFolder.Path, fileName);
            }
           
            // Overrides run after URL rewriting and write through the indexer, so they replace the
            // server's values for those keys.
            GetRewardedTextOverrides(tokenDict, m_adConfig);
            GetSoundOverride(tokenDict, m_adConfig);
            return tokenDict;
        }

        // If publisher wants to override the text, here we handle it
        internal static void GetRewardedTextOverrides(ConcurrentDictionary<string, string> tokenDict, AdConfig adConfig)
        {
            if (!string.IsNullOrWhiteSpace(adConfig.IncentivizedDialogTitleText))
            {
                tokenDict["INCENTIVIZED_TITLE_TEXT"] = adConfig.IncentivizedDialogTitleText;
                Instrumentation.LogMessage($"Changing Incentivized Title to {tokenDict["INCENTIVIZED_TITLE_TEXT"]}", nameof(GetRewardedTextOverrides));
            }
            if (!string.IsNullOrWhiteSpace(adConfig.IncentivizedDialogBodyText))
            {
                tokenDict["INCENTIVIZED_BODY_TEXT"] = adConfig.IncentivizedDialogBodyText;
                Instrumentation.LogMessage($"Changing Incentivized Body to {tokenDict["INCENTIVIZED_BODY_TEXT"]}", nameof(GetRewardedTextOverrides));
            }
            if (!string.IsNullOrWhiteSpace(adConfig.IncentivizedDialogCloseButtonText))
            {
                tokenDict["INCENTIVIZED_CLOSE_TEXT"] = adConfig.IncentivizedDialogCloseButtonText;
                Instrumentation.LogMessage($"Changing Incentivized Close to {tokenDict["INCENTIVIZED_CLOSE_TEXT"]}", nameof(GetRewardedTextOverrides));
            }
            if (!string.IsNullOrWhiteSpace(adConfig.IncentivizedDialogContinueButtonText))
            {
                tokenDict["INCENTIVIZED_CONTINUE_TEXT"] = adConfig.IncentivizedDialogContinueButtonText;
                Instrumentation.LogMessage($"Changing Incentivized Continue to {tokenDict["INCENTIVIZED_CONTINUE_TEXT"]}", nameof(GetRewardedTextOverrides));
            }
        }

        /// <summary>
        /// Only a true StartMuted changes anything; false leaves whatever mute tokens the server
        /// sent.
        /// </summary>
        internal static void GetSoundOverride(ConcurrentDictionary<string, string> tokenDict, AdConfig adConfig)
        {
            if (adConfig.StartMuted)
            {
                tokenDict[Constants.TEMPLATESETTINGS_NORMAL_REPLACEMENTS_START_MUTED] = Constants.APIPARAM_TRUE;

                // in most installs, start_muted and real_start_muted are the same. it does not seem as if it is necessary to set both (API/Ad Server), however
                // to avoid questions we will set both
                tokenDict[Constants.TEMPLATESETTINGS_NORMAL_REPLACEMENTS_REAL_START_MUTED] = Constants.APIPARAM_TRUE;
                Instrumentation.LogMessage($"Sound overridden and muted by publisher SDK configuration.", nameof(GetSoundOverride));
            }
        }

        internal abstract void TearDown();

        internal void NotifyPublisherOfAdStart()
        {
            // The null-forgiving operators do no checking, so m_adResponse and PlacementController
            // must already be set or this throws.
            var eventArgs = new AdStartEventArgs(m_adResponse!.EventId, PlacementController!.PlacementName, m_adResponse!.CampaignId, m_adResponse!.CreativeId);

            return;
        }

        internal void NotifyPublisherOfAdEnd()
        {
            var eventArgs = new AdEndEventArgs(m_adResponse!.EventId, PlacementController!.PlacementName);
            return;
        }

      		/// <summary>
      		/// Returns true once the WebView's core is ready. It returns false without throwing
      		/// when m_webView is null or when initialization raises an exception.
      		/// </summary>
      		protected async Task<bool> EnsureWebViewCoreIsInitialized()
		{
			try
			{
				if (this.m_webView == null)
				{
					Instrumentation.LogError($"Can't initialize WebView core because WebView doesn't exist!", nameof(EnsureWebViewCoreIsInitialized));
					return false;
				}
				await m_webView!.EnsureCoreWebView2Async();
				return true;
			}
			catch (Exception e)
			{
				Instrumentation.LogException(e, nameof(EnsureWebViewCoreIsInitialized));
				return false;
			}
		}

        /// <summary>
        /// Only logs the failure kind; the catch keeps any exception from escaping the event
        /// handler.
        /// </summary>
        protected void WebView_CoreProcessFailed(WebView2 sender, CoreWebView2ProcessFailedEventArgs args)
        {
            try
            {
                Instrumentation.LogMessage($"WebView2 Process Failed: {args.ProcessFailedKind.ToString()}", nameof(WebView_CoreProcessFailed));
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(WebView_CoreProcessFailed));
            }
        }

		protected async Task<bool> InjectMraid(CoreWebView2 webView)
		{
			try
			{
                // ExecuteScriptAsync returns the script's value JSON-encoded, so success means the
                // injection script evaluated to the boolean true; a string "true" would come back
                // quoted and count as a failure.
                var result = await webView.ExecuteScriptAsync(Constants.MRAID_INJECTION);
                if (result == "true")
                {
                    Instrumentation.LogMessage($"Mraid Injection Result {result}", nameof(InjectMraid));
                    return true;
                }
                else
                {
                    Instrumentation.LogError($"Mraid Injection FAILED; Result {result}", nameof(InjectMraid));
                    return false;
                }
			}
			catch (Exception e)
			{
				Instrumentation.LogException(e, nameof(InjectMraid));
				return false;
			}
		}

        /// <summary>
        /// This handler is async void, so the try/catch is the only place its exceptions are
        /// handled.
        /// </summary>
        protected async void CoreWebView2_NavigationCompleted(CoreWebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            try
            {
                if(InstanceManager.MraidBridgePropertiesController == null)
                {
                    Instrumentation.LogError($"Can't handle navigation completed without MraidBridgePropertiesController!", nameof(CoreWebView2_NavigationCompleted));
                    // This early return happens before the unsubscribe, so the handler stays
                    // attached and tries again on the next completed navigation.
                    return;
                }
                // Detaching before starting ensures later navigations in the same WebView do not
                // rerun the start sequence.
                this.m_webView!.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                await TellJavaScriptToStartAd();
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(CoreWebView2_NavigationCompleted));
            }
        }

        /// <summary>
        /// The order matters: the message hook is installed first, then the initial properties are
        /// sent, then the ready event carries the token map. Each script is guarded on
        /// window.zenteza, so a page without the bridge simply does nothing.
        /// </summary>
        protected async Task TellJavaScriptToStartAd()
        {
            try
            {
                if (m_webView == null)
                {
                    Instrumentation.LogError($"Can't handle navigation completed without m_webView", nameof(TellJavaScriptToStartAd));
                    return;
                }
                // CoreWebView2 is unavailable until the core is initialized, and every step below
                // uses it.
                await m_webView.EnsureCoreWebView2Async();

                // The script's last expression, 'true' or 'false', is only logged; the sequence
                // continues either way.
                string script = @"if (window.zenteza){window.zenteza.mraidBridge.notifyContainer = function(message){window.chrome.webview.postMessage(message);}; 'true'} else { 'false'; }";
                var result = await m_webView.CoreWebView2.ExecuteScriptAsync(script);
                Instrumentation.LogMessage($"Notify container set {result}", nameof(TellJavaScriptToStartAd));

                // The ToString output is spliced straight into the script text as the argument to
                // notifyPropertiesChange.
                string propertiesString = InstanceManager.MraidBridgePropertiesController!.GetInitializeProperties(this.m_templateName, this.m_isIncentivized).ToString();

                script = $"if(window.zenteza)window.zenteza.mraidBridge.notifyPropertiesChange({propertiesString});";
                result = await m_webView.CoreWebView2.ExecuteScriptAsync(script);

                // The replacements are rebuilt at this point, so URL rewriting and publisher
                // overrides reflect the config at the time the ad starts.
                var jsonArgs = Models.SerializationModels.JsonDictionaryModel.DictionaryToJson(this.GetAllReplacements()).ToString();

                // Doubled braces are the interpolated-string escape for the literal braces of the
                // JavaScript block.
                script = $"if(window.zenteza){{window.zenteza.mraidBridge.notifyReadyEvent({jsonArgs});}}";

                result = await m_webView.CoreWebView2.ExecuteScriptAsync(script);
                Instrumentation.LogMessage($"notifyReadyEvent {result}", nameof(TellJavaScriptToStartAd));
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(TellJavaScriptToStartAd));
            }
        }

        protected async void CoreWebView2_WebMessageReceived(CoreWebView2 sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // A string message arrives JSON-quoted, so removing every double quote turns
                // "close" into close; quotes inside the message are stripped too.
                var message = e.WebMessageAsJson.ToString().Replace("\"", string.Empty);
                Instrumentation.LogMessage($"Receive script notify： {message}", nameof(CoreWebView2_WebMessageReceived));
                if (InstanceManager.MraidCommandReceiverController == null)
                {
                    Instrumentation.LogError("MraidCommandReceiverController is null", nameof(CoreWebView2_WebMessageReceived));
                    return;
                }
                else
                {
                    // notifyCommandComplete is sent only when the receiver returns true. It goes
                    // to the sender that posted the message.
                    if (InstanceManager.MraidCommandReceiverController.ProcessReceivedMraidCommand(message, this))
                    {
                        var script = $"if(window.zenteza){{window.zenteza.mraidBridge.notifyCommandComplete();}}";
                        var result = await sender.ExecuteScriptAsync(script);
                    }
                }
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, nameof(CoreWebView2_WebMessageReceived));
            }
        }
    }
}
