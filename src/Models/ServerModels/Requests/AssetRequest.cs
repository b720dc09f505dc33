/*
 * Request that downloads an asset as a file with a GET, accepting any content type, due
 * immediately, with normal retry settings. The caller sets FileName and BundleFolderName after
 * construction.
 */
using System;

namespace ObleNex.Models.ServerModels.Requests
{
    internal class AssetRequest : RequestBase
    {
        public string FileName { get; set; }
        public string BundleFolderName { get; set; }

        public override void ConfigureRequestOptions()
        {
            AsFile = true;
            Method = NetworkRequestMethod.GET;
            RetryCount = RequestRetryModel.RetryAttemptsNormal;
            RetryPeriod = RequestRetryModel.DelayForSoftError;
            ExpectedContentType = NetworkResultContentType.ANY;
            When = DateTime.UtcNow;
        }

        public AssetRequest() : base()
        {
        }
    }
}
