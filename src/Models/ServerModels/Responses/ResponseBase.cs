using ObleNex.Models.ServerModels.Requests;

namespace ObleNex.Models.ServerModels.Responses
{
    /// <summary>
    /// What a finished request gives back: the request itself, whether it got an answer, the HTTP
    /// status and the body.
    /// </summary>
    class ResponseBase
    {
        public RequestBase OriginalRequest { get; set; }

        public NetworkResultStatus Result { get; set; } = NetworkResultStatus.DONE;

        public int Status { get; set; }

        public string ResponseAsString { get; set; } = string.Empty;
    }
}
