namespace ObleNex.Public
{
    /// <summary>
    /// Settings a publisher passes to Initialize.
    /// </summary>
    public sealed class ObleNexConfig
    {
        /// <summary>
        /// True keeps the device's ASHWID out of requests.
        /// </summary>
        public bool DisableAshwidTracking { get; set; }

        /// <summary>
        /// Base URL of the ad server; /config is added to it. Empty keeps the built-in server.
        /// </summary>
        public string Endpoint { get; set; } = string.Empty;
    }
}
