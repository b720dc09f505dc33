/*
 * Event payloads the SDK hands to a publisher's handlers: whether a placement's ad can play, which
 * ad started or ended, why initialization failed, and each diagnostic log line. Every value is set
 * once by a constructor and has a private setter, so handlers only read it. Only
 * DiagnosticLogEvent has an internal constructor, so a publisher's code cannot create log events
 * itself.
 */
using System;

namespace ObleNex.Public
{
    public sealed class AdPlayableEventArgs
    {
        /// <summary>
        /// False also reports a load that ended without a playable ad; the tests see false for a
        /// placement that sends no ad request and for a reply with no ads.
        /// </summary>
        public bool AdPlayable { get; private set; }
        public string Placement { get; private set; }

        public AdPlayableEventArgs(bool adPlayable, string placement)
        {
            AdPlayable = adPlayable;
            Placement = placement;
        }
    }

    public sealed class AdStartEventArgs
    {
        public string EventId { get; private set; }
        public string Placement { get; private set; }
        public string CampaignId { get; private set; }
        public string CreativeId { get; private set; }

        public AdStartEventArgs(string eventId, string placement, string campaignId, string creativeId)
        {
            EventId = eventId;
            Placement = placement;
            CampaignId = campaignId;
            CreativeId = creativeId;
        }
    }

    public sealed class AdEndEventArgs
    {
        public string EventId { get; private set; }
        public string Placement { get; private set; }

        public AdEndEventArgs(string eventId, string placement)
        {
            EventId = eventId;
            Placement = placement;
        }
    }

    public sealed class InitializationFailureEventArgs
    {
        public Exception Exception { get; private set; }

        public InitializationFailureEventArgs(Exception exception) => Exception = exception;
    }

    /// <summary>
    /// One SDK log line, handed to the handlers added with DravatorAds.AddDiagnosticEventHandler.
    /// </summary>
    public sealed class DiagnosticLogEvent
    {
        public DiagnosticLogLevel Level { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// A method name as the SDK passes it to Instrumentation, e.g. "LoadAd" for an unknown
        /// placement in the tests.
        /// </summary>
        public string Caller { get; private set; }
        public Type SenderType { get; private set; }

        internal DiagnosticLogEvent(DiagnosticLogLevel level, string message, string caller, Type senderType)
        {
            Level = level;
            Message = message;
            Caller = caller;
            SenderType = senderType;
        }
    }
}
