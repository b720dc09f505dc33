/*
 * Tracks download completion for one bundle's parts. The constructor stores the response, the
 * shared model, the placement and the folder. It derives a request group name from the namespace
 * and placement and subscribes to the shared request controller's RequestComplete event. The
 * handler ignores other groups. A network error marks the model BAD and unsubscribes. A success
 * records the URL and its relative path in the model. Once the model reports all parts downloaded,
 * the handler unsubscribes and notifies that the placement's ad is playable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ObleNex.Controllers.ControllerInterfaces.Creatives;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.ServerURLs;
using ObleNex.Models.CreativeBundles;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Public;

namespace ObleNex.Controllers.CreativeBundles.CreativeBundleLoaders
{
    // ReSharper disable once InconsistentNaming
    internal class BaseBundleLoaderController
    {
        protected AdResponse m_adResponse;
        protected CreativeBundleModel m_model;
        protected string m_placementName;
        protected string m_folderName;
        /// <summary>
        /// Group name compared with each completed request's group, so only this placement's
        /// ad-part downloads are handled.
        /// </summary>
        protected string m_groupName;

        public ConcurrentDictionary<string, string> PartsUrls { get; set; } = new ConcurrentDictionary<string, string>();

        public BaseBundleLoaderController(AdResponse adResponse, CreativeBundleModel model, string placementName, string folderName)
        {
            m_adResponse = adResponse;
            m_model = model;
            m_placementName = placementName;
            m_folderName = folderName;

            // For placement "main" the suffix passed is "_main_ad_part", combined with the
            // namespace by GetCustomGroupName.
            m_groupName = RequestController.GetCustomGroupName(InstanceManager.NameSpace, string.Format("_{0}_ad_part", placementName));

            // Removing before adding keeps this instance's handler from being attached twice;
            // removing a handler that is not attached does nothing.
            InstanceManager.RequestController.RequestComplete -= RequestController_RequestComplete;
            InstanceManager.RequestController.RequestComplete += RequestController_RequestComplete;

        }

        private void RequestController_RequestComplete(object sender, ResponseBase response)
        {
            try
            {
                // Every request completion reaches this handler, so responses outside this group
                // are skipped; a null group also fails Equals and is skipped.
                if (!m_groupName.Equals(response.OriginalRequest.Group))
                {
                    return;
                }

                // One failed part marks the whole bundle BAD and detaches the handler, so later
                // parts are no longer recorded.
                if (response.Result == NetworkResultStatus.ERROR)
                {
                    Instrumentation.LogError("Didn't get ad part - got network error", nameof(RequestController_RequestComplete));
                    m_model.Status = CreativeBundleModel.AdBundleState.BAD;
                    InstanceManager.RequestController.RequestComplete -= RequestController_RequestComplete;
                    return;
                }

                // The cast assumes each response in this group is an AssetResponse; any other type
                // throws, and the catch below logs it.
                var assetResponse = (AssetResponse)response;

                // Keyed by URL, so a second completion for the same URL keeps the first path
                // instead of throwing.
                m_model.UrlsDownloaded.TryAdd(
                    assetResponse.OriginalRequest.Url,
                    assetResponse.AssetRelativePath);

                // The handler detaches before the playable notification, so later completions in
                // this group are not handled again.
                if (m_model.CheckIfAllPartsHaveBeenDownloaded())
                {
                    InstanceManager.RequestController.RequestComplete -= RequestController_RequestComplete;
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs(true, m_placementName));
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so they never propagate back to whatever
                // raised the event.
                Instrumentation.LogException(e, nameof(RequestController_RequestComplete));
            }
        }
    }
}
