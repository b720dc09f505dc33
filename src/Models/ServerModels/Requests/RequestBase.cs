/*
 * Base for queued network requests, holding URL, data, headers, query, retry settings and a state.
 * Each subclass sets its method and retry options in ConfigureRequestOptions.
 */
using System;
using System.Collections.Concurrent;

namespace ObleNex.Models.ServerModels.Requests
{
    internal abstract class RequestBase
    {
        public RequestBase()
        {
            // Runs after the property initializers below, so a subclass's values replace the
            // defaults, but before the derived constructor body.
            this.ConfigureRequestOptions();
        }

        public ConcurrentDictionary<string, string> Data = new ConcurrentDictionary<string, string>();

        public NetworkResultContentType ExpectedContentType { get; set; } = NetworkResultContentType.ANY;

        public string Group { get; set; } = string.Empty;

        public ConcurrentDictionary<string, string> Headers { get; set; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// A new GUID for each instance; DbTable uses it as the key.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public NetworkRequestMethod Method { get; set; } = NetworkRequestMethod.GET;

        public ConcurrentDictionary<string, string> Query { get; set; } = new ConcurrentDictionary<string, string>();

        public int RetryCount { get; set; } = 1;

        public int RetryPass { get; set; } = 0;

        public TimeSpan RetryPeriod { get; set; } = TimeSpan.FromSeconds(30);

        public NetworkRequestState State { get; set; } = NetworkRequestState.NEW;

        public string Url { get; set; } = string.Empty;

        public bool UseGzip { get; set; } = false;

        public bool AsFile { get; set; } = false;

        public DateTime When { get; set; } = DateTime.UtcNow;

        public string Cid { get; set; } = string.Empty;

        public string Cid2 { get; set; } = string.Empty;

        public abstract void ConfigureRequestOptions();

        /// <summary>
        /// Shallow copy: the clone keeps the same Id and shares the Data, Headers and Query
        /// dictionaries with the original.
        /// </summary>
        public RequestBase Clone()
        {
            return (RequestBase)base.MemberwiseClone();
        }
    }
}
