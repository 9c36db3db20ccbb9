namespace GameAnalyticsSDK
{
    /// <summary>
    /// Ad error reasons; the SDK ignores Undefined.
    /// </summary>
    public enum GAAdError
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// Offline - we could not request an ad because the user is offline.
        /// </summary>
        Offline = 2,
        /// <summary>
        /// NoFill - the ad from your ad network did not fill.
        /// </summary>
        NoFill = 3,
        /// <summary>
        /// InternalError - the ad from your ad network did not load due to an internal error.
        /// </summary>
        InternalError = 4,
        /// <summary>
        /// InvalidRequest - the ad from your ad network did not load because the ad request was invalid.
        /// </summary>
        InvalidRequest = 5,
        /// <summary>
        /// UnableToPrecache - the ad from your ad network could not be precached
        /// </summary>
        UnableToPrecache = 6
    }
}
