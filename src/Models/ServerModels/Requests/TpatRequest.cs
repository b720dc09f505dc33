/*
 * Tracking request sent as a GET that accepts any response, is not saved to a file and is due
 * immediately. It uses the critical retry count, 100 by default, with the soft-error delay of 30
 * seconds.
 */
using System;

namespace ObleNex.Models.ServerModels.Requests
{
    internal class TpatRequest : RequestBase
    {
        public override void ConfigureRequestOptions()
        {
            AsFile = false;
            Method = NetworkRequestMethod.GET;
            RetryCount = RequestRetryModel.RetryAttemptsCritical;
            RetryPeriod = RequestRetryModel.DelayForSoftError;
            ExpectedContentType = NetworkResultContentType.ANY;
            When = DateTime.UtcNow;
        }

        public TpatRequest() : base()
        {
        }
    }
}
