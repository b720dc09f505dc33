namespace ObleNex.Models.ServerModels.Requests
{
    /// <summary>
    /// Http methods are often based on the GET or POST methods
    /// and the lower level Http transactions that support those methods.
    /// </summary>
    enum NetworkRequestMethod
    {
        /// <summary>Request an object from a server, passing command line parameters in the request header.</summary>
        GET = 1,
        /// <summary>Request an object from a server, passing parameters in the request body.</summary>
        POST = 2,
        /// <summary>Request an object from a server, passing JSON data in the request body.</summary>
        POSTJSON = 3
    }

    /// <summary>
    /// A request moves through these states in order: NEW, then SENT, then DONE.
    /// </summary>
    enum NetworkRequestState
    {
        NEW = 1,
        SENT = 2,
        DONE = 3
    }

    enum NetworkResultContentType
    {
        ANY = 1,
        JSON = 2
    }
}
