namespace ObleNex.Models
{
    /// <summary>
    /// Describes the publisher's app; AppId is the only settable member.
    /// </summary>
    internal interface IPublisherAppInfo
    {

        string AppPackageName { get; } // e.g. com.zenteza.sample

        string AppId { get; set; }   // The zenteza assigned id for this publisher and app; may eventually be defined in the common entry point

        string AppVersion { get; } // e.g. 6.9.99-hooyah

        void LogPublisherAppInfo();
    }
}
