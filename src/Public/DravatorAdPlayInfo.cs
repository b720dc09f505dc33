namespace ObleNex.Public
{
    /// <summary>
    /// Outcome of PlayAdAsync. Success starts true; a failure sets it false with ErrorMessage.
    /// </summary>
    public sealed class DravatorAdPlayInfo
    {
        public string Placement { get; internal set; } = string.Empty;
        public bool Success { get; internal set; } = true;
        public string ErrorMessage { get; internal set; } = string.Empty;
        public string ZentezaEventId { get; internal set; } = string.Empty;
    }
}
