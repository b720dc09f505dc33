/*
 * Public log severity levels numbered 0 for Trace through 5 for Fatal, so a higher value means
 * more severe.
 */
using ObleNex.CrossCuttingConcerns;

namespace ObleNex.Public
{
    // ReSharper disable once InconsistentNaming
    public enum DiagnosticLogLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5
    }
}
