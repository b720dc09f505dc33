/*
 * Shared retry counts and delays read by the request subclasses: by default a 30 s soft-error
 * delay, 3 normal attempts and 100 critical attempts. They are static and settable. A change
 * affects only requests configured afterwards, since each subclass reads the values in
 * ConfigureRequestOptions.
 */
using System;

namespace ObleNex.Models.ServerModels.Requests
{
    internal class RequestRetryModel
    {
        public RequestRetryModel()
        { }

        internal static TimeSpan DelayNormal { get; set; } = TimeSpan.FromSeconds(30);

        internal static TimeSpan DelayForSoftError { get; set; } = TimeSpan.FromSeconds(30);

        internal static TimeSpan DelayForHardError { get; set; } = TimeSpan.FromMinutes(5);

        internal static TimeSpan DelayForQuickBackoff { get; set; } = TimeSpan.FromSeconds(3);

        internal static int RetryAttemptsNormal { get; set; } = 3;

        internal static int RetryAttemptsImportant { get; set; } = 9;

        internal static int RetryAttemptsCritical { get; set; } = 100;
    }
}
