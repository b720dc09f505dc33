/*
 * Handles commands that an ad creative sends back across the MRAID bridge as URI strings. A string
 * is accepted only if it is an absolute, well-formed URI whose scheme is "mraid". The host then
 * names the command and the query string carries its arguments. Every accepted command is first
 * recorded on the display ad controller and then dispatched by name. The boolean result is false
 * for rejected input and for "close", and true for everything else, including unknown commands.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Controllers.MRAID;
using ObleNex.Models.SerializationModels;
using ObleNex.Views;
using System;
using System.Threading.Tasks;

namespace ObleNex.Controllers.MRAID
{
    internal class MraidCommandReceiverController : IMraidCommandReceiverController
    {
        public bool ProcessReceivedMraidCommand(string fullCommandString, DisplayAdControllerBase displayAdController)
        {
            if (Uri.IsWellFormedUriString(fullCommandString, UriKind.Absolute))
            {
                var uri = new Uri(fullCommandString);
                // Lowercasing makes the scheme match case-insensitive.
                if ("mraid".Equals(uri.Scheme.ToLower()))
                {
                    Instrumentation.LogMessage($"Received MRAID Command : {uri.ToString()}", nameof(ProcessReceivedMraidCommand));
                    return RunMraidCommand(uri, displayAdController);
                }
                Instrumentation.LogError($"Received non-mraid command from creative!", nameof(ProcessReceivedMraidCommand));
                return false;
            }
            Instrumentation.LogError($"Unknown Command received from Creative bridge: {fullCommandString}", nameof(ProcessReceivedMraidCommand));
            return false;
        }

        /// <summary>
        /// Has nothing to prepare, so it completes at once and reports ready.
        /// </summary>
        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }

        private bool RunMraidCommand(Uri scriptUrl, DisplayAdControllerBase displayAdController)
        {
            var queryKeyValues = JsonDictionaryModel.SplitJSCommandToDictionary(scriptUrl.Query);
            string command = scriptUrl.Host.ToLower();
            // The raw URI is passed to the display ad controller before dispatch, so even ignored
            // or unknown commands are recorded.
            displayAdController.UpdateWithLatestMraidEvent(scriptUrl.ToString());
            switch (command)
            {
                // Close is the only command that returns false, after the ad has been torn down.
                case "close":
                    displayAdController.TearDown();
                    return false;
                case "propertieschangecompleted":
                    return true;
                case "open":
                    {
                        // The lowercased command name, always "open" here, and the parsed query
                        // are passed to the store URL opener.
                        ExternalUrlView.OpenStoreUrl(command, queryKeyValues);
                        return true;
                    }
                // These store-view commands are acknowledged with a warning but have no effect
                // here.
                case "preparestoreview":
                case "presentstoreview":
                case "preparestoreoverlayview":
                case "presentstoreoverlayview":
                case "dismissstoreoverlayview":
                    {
                        Instrumentation.LogWarning($"Windows SDK should not receive this MRAID command", nameof(RunMraidCommand));
                        return true;
                    }
                case "consentaction":
                    {
                        return true;
                    }
                case "actionwithvalue":
                    {
                        // The query must contain both "event" and "value" keys; their values are
                        // stored as an action on the current bundle's stats.
                        displayAdController.CurrentBundleStatsController.RememberActionWithValue(queryKeyValues["event"], queryKeyValues["value"]);
                        return true;
                    }
                case "action":
                    {
                        Instrumentation.LogError($"Action (without value) command is deprecated. {command}", nameof(RunMraidCommand));
                        return true;
                    }
                case "tpat":
                    {
                        // Tracking commands are dropped without error when no TPAT controller is
                        // registered.
                        if (InstanceManager.TpatController != null)
                        {
                            InstanceManager.TpatController.FireTpat(displayAdController, queryKeyValues);
                        }
                        return true;
                    }
                case "successfulview":
                    {
                        // Records that a rewarded ad was fully watched for the current bundle.
                        displayAdController.CurrentBundleStatsController.RememberRewardedAdWatched(true);
                        return true;
                    }
                case "error":
                    {
                        return true;
                    }
                case "setorientationproperties":
                    {
                        return true;
                    }
                case "usecustomclose":
                    {
                        return true;
                    }
                case "usecustomprivacy":
                    {
                        return true;
                    }
                case "userinteraction":
                    {
                        return true;
                    }
                // Works like "open", but sends the query to the privacy URL opener.
                case "openprivacy":
                    {
                        ExternalUrlView.OpenPrivacyUrl(command, queryKeyValues);
                        return true;
                    }
                case "creativeheartbeat":
                    {
                        return true;
                    }
                default:
                    {
                        // Unknown commands are logged but still return true, so they are treated
                        // like handled ones.
                        Instrumentation.LogError($"Don't know how to handle MRAID {command} command.", nameof(RunMraidCommand));
                        return true;
                    }
            }
        }
    }
}
