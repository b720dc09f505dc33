/*
 * Manages one ad placement through request, download and play. LoadAd sends an ad request through
 * the shared RequestController. The answer arrives asynchronously through the RequestComplete
 * event, which filters responses by this placement's group name. A good response is parsed, saved
 * as a creative bundle, and its assets are downloaded. PlayAd then takes the next ready bundle and
 * builds a DisplayAdController for it. A flag for a held good response and a sleep deadline sent
 * by the server decide whether new requests are allowed; playability is reported to DravatorAds
 * along the way.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.ServerURLs;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Controllers.Placements;
using ObleNex.Models;
using ObleNex.Models.CreativeBundles;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Models.ServerModels.Responses.JSON;
using ObleNex.Public;
using System;
using System.Threading.Tasks;

namespace ObleNex.Controllers.Placements
{
    internal class PlacementController : IPlacementController
    {
        /// <summary>
        /// Holds the placement's name and flags (header bidding, incentivized) that are used when
        /// requesting and displaying ads.
        /// </summary>
        public PlacementModel m_placementModel;
        private CreativeBundleList m_creativeBundleList = new CreativeBundleList();
        /// <summary>
        /// The most recent response accepted for this placement; it stays in place after the
        /// good-response flag is cleared, so it can still be read when an ad starts.
        /// </summary>
        private AdResponse m_adResponse;
        internal DisplayAdController CurrentDisplayAdController { get; private set; }
        /// <summary>
        /// A UTC deadline before which LoadAd sends no request; MinValue means no sleep is in
        /// effect.
        /// </summary>
        private DateTime m_sleepUntil = DateTime.MinValue;
        /// <summary>
        /// True from the time a 200 response for this placement arrives until ResetAdResponse;
        /// while true, LoadAd refuses to send another request.
        /// </summary>
        private bool m_haveGoodAdResponse = false;

        public PlacementController(Models.ServerModels.PlacementConfigFromServer placementInfo)
        {
            m_placementModel = new PlacementModel(placementInfo);
            // Removing the handler before adding it keeps this instance attached to the event
            // exactly once; removing a handler that is not attached has no effect.
            InstanceManager.RequestController.RequestComplete -= RequestController_RequestComplete;
            InstanceManager.RequestController.RequestComplete += RequestController_RequestComplete;
        }

        public string PlacementName { get { return m_placementModel.Name; } }

        /// <summary>
        /// Returns true when a bundle is already ready or a request was sent; the response itself
        /// is handled later in RequestController_RequestComplete.
        /// </summary>
        public async Task<bool> LoadAd()
        {
            try
            {
                if (InstanceManager.RequestController == null)
                {
                    Instrumentation.LogError("Can't load Ad if we don't have a RequestController.", nameof(LoadAd));
                    return false;
                }
                // While sleeping, listeners are still told whether an already loaded bundle can be
                // played.
                if (m_sleepUntil > DateTime.UtcNow)
                {
                    Instrumentation.LogMessage($"Placement {m_placementModel.Name} is sleeping...", nameof(LoadAd));
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                    return false;
                }

                // A ready bundle short-circuits the request.
                if (m_creativeBundleList.GetReadyBundleCount() > 0)
                {
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs(true, m_placementModel.Name));
                    Instrumentation.LogWarning("{0} already has an ad bundle loaded.", nameof(LoadAd));
                    return true;
                }
                // An accepted response whose bundle is not ready yet blocks a duplicate request.
                if (m_haveGoodAdResponse)
                {
                    Instrumentation.LogWarning("{0} already has an ad response.", nameof(LoadAd));
                    return false;
                }
                // Stale or bad bundles are checked before the request is sent.
                await m_creativeBundleList.CheckForStaleOrBadBundles();
                await InstanceManager.RequestController.SendAdRequest(m_placementModel.Name, m_placementModel.IsHeaderBidding);
                return true;
            }
            catch (Exception e)
            {
                DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                Instrumentation.LogException(e, nameof(LoadAd));
                return false;
            }
        }

        /// <summary>
        /// Needs both a ready bundle and a held good response; otherwise it returns info with
        /// Success false and an error message.
        /// </summary>
        public async Task<DravatorAdPlayInfo> PlayAd(AdConfig adConfig, DravatorAdPlayInfo info)
        {
            try
            {
                if (m_creativeBundleList.GetReadyBundleCount() <= 0)
                {
                    ResetAdResponse();
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs(false, m_placementModel.Name));
                    info.Success = false;
                    info.ErrorMessage = $"{m_placementModel.Name} doesn't have any bundles to play!";
                    Instrumentation.LogWarning(info.ErrorMessage, nameof(PlayAd));
                    return info;
                }
                var bundleController = await m_creativeBundleList.GetNextPlayableBundleController();
                if (bundleController == null)
                {
                    ResetAdResponse();
                    info.Success = false;
                    info.ErrorMessage = $"Can't play an ad if no creative bundles have been loaded.";
                    Instrumentation.LogError(info.ErrorMessage, nameof(PlayAd));
                    return info;
                }
                // The bundle's event id is stored on info before the response check, so it is set
                // even when that check fails.
                info.ZentezaEventId = bundleController.GetCurrentBundleEventId();
                if (m_haveGoodAdResponse)
                {
                    // Marking the bundle SEEN before building the display controller takes it out
                    // of the ready pool for later plays.
                    bundleController.SetBundleStatus(CreativeBundleModel.AdBundleState.SEEN);
                    m_creativeBundleList.RememberBundleWasSeen(bundleController);
                    CurrentDisplayAdController = new DisplayAdController(bundleController.FolderName, m_adResponse.TemplateType, m_placementModel.IsIncentivized, this, m_adResponse, adConfig);
                    // Clearing the flag lets the next LoadAd request a new ad, while m_adResponse
                    // still supplies the ids passed to NotifyAdStart.
                    ResetAdResponse();
                    DravatorAds.NotifyAdStart(this, new AdStartEventArgs(m_adResponse.EventId, PlacementName, m_adResponse.CampaignId, m_adResponse.CreativeId));
                }
                else
                {
                    ResetAdResponse();
                    info.Success = false;
                    info.ErrorMessage = "Can't play an ad if we don't have a good response.";
                    Instrumentation.LogError(info.ErrorMessage, nameof(PlayAd));
                    return info;
                }
                // If that play used up the last ready bundle, listeners are told the placement is
                // no longer playable.
                if (m_creativeBundleList.GetReadyBundleCount() <= 0)
                {
                    ResetAdResponse();
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs(false, m_placementModel.Name));
                }
                return info;
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(PlayAd));
                info.Success = false;
                info.ErrorMessage = e.ToString();
                return info;
            }
        }

        /// <summary>
        /// Example for placement "Home": an error on the group built from "_Home_ad_part" clears
        /// the held response, a response for any other group besides "_Home_ad_request" is ignored,
        /// and only a 200 for "_Home_ad_request" goes on to parsing.
        /// </summary>
        private void RequestController_RequestComplete(object sender, ResponseBase response)
        {
            try
            {
                if (response.Result == NetworkResultStatus.ERROR && response.OriginalRequest.Group == RequestController.GetCustomGroupName(InstanceManager.NameSpace, $"_{m_placementModel.Name}_ad_part"))
                {
                    ResetAdResponse();
                    return;
                }
                // Every placement hears every request completion, so responses are filtered by the
                // whole group name.
                if (response.OriginalRequest.Group != RequestController.GetCustomGroupName(InstanceManager.NameSpace, $"_{m_placementModel.Name}_ad_request"))
                {
                    // The response isn't even for us.
                    return;
                }
                if (response.Status != 200)
                {
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                    Instrumentation.LogError("Didn't get ad part response - got network error", nameof(RequestController_RequestComplete));
                    ResetAdResponse();
                    return;
                }
                // The flag is set before parsing, so a parse failure or sleep code below clears it
                // again.
                m_adResponse = (AdResponse)response;
                m_haveGoodAdResponse = true;
                var parser = new ParseAdResponseModel(response.ResponseAsString);
                if (parser.FailedToParse())
                {
                    Instrumentation.LogError($"Bad response from /ads for {m_placementModel.Name}!", nameof(RequestController_RequestComplete));
                    ResetAdResponse();
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                    return;
                }
                // A sleep code drops this response and starts the sleep window that LoadAd checks.
                if (CheckForSleep(parser))
                {
                    ResetAdResponse();
                    Instrumentation.LogWarning($"Sleep code for {m_placementModel.Name}; Reason: {parser.GetSleepReason()}!", nameof(RequestController_RequestComplete));
                    DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                    return;
                }
                m_adResponse.Parse(parser);
                // The saved bundle is marked LOAD before its asset download starts.
                var bundleController = m_creativeBundleList.SaveCreativeInfo(m_adResponse, m_placementModel.Name);
                bundleController.SetBundleStatus(CreativeBundleModel.AdBundleState.LOAD);
                bundleController.DownloadAssets(bundleController);
            }
            catch (Exception e)
            {
                ResetAdResponse();
                DravatorAds.NotifyAdPlayable(this, new AdPlayableEventArgs((m_creativeBundleList.GetReadyBundleCount() > 0), m_placementModel.Name));
                Instrumentation.LogException(e, nameof(RequestController_RequestComplete));
            }
        }

        /// <summary>
        /// Example: a sleep time of 30 sets the deadline to now plus 30 seconds and returns true;
        /// zero or a negative value leaves the deadline unchanged.
        /// </summary>
        private bool CheckForSleep(ParseAdResponseModel parser)
        {
            var sleepTime = parser.GetSleepTimeInSeconds();
            if (sleepTime > 0)
            {
                m_sleepUntil = DateTime.UtcNow.AddSeconds(sleepTime);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the flag is cleared; m_adResponse is kept.
        /// </summary>
        private void ResetAdResponse()
        {
            m_haveGoodAdResponse = false;
        }

    }
}
