/*
 * Reads the configuration response parsed by the base class: the placements, per-placement ids and
 * flags, the refresh time, two top-level flags and the endpoint URLs. Callers walk placements with
 * GetNumPlacements and GetPlacementByIndex and then pass each returned object to the FromPlacement
 * getters, which read through the safe readers. The section helpers index the root directly, so
 * the root must have parsed and hold the section asked for.
 */
using ObleNex.CrossCuttingConcerns;
using System;
using System.Text.Json.Nodes;

namespace ObleNex.Models.ServerModels.Responses.JSON
{
    class ParseConfigResponseModel : ParserBase
    {
        const string k_placements = "placements";
        const string k_reference_id = "reference_id";
        const string k_id = "id";
        const string k_is_auto_cached = "is_auto_cached";
        const string k_is_incentivized = "is_incentivized";
        const string k_header_bidding = "header_bidding";
        const string k_max_hb_cache = "max_hb_cache";
        const string k_config = "config";
        const string k_template = "template";
        const string k_refresh_time = "refresh_time";
        const string k_disable_ad_id = "disable_ad_id";
        const string k_hearbeat_check_enabled = "heartbeat_check_enabled";

        const string k_endpoints = "endpoints";
        const string k_ads = "ads";
        const string k_log = "log";
        const string k_new = "new";
        const string k_ri = "ri";
        const string k_sdk_bi = "sdk_bi";

        public ParseConfigResponseModel(string jsonText) : base(jsonText)
        {
        }

        internal int GetNumPlacements()
        {
            try
            {
                // A missing placements key or unparsed root throws inside the helper and is caught
                // here, so the count is 0 and a loop over placements runs no times.
                return GetPlacementsArray().Count;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "GetNumPlacements");
                return 0;
            }
        }

        internal JsonObject GetPlacementByIndex(int desiredIndex)
        {
            try
            {
                JsonArray placements = GetPlacementsArray();
                if(placements == null || placements.Count <= 0) 
                {
                    return null;
                }

                // No bounds check here; an index outside 0..Count-1 throws and is caught below, so
                // with three placements index 3 gives null, as an empty array does.
                return placements[desiredIndex].AsObject();
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "GetPlacementByIndex");
                return null;
            }
        }

        internal string GetIdFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetStringValue(currentPlacement, k_id);
        }

        internal string GetReferenceIdFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetStringValue(currentPlacement, k_reference_id);
        }

        internal bool GetAutoCachedFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetBoolValue(currentPlacement, k_is_auto_cached);
        }

        internal bool GetIsIncentivzedFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetBoolValue(currentPlacement, k_is_incentivized);
        }

        internal bool GetIsHeaderBiddingFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetBoolValue(currentPlacement, k_header_bidding);
        }

        internal int GetMaxHbCacheFromPlacement(JsonObject currentPlacement)
        {
            return SafelyGetIntValue(currentPlacement, k_max_hb_cache);
        }

        internal long GetRefreshTime()
        {
            try
            {
                JsonObject config = GetConfigSection();
                // A config section without refresh_time gives 0 from the safe reader; only a
                // missing config section or unparsed root reaches the catch.
                return SafelyGetLongValue(config, k_refresh_time);
            } 
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "GetRefreshTime");
                //24 hours in milliseconds
                return 86400000;
            }
        }

        internal bool GetDisableAdId()
        {
            // disable_ad_id is read from the top level of the response, not from the config
            // section.
            return SafelyGetBoolValue(GetMainSection(), k_disable_ad_id);
        }

        internal bool GetHeartbeatEnabled()
        {
            // The heartbeat flag lives under the template section; a missing key gives false.
            return SafelyGetBoolValue(GetTemplateSection(), k_hearbeat_check_enabled);
        }

        internal string GetLogEndpoint()
        {
            // Each endpoint getter reads one key of the endpoints object and gives an empty string
            // when that key is absent or null.
            return SafelyGetStringValue(GetEndpointSection(), k_log);
        }

        internal string GetNewEndpoint()
        {
            return SafelyGetStringValue(GetEndpointSection(), k_new);
        } 
        
        internal string GetEarlyRewardEndpoint()
        {
            return SafelyGetStringValue(GetEndpointSection(), k_ri);
        }
        
        internal string GetSdkBiEndpoint()
        {
            return SafelyGetStringValue(GetEndpointSection(), k_sdk_bi);
        }

        internal string GetAdEndpoint()
        {
            return SafelyGetStringValue(GetEndpointSection(), k_ads);
        }

        private JsonObject GetEndpointSection()
        {
            return m_jsonResponse[k_endpoints].AsObject();
        }

        private JsonObject GetConfigSection()
        {
            return m_jsonResponse[k_config].AsObject();
        }

        private JsonObject GetTemplateSection()
        {
            return m_jsonResponse[k_template].AsObject();
        }

        private JsonObject GetMainSection()
        {
            // AsObject throws when the root is an array or a plain value, so GetDisableAdId needs
            // an object at the top.
            return m_jsonResponse.AsObject();
        }

        private JsonArray GetPlacementsArray()
        {
            return m_jsonResponse[k_placements].AsArray();
        }
    }
}
