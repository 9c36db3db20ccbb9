namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad events; the SDK ignores Undefined, which is 0.
    /// </summary>
    public enum GAAdAction
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Clicked - an ad with your game was clicked.
        /// </summary>
        Clicked = 1,
        /// <summary>
        /// Show - an ad with your game was shown.
        /// </summary>
        Show = 2,
        /// <summary>
        /// FailedShow - an ad with your game failed to show.
        /// </summary>
        FailedShow = 3,
        /// <summary>
        /// RewardReceived - the user was given a reward for interacting with the ad.
        /// </summary>
        RewardReceived = 4,
        /// <summary>
        /// Request - we tried to get an ad from the ad network.
        /// </summary>
        Request = 5,
        /// <summary>
        /// Loaded - an ad from the ad network loaded.
        /// </summary>
        Loaded = 6,
    }
}
