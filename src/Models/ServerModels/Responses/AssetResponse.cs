/*
 * A server response that carries one asset's relative path.
 */
namespace ObleNex.Models.ServerModels.Responses
{
    class AssetResponse : ResponseBase
    {
        public string AssetRelativePath = string.Empty;
    }
}
