/*
 * Turns flat form-style key/value pairs into nested JSON and splits query-style command strings
 * into pairs. DictionaryToJson splits each bracketed key into path segments. SetValue then walks
 * or creates nested objects down that path and types the leaf value as a number, bool, parsed JSON
 * or string. FillDictionaryWithPlacementInfo produces pairs in that bracketed form for an ad
 * request.
 */
using ObleNex.Models.ServerModels.Requests;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ObleNex.Models.SerializationModels
{
    internal class JsonDictionaryModel
    {
        public static JsonObject DictionaryToJson(ICollection<KeyValuePair<string, string>> dict, bool forceStringType = false)
        {
            JsonObject root = new JsonObject();

            if (dict != null)
            {
                foreach (var pair in dict)
                {
                    // Example: request[placements] splits into request and placements. A key made
                    // only of brackets gives no segments and is skipped by SetValue.
                    string[] key = pair.Key.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    SetValue(root, key, pair.Value, forceStringType);
                }
                ReplaceToArray(root);
            }

            return root;
        }

        /// <summary>
        /// Null values are skipped. If an intermediate segment already holds a plain value,
        /// AsObject throws, and adding a leaf key that already exists throws from JsonObject.Add.
        /// </summary>
        private static void SetValue(JsonObject root, string[] key, string value, bool forceStringType)
        {
            if (key.Length == 0)
                return;
            if (value == null)
                return;

            if (key.Length == 1)
            {
                // An s(name) wrapper forces string output and is removed: s(id), of length 5,
                // becomes Substring(2, 2), which is id.
                if (key[0].StartsWith("s(") && key[0].EndsWith(")"))
                {
                    key[0] = key[0].Substring(2, key[0].Length - 3);
                    forceStringType = true;
                }
                double doubleValue = 0.0;

                // Parsed with en-US rules and NumberStyles.Number, so 1,000.5 becomes 1000.5.
                // Non-finite results are dropped and the key is not added.
                bool tryParse = double.TryParse(value, System.Globalization.NumberStyles.Number, new CultureInfo("en-US"), out doubleValue);

                if (tryParse && forceStringType == false)
                {
                    if (!double.IsNaN(doubleValue) && !double.IsInfinity(doubleValue))
                    {
                        root.Add(key[0], doubleValue);
                    }
                    return;
                }
                else
                {
                    // Matches true or false in any case, and bool.Parse accepts the same forms, so
                    // True from bool.ToString becomes a JSON boolean.
                    if ((value.ToLower() == "true" || value.ToLower() == "false") && forceStringType == false)
                    {
                        bool boolValue = bool.Parse(value);
                        root.Add(key[0], boolValue);
                    }
                    else if (value.Contains("["))
                    {
                        // A value containing "[" is parsed as raw JSON; if it is not valid JSON it
                        // is kept as plain text.
                        try
                        {
                            root.Add(key[0], JsonNode.Parse(value));
                        }
                        catch (JsonException)
                        {
                            root.Add(key[0], value);
                        }
                    }
                    else
                    {
                        // Both marker strings end up as an empty string value.
                        if ("---EMPTY---_JSON--VALUE--".Equals(value)) value = string.Empty;
                        if ("---NULL---_JSON--VALUE--".Equals(value))
                        {
                            root.Add(key[0], string.Empty);
                        }
                        else
                        {
                            root.Add(key[0], value);
                        }
                    }
                }

            } 
            else 
            {
                if (root.ContainsKey(key[0]) == false)
                {
                    root.Add(key[0], new JsonObject());
                }
                SetValue(root[key[0]].AsObject(), key.Skip(1).ToArray(), value, forceStringType);
            }
        }

        private static bool ReplaceToArray(JsonObject rootObj)
        {
            return true;
        }

        /// <summary>
        /// The header_bidding value is True or False. Placements holds the array's JSON text, which
        /// contains [, so SetValue parses it back into a JSON array.
        /// </summary>
        static internal ConcurrentDictionary<string, string> FillDictionaryWithPlacementInfo(string placementName, bool isHeaderBidding)
        {
            JsonArray placementArr = new JsonArray();
            placementArr.Add(placementName);
            ConcurrentDictionary<string, string> data = new ConcurrentDictionary<string, string>();
            data.TryAdd("request[header_bidding]", isHeaderBidding.ToString());
            data.TryAdd("request[placements]", placementArr.ToString());
            return data;
        }

        /// <summary>
        /// Every ? is removed, then pairs are split on &amp; and then on =. Example:
        /// ?event=videolength&amp;value=30 gives event=videolength and value=30. A part with no =
        /// or with more than one, such as a=b=c, is dropped, and a repeated key keeps its last
        /// value.
        /// </summary>
        public static Dictionary<string, string> SplitJSCommandToDictionary(string jsCommand)
        {
            Dictionary<string, string> dictionaryPairs = new Dictionary<string, string>();

            if (jsCommand == string.Empty)
            {
                return dictionaryPairs; 
            }

            jsCommand = jsCommand.Replace("?", "");

            String[] keyPairs = jsCommand.Split('&');

            for (int i = 0; i < keyPairs.Length; i++)
            {
                String[] splitPair = keyPairs[i].Split('=');

                if (splitPair.Length == 2)
                {
                    dictionaryPairs[splitPair[0]] = splitPair[1];
                }
            }
            return dictionaryPairs; 
        } 
    }
}
