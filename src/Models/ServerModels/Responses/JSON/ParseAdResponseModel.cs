/*
 * Reads an ad response. The base class parses the text, and the constructor keeps the first ad's
 * ad_markup object; most getters pull single fields from it through the base class's safe readers,
 * which give empty, zero or false for absent values. Replacement maps come from templateSettings
 * under that markup, and tracking URL lists come from its tpat object. Each map is built fresh per
 * call as a ConcurrentDictionary the caller owns, and no getter changes the stored state, so they
 * can be called in any order.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace ObleNex.Models.ServerModels.Responses.JSON
{
    class ParseAdResponseModel : ParserBase
    {
        const string k_adMarkup = "ad_markup";

        const string k_templateSettings = "templateSettings";
        const string k_normal_replacements = "normal_replacements";
        const string k_cacheable_replacements = "cacheable_replacements";

        const string k_id = "id";
        const string k_sleep = "sleep";
        const string k_sleepReason = "info";
        const string k_ads = "ads";
        const string k_adType = "adType";
        const string k_callToActionDest = "callToActionDest";
        const string k_callToActionUrl = "callToActionUrl";
        const string k_campaign = "campaign";
        const string k_templateUrl = "templateURL";
        const string k_expiry = "expiry";
        const string k_bidToken = "bid_token";
        const string k_tpat = "tpat";
        const string k_templateType = "template_type";
        const string k_isIncentivized = "";

        JsonObject m_adMarkupSection;

        /// <summary>
        /// The markup section is taken once here; if parsing failed or the ads array is missing or
        /// empty it stays null and the getters that use it go through the safe readers.
        /// </summary>
        public ParseAdResponseModel(string jsonText) : base(jsonText)
        {
            m_adMarkupSection = GetAdMarkupSection();
        }

        internal long GetSleepTimeInSeconds()
        {
            // With a null markup section the key check inside the safe reader throws and is caught
            // there, so the result is 0.
            return SafelyGetLongValue(m_adMarkupSection, k_sleep);
        }

        internal string GetSleepReason()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_sleepReason);
        }

        public string GetAdType()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_adType);
        }

        internal string CallToActionDest()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_callToActionDest);
        }

        internal string CallToActionUrl()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_callToActionUrl);
        }

        internal string TemplateUrl()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_templateUrl);
        }

        internal double Expiry()
        {
            return SafelyGetDoubleValue(m_adMarkupSection, k_expiry);
        }

        internal string CampaignId()
        {
            // Keeps the text before the first '|': "123|456" gives "123", "123" gives "123", and a
            // missing campaign gives an empty string.
            return SafelyGetStringValue(m_adMarkupSection, k_campaign).Split('|')[0];
        }

        internal string CreativeId()
        {
            string campaign = SafelyGetStringValue(m_adMarkupSection, k_campaign);
            // Returns the second '|' segment: "123|456" gives "456" and "123|456|789" still gives
            // "456"; without a '|' the split has one element, so the check avoids indexing past
            // it.
            if(campaign.Contains("|"))
            {
                return campaign.Split('|')[1];
            }
            return string.Empty;
        }

        internal string GetId()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_id);
        }

        internal string GetTemplateType()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_templateType);
        }

        internal bool GetIsIncentivized()
        {
            return SafelyGetBoolValue(m_adMarkupSection, k_isIncentivized);
        }

        internal string BidToken()
        {
            return SafelyGetStringValue(m_adMarkupSection, k_bidToken);
        }

        internal ConcurrentDictionary<string, string> GetNormalReplacements()
        {
            // A new dictionary on each call, filled from normal_replacements under
            // templateSettings, which is looked up again from the parsed root every time.
            ConcurrentDictionary<string, string> replacements = new();

            JsonObject section = GetNormalReplacementsSection();
            FillDictionaryWithJsonObjectKeysAndValues(section, replacements);

            return replacements;
        }

        internal ConcurrentDictionary<string, string> GetCacheableReplacements()
        {
            ConcurrentDictionary<string, string> replacements = new();

            JsonObject section = GetCacheableReplacementsSection();

            foreach (KeyValuePair<string, JsonNode> keyValuePair in section)
            {
                String key = keyValuePair.Key;
                // Each cacheable entry is read as an object whose url is kept under the entry's
                // name; extension is only checked for presence.
                JsonObject replacement = section[key].AsObject();

                // Entries with either field missing or null are logged and left out rather than
                // added with an empty URL.
                if (JsonObjectHasKeyAndValue(replacement, "extension") == false
                    || JsonObjectHasKeyAndValue(replacement, "url") == false)
                {
                    Instrumentation.LogError($"Received a bad Cacheable Replacement: {replacement}", "GetCacheableReplacements");
                }
                else
                {
                    string url = SafelyGetStringValue(replacement, "url");

                    replacements.TryAdd(key, url);
                }
            }

            return replacements;
        }

        internal long GetTimeStampDelivered()
        {
            try
            {
                // Read as a JSON string and converted below; a blank or absent value falls back to
                // the SDK's own time stamp.
                string timeStampDelivered = SafelyGetStringValue(m_adMarkupSection, "timestamp_delivered");
                if (string.IsNullOrWhiteSpace(timeStampDelivered))
                {
                    Instrumentation.LogWarning("timestamp_delivered was missing from /ads response.  Will set it from SDK.", "GetTimeStampDelivered");
                    return TimeUtilities.GetTimeStamp();
                }

                // "1700000000" converts to 1700000000; text that isn't a whole number that fits a
                // long throws here and ends in the same fallback.
                return Convert.ToInt64(timeStampDelivered);
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "GetTimeStampDelivered");
                Instrumentation.LogError("Couldn't read timestamp_delivered from /ads response.  Will set it from SDK.", "GetTimeStampDelivered");
                return TimeUtilities.GetTimeStamp();
            }
        }

        internal ConcurrentDictionary<string, List<string>> GetTpatUrls()
        {
            ConcurrentDictionary<string, List<string>> replacements = new();

            // Reads the markup section directly rather than through a safe reader, so it needs a
            // markup section that holds a tpat object.
            JsonObject tpatSection = m_adMarkupSection[k_tpat].AsObject();

            foreach (KeyValuePair<string, JsonNode> keyValuePair in tpatSection)
            {
                String key = keyValuePair.Key;


                // Only values whose node type is JsonArray are kept; string or object values are
                // skipped, so the result can have fewer keys than tpat.
                if ("JsonArray".Equals(tpatSection[key].GetType().Name))
                {
                    JsonArray array = tpatSection[key].AsArray();
                    List<string> replacementsInNode = ExtractUrlsFromJsonArrayIntoList(array);
                    replacements[key] = replacementsInNode;
                }
            }

            return replacements;
        }

        private List<string> ExtractUrlsFromJsonArrayIntoList(JsonArray array)
        {
            List<string> replacements = new();

            if(array != null)
            {
                // Null elements are dropped and every other element is added through ToString, so
                // an array holding a string, a null and another string yields two entries.
                foreach (JsonNode replacementInNode in array) 
                {
                    if (replacementInNode != null)
                    {
                        replacements.Add(replacementInNode.ToString());
                    }
                }
            }

            return replacements;
        }

        private void FillDictionaryWithJsonObjectKeysAndValues(JsonObject section, ConcurrentDictionary<string, string> replacements)
        {
            foreach (KeyValuePair<string, JsonNode> keyValuePair in section)
            {
                String key = keyValuePair.Key;
                // Null or non-string values come back empty from the safe reader, so every key
                // still appears; an entry already in the passed dictionary under the same key is
                // overwritten.
                string value = SafelyGetStringValue(section, key);

                replacements[key] = value;
            }
        }

        private JsonObject GetAdMarkupSection()
        {
            JsonObject adsSection = GetAdsSection();

            if (adsSection == null)
            {
                return null;
            }

            return adsSection[k_adMarkup].AsObject();
        }

        private JsonObject GetAdsSection()
        {
            // Covers every way there is no first ad: nothing parsed, no ads key or a null there,
            // or an empty array.
            if (m_jsonResponse == null || m_jsonResponse[k_ads] == null || m_jsonResponse[k_ads].AsArray().Count == 0)
            {
                return null;
            }

            // Only the first ad is read; an empty ads array gives null above.
            return m_jsonResponse[k_ads].AsArray()[0].AsObject();
        }

        private JsonObject GetTemplateSettingsSection()
        {
            // Walks from the parsed root again instead of using m_adMarkupSection, so both
            // replacement lookups rebuild the path on every call.
            return GetAdMarkupSection()[k_templateSettings].AsObject();
        }

        internal JsonObject GetNormalReplacementsSection()
        {
            return GetTemplateSettingsSection()[k_normal_replacements].AsObject();
        }

        private JsonObject GetCacheableReplacementsSection()
        {
            return GetTemplateSettingsSection()[k_cacheable_replacements].AsObject();
        }
    }
}
