using System;
using System.Diagnostics;
using ObleNex.Models.Diagnostics;
using ObleNex.Public;

namespace ObleNex.CrossCuttingConcerns
{
    /// <summary>
    /// The SDK's log: each call writes one line to Debug output and hands a DiagnosticLogEvent to
    /// the publisher's diagnostic handlers.
    /// </summary>
    internal static class Instrumentation
    {
        internal static DiagnosticListeners DiagnosticListeners { get; } = new DiagnosticListeners();

        internal static void LogMessage(string message, string caller = "") => Log(DiagnosticLogLevel.Info, message, caller);

        internal static void LogWarning(string message, string caller = "") => Log(DiagnosticLogLevel.Warn, message, caller);

        internal static void LogError(string message, string caller = "") => Log(DiagnosticLogLevel.Error, message, caller);

        internal static void LogException(Exception e, string caller = "") => Log(DiagnosticLogLevel.Error, e.ToString(), caller);

        private static void Log(DiagnosticLogLevel level, string message, string caller)
        {
            Debug.WriteLine($"[{level}] {caller}: {message}");
            DiagnosticListeners.RunEventHandlers(new DiagnosticLogEvent(level, message, caller, typeof(Instrumentation)));
        }
    }
}
