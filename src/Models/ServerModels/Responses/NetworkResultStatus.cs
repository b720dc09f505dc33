namespace ObleNex.Models.ServerModels.Responses
{
    /// <summary>
    /// Loaders check for ERROR and treat anything else as a successful response.
    /// </summary>
    enum NetworkResultStatus
    {
        /// <summary>Network transaction has completed successfully.</summary>
        DONE = 1,
        /// <summary>Network transaction failed.</summary>
        ERROR = 2
    }
}
