/*
 * Runs initialization by sending a config request and applying the server's answer, which arrives
 * later through the request controller's completion event rather than as the result of the send.
 * Start stores the caller's success and failure handlers and awaits SendConfigRequest.
 * RequestController_RequestComplete filters for the config group and passes the response to
 * ApplyConfig. ApplyConfig parses placements, the refresh time, the ad-id and heartbeat flags, and
 * the endpoints, persists the ad-id flag, and then raises the stored success handler. Start must
 * set the handlers before the config response arrives, or the null-conditional invokes raise
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Public;
using ObleNex.Controllers.ControllerInterfaces;
using System.Collections.Concurrent;
using ObleNex.Models.ServerModels.Responses.JSON;
using ObleNex.Models.ServerModels;

namespace ObleNex.Controllers
{
    internal class InitializationController : IInitializationController
    {
        /// <summary>
        /// The parsed value replaces this default in ApplyConfig, so the default only holds until a
        /// config response is applied.
        /// </summary>
        private long RefreshTime { get; set; } = 86400000L;

        public bool DisableAdId { get; set; }
        public bool DisableAshwid { get; set; }

        public bool HeartbeatEnabled { get; set; }

        /// <summary>
        /// Guards m_lastConfigResponse for both the LastConfigResponse property and
        /// GetDataAsDictionary.
        /// </summary>
        private object m_syncObject = new object();
        private ConfigResponse m_lastConfigResponse = new ConfigResponse();


        public InitializationController()
        {
            // Reads the persisted flag so a value saved earlier is in effect before any config
            // response is applied.
            DisableAdId = InstanceManager.PersistentSettingsController.DisableAdId;
            GetCachedConfigResponse();

            // Removing before adding keeps this instance's handler subscribed at most once.
            InstanceManager.RequestController.RequestComplete -= RequestController_RequestComplete;
            InstanceManager.RequestController.RequestComplete += RequestController_RequestComplete;
        }

        private void RequestController_RequestComplete(object sender, ResponseBase response)
        {
            try
            {
                // Every completed request reaches this handler, so only responses from the config
                // group go on to ApplyConfig.
                if (response.OriginalRequest.Group != InstanceManager.RequestController.ConfigGroup)
                {
                    return;
                }
                if (response.Result == NetworkResultStatus.ERROR)
                {
                    Instrumentation.LogError($"Didn't get /config response - got network error", nameof(RequestController_RequestComplete));
                    return;
                }

                // The cast relies on config-group responses being ConfigResponse objects; an
                // InvalidCastException, or the exception ApplyConfig throws on a parse failure, is
                // caught and logged below.
                ApplyConfig((ConfigResponse)response);
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, nameof(RequestController_RequestComplete));
            }
        }
        private void ApplyConfig(ConfigResponse response)
        {
            ParseConfigResponseModel parser = new ParseConfigResponseModel(response.ResponseAsString);
            // On a parse failure the failure handler is raised first and then the exception is
            // thrown, so callers get the callback even though the throw ends up only in the log.
            if (parser.FailedToParse())
            {
                InvalidOperationException ex = new InvalidOperationException("ApplyConfig got bad response!");
                OnInitFailed?.Invoke(this, new InitializationFailureEventArgs(ex));

                throw ex;
            }

            // Fills response.Placements, which the success event arguments below read, so this
            // call must come first.
            GetPlacementsInfo(response, parser);

            RefreshTime = parser.GetRefreshTime();
            DisableAdId = parser.GetDisableAdId();
            // Persisting the server's value lets the constructor and Start pick it up on the next
            // run.
            InstanceManager.PersistentSettingsController.DisableAdId = DisableAdId;
            HeartbeatEnabled = parser.GetHeartbeatEnabled();

            GetAllEndpoints(parser);

            InitializationSuccessEventArgs args = new InitializationSuccessEventArgs(response.Placements.ToArray());
            // An exception from the success handler is logged and then reported through the
            // failure handler, so a caller can receive both callbacks for one response.
            try
            {
                OnInitCompleted?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, nameof(ApplyConfig));
                OnInitFailed?.Invoke(this, new InitializationFailureEventArgs(ex));
            }
        }

        private static void GetAllEndpoints(ParseConfigResponseModel parser)
        {
            InstanceManager.EndpointController.AdsEndpoint = parser.GetAdEndpoint();
            InstanceManager.EndpointController.LogEndpoint = parser.GetLogEndpoint();
            InstanceManager.EndpointController.NewEndpoint = parser.GetNewEndpoint();
            InstanceManager.EndpointController.EarlyRewardEndpoint = parser.GetEarlyRewardEndpoint();
            InstanceManager.EndpointController.SdkBiEndpoint = parser.GetSdkBiEndpoint();
        }

        private static void GetPlacementsInfo(ConfigResponse response, ParseConfigResponseModel parser)
        {
            response.Placements = new List<PlacementConfigFromServer>();

            // The placement count is read once, before the loop starts.
            for (int index = 0, numPlacements = parser.GetNumPlacements(); index < numPlacements; index++)
            {
                var placementJson = parser.GetPlacementByIndex(index);
                // Null entries are logged and skipped, so response.Placements can end up with
                // fewer entries than GetNumPlacements reported.
                if (placementJson == null)
                {
                    Instrumentation.LogError("Got bad placement info from Platform.", nameof(GetPlacementsInfo));
                    continue;
                }

                var newPlacement = new PlacementConfigFromServer()
                {
                    Name = parser.GetReferenceIdFromPlacement(placementJson),
                    IsAutoCached = parser.GetAutoCachedFromPlacement(placementJson),
                    IsIncentivized = parser.GetIsIncentivzedFromPlacement(placementJson),
                    IsHeaderBidding = parser.GetIsHeaderBiddingFromPlacement(placementJson),
                    MaxHeaderBiddingCache = parser.GetMaxHbCacheFromPlacement(placementJson),
                };
                // Each placement is registered with the placements controller and also added to
                // the list passed in the success event.
                InstanceManager.PlacementsController.AddPlacement(newPlacement);
                response.Placements.Add(newPlacement);
            }
        }

        private ConfigResponse LastConfigResponse
        {
            get
            {
                lock (m_syncObject)
                {
                    return m_lastConfigResponse;
                }
            }
            set
            {
                lock (m_syncObject)
                {
                    m_lastConfigResponse = value;
                }
            }
        }

        private EventHandler<InitializationSuccessEventArgs> OnInitCompleted;
        private EventHandler<InitializationFailureEventArgs> OnInitFailed;

        /// <summary>
        /// Returns true once the config request has been sent without throwing; whether
        /// initialization actually succeeded is reported later through the handlers.
        /// </summary>
        public async Task<bool> Start(string appID, ObleNexConfig config, EventHandler<InitializationSuccessEventArgs> onInitCompleted, EventHandler<InitializationFailureEventArgs> onInitFailed)
        {
            OnInitCompleted = onInitCompleted;
            OnInitFailed = onInitFailed;

            InstanceManager.InitializationController.DisableAshwid = config.DisableAshwidTracking;
            DisableAdId = InstanceManager.PersistentSettingsController.DisableAdId;

            if (!await GetNewConfigOrApplyOldConfig(onInitFailed))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception from sending is reported to the given failure handler, logged, and turned
        /// into false for Start.
        /// </summary>
        private async Task<bool> GetNewConfigOrApplyOldConfig(EventHandler<InitializationFailureEventArgs> onInitFailed)
        {
            try
            {
                await InstanceManager.RequestController.SendConfigRequest();
                return true;
            }
            catch (Exception ex)
            {
                onInitFailed?.Invoke(this, new InitializationFailureEventArgs(ex));
                Instrumentation.LogException(ex, nameof(GetNewConfigOrApplyOldConfig));
                return false;
            }
        }

        /// <summary>
        /// Sets an empty ConfigResponse so that GetDataAsDictionary always has an object to read.
        /// </summary>
        private void GetCachedConfigResponse()
        {
            m_lastConfigResponse = new ConfigResponse();
        }

        public IDictionary<string, string> GetDataAsDictionary()
        {
            // Reads the config extension under the same lock that the LastConfigResponse setter
            // uses.
            lock (m_syncObject)
            {
                return new Dictionary<string, string>()
                {
                    { "ext[config_extension]", m_lastConfigResponse.ConfigExtension }
                };
            }
        }

        /// <summary>
        /// Completes immediately with true.
        /// </summary>
        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
