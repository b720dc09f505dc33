/*
 * Generic server call: a JSON POST expecting JSON back, due immediately, with the normal retry
 * count and the soft-error delay from RequestRetryModel.
 */
using System;

namespace ObleNex.Models.ServerModels.Requests
{
    internal class ServerRequests : RequestBase
    {
        public override void ConfigureRequestOptions()
        {
            Method = NetworkRequestMethod.POSTJSON;
            RetryCount = RequestRetryModel.RetryAttemptsNormal;
            RetryPeriod = RequestRetryModel.DelayForSoftError;
            ExpectedContentType = NetworkResultContentType.JSON;
            When = DateTime.UtcNow;
        }

        public ServerRequests() : base()
        { }
    }
}
