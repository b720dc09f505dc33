/*
 * Builds the MRAID initialization properties handed to an ad creative, as one JsonObject. Flat
 * string values for platform, placement, incentive and consent go in first. Nested objects for
 * size, position and supported features are added after. Consent and size data are read from the
 * shared InstanceManager controllers and are left out, or left empty, when those controllers are
 * missing.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Models.SerializationModels;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ObleNex.Controllers.MRAID
{
    internal class MraidBridgePropertiesController : IMraidBridgePropertiesController
    {
        public JsonObject GetInitializeProperties(string templateType, bool isIncentivized)
        {
            // Every value is stored as text, so booleans go in through ToString and become "True"
            // or "False".
            Dictionary<string, string> initializeDict = new Dictionary<string, string>();
            initializeDict.Add("os", "windows");
            initializeDict.Add("osVersion", "Win10");
            initializeDict.Add("version", "1.0");
            initializeDict.Add("isViewable", true.ToString());
            initializeDict.Add("enableBackImmediately", false.ToString());
            initializeDict.Add("placementType", templateType);
            initializeDict.Add("incentivized", isIncentivized.ToString());
            // Without a GDPR controller the consent keys are left out entirely rather than sent
            // empty.
            if (InstanceManager.GdprController != null)
            {
                initializeDict.Add("consentRequired", InstanceManager.GdprController.GetConsentNeeded().ToString());
                initializeDict.Add("consentTitleText", InstanceManager.GdprController.GetConsentTitle());
                initializeDict.Add("consentBodyText", InstanceManager.GdprController.GetConsentBody());
                initializeDict.Add("consentAcceptButtonText", InstanceManager.GdprController.GetConsentPrimaryButtonText());
                initializeDict.Add("consentDenyButtonText", InstanceManager.GdprController.GetConsentSecondaryButtonText());
            }
            // One dictionary feeds all four size and position objects; it holds only height and
            // width first, then gains x and y.
            Dictionary<string, string> screenMaxSizeDict = new Dictionary<string, string>();
            // These default to empty objects, so when no device info controller exists the
            // creative still receives maxSize, screenSize, defaultPosition and currentPosition
            // keys, just with no members.
            JsonObject applicationSizeJson = new JsonObject();
            JsonObject screenSizeJson = new JsonObject();
            JsonObject defaultPositionJson = new JsonObject();
            JsonObject currentPositionJson = new JsonObject();
            if (InstanceManager.DeviceInfoController != null)
            {
                screenMaxSizeDict.Add("height", InstanceManager.DeviceInfoController.GetAppHeight().ToString());
                screenMaxSizeDict.Add("width", InstanceManager.DeviceInfoController.GetAppWidth().ToString());
                // DictionaryToJson is called once per target instead of reusing one result,
                // because a System.Text.Json node that already has a parent throws when added
                // under a second key.
                applicationSizeJson = JsonDictionaryModel.DictionaryToJson(screenMaxSizeDict, false);
                screenSizeJson = JsonDictionaryModel.DictionaryToJson(screenMaxSizeDict, false);

                // Default and current position are set to 0,0
                screenMaxSizeDict.Add("x", "0");
                screenMaxSizeDict.Add("y", "0");
                defaultPositionJson = JsonDictionaryModel.DictionaryToJson(screenMaxSizeDict, false);
                currentPositionJson = JsonDictionaryModel.DictionaryToJson(screenMaxSizeDict, false);
            }
            // Each of these inline features is reported to the creative as unsupported.
            Dictionary<string, string> supportedInlineActionsDict = new Dictionary<string, string>();
            supportedInlineActionsDict.Add("inlineVideo", "false");
            supportedInlineActionsDict.Add("sms", "false");
            supportedInlineActionsDict.Add("storePicture", "false");
            supportedInlineActionsDict.Add("calendar", "false");
            supportedInlineActionsDict.Add("tel", "false");
            var supportedInlineActionsDictJson = JsonDictionaryModel.DictionaryToJson(supportedInlineActionsDict, false);

            // The nested objects are attached after the flat conversion, so they become child
            // objects rather than strings.
            var initalizeProperties = JsonDictionaryModel.DictionaryToJson(initializeDict, false);
            initalizeProperties.Add("maxSize", applicationSizeJson);
            initalizeProperties.Add("screenSize", screenSizeJson);
            initalizeProperties.Add("defaultPosition", defaultPositionJson);
            initalizeProperties.Add("currentPosition", currentPositionJson);
            initalizeProperties.Add("supports", supportedInlineActionsDictJson);
            return initalizeProperties;
        }

        /// <summary>
        /// Has nothing to prepare, so it completes at once and reports ready.
        /// </summary>
        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }
    }
}
