namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad formats, with explicit values.
    /// </summary>
    public enum GAAdType
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Video - an ad type that consists of a video that is shown when naturally pausing a game
        /// </summary>
        Video = 1,
        /// <summary>
        /// RewardedVideo - an ad type intended to reward an in-game reward to developers and is only seen when the player chooses to view the ad
        /// </summary>
        RewardedVideo = 2,
        /// <summary>
        /// Playable - an ad type with which the player can interact - also called Rich Media
        /// </summary>
        Playable = 3,
        /// <summary>
        /// Interstitial - an ad type that fills the entire screen, shows at natural pauses in gameplay, and is intended for customer acquisition (Used mostly in Android)
        /// </summary>
        Interstitial = 4,
        /// <summary>
        /// OfferWall - an ad type that gives users the choice to complete tasks in exchange for a digital reward
        /// </summary>
        OfferWall = 5, // also known as OfferWall
        /// <summary>
        /// Banner - an ad type that shows in the top and bottom of the device - is usually animated as HTML5 See more information about ad formats https://www.adcolony.com/developers/ad-formats/
        /// </summary>
        Banner = 6
    }
}
