/*
 * Parses response text once into a JsonNode root for subclasses to read, and offers typed readers
 * over a key lookup. A parse error is logged and leaves the root null, which FailedToParse
 * reports. Each typed reader returns empty, false or 0 when the object is null, the key is absent
 * or holds JSON null, or the cast fails, logging only the exceptions.
 */
using ObleNex.CrossCuttingConcerns;
using System;
using System.Text.Json.Nodes;

namespace ObleNex.Models.ServerModels.Responses.JSON
{
    class ParserBase
    {
        protected JsonNode m_jsonResponse = null;

        public ParserBase(string jsonText)
        {
            try
            {
                // Invalid JSON or null text throws and leaves the root null; the text "null" also
                // parses to a null root, so both count as failed.
                m_jsonResponse = JsonNode.Parse(jsonText);
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex);
            }
        }

        internal bool FailedToParse()
        {
            return (m_jsonResponse == null);
        }

        protected string SafelyGetStringValue(JsonObject jsonObject, string key)
        {
            try
            {
                // A null jsonObject throws inside the key check and is caught below, so callers
                // can pass a section that was never found.
                if (JsonObjectHasKeyAndValue(jsonObject, key))
                {
                    return (string)jsonObject[key];
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "SafelyGetStringValue");
                return string.Empty;
            }
        }

        protected bool SafelyGetBoolValue(JsonObject jsonObject, string key)
        {
            try
            {
                if (JsonObjectHasKeyAndValue(jsonObject, key))
                {
                    return (bool)jsonObject[key];
                }

                return false;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "SafelyGetBoolValue");
                return false;
            }
        }

        protected int SafelyGetIntValue(JsonObject jsonObject, string key)
        {
            try
            {
                if (JsonObjectHasKeyAndValue(jsonObject, key))
                {
                    // The cast throws for a value that isn't a number fitting an int, such as a
                    // JSON string, and the catch turns that into 0.
                    return (int)jsonObject[key];
                }

                return 0;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "SafelyGetIntValue");
                return 0;
            }
        }

        protected long SafelyGetLongValue(JsonObject jsonObject, string key)
        {
            try
            {
                if (JsonObjectHasKeyAndValue(jsonObject, key))
                {
                    return (long)jsonObject[key];
                }

                return 0;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "SafelyGetLongValue");
                return 0;
            }
        }

        protected double SafelyGetDoubleValue(JsonObject jsonObject, string key)
        {
            try
            {
                if (JsonObjectHasKeyAndValue(jsonObject, key))
                {
                    return (double)jsonObject[key];
                }

                return 0;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "SafelyGetDoubleValue");
                return 0;
            }
        }

        internal static bool JsonObjectHasKeyAndValue(JsonObject jsonObject, string key)
        {
            // A missing key and a JSON null both count as absent; nothing is caught here, so a
            // null object throws to the caller.
            if (jsonObject.ContainsKey(key) == false)
            {
                return false;
            }

            if (jsonObject[key] == null)
            {
                return false;
            }

            return true;
        }
    }
}
