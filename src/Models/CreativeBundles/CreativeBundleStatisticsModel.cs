using System.Collections.Concurrent;

namespace ObleNex.Models.CreativeBundles
{
    /// <summary>
    /// The last value the creative reported for each action.
    /// </summary>
    internal class CreativeBundleStatisticsModel
    {
        internal ConcurrentDictionary<string, string> ActionValues { get; } = new ConcurrentDictionary<string, string>();

        internal void RememberActionWithValue(string action, string value)
        {
            ActionValues[action] = value;
        }
    }
}
