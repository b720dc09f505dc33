/*
 * Request for an ad, sent as a JSON POST expecting JSON back and due immediately. Its retry count
 * and period are taken from RequestRetryModel at construction.
 */
using System;

namespace ObleNex.Models.ServerModels.Requests
{
    internal class AdRequest : RequestBase
    {
        private string placementName;

        private bool isHeaderBidding;

        /// <summary>
        /// ConfigureRequestOptions runs from the base constructor before these fields are assigned.
        /// </summary>
        public AdRequest(string placementName, bool isHeaderBidding)
            : base()
        {
            this.placementName = placementName;
            this.isHeaderBidding = isHeaderBidding;
        }

        public override void ConfigureRequestOptions()
        {
            Method = NetworkRequestMethod.POSTJSON;
            RetryCount = RequestRetryModel.RetryAttemptsNormal;
            RetryPeriod = RequestRetryModel.DelayForSoftError;
            ExpectedContentType = NetworkResultContentType.JSON;
            When = DateTime.UtcNow;
        }
    }
}
