namespace ObleNex.Public
{
    /// <summary>
    /// How one ad plays: its offset in the window, sound, and the rewarded dialog's texts (blank
    /// keeps the ad server's text).
    /// </summary>
    public sealed class AdConfig
    {
        public int XOffset { get; set; }
        public int YOffset { get; set; }
        public bool StartMuted { get; set; }
        public string IncentivizedDialogTitleText { get; set; } = string.Empty;
        public string IncentivizedDialogBodyText { get; set; } = string.Empty;
        public string IncentivizedDialogCloseButtonText { get; set; } = string.Empty;
        public string IncentivizedDialogContinueButtonText { get; set; } = string.Empty;
    }
}
