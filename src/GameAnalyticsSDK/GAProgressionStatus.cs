namespace GameAnalyticsSDK
{
    /// <summary>
    /// Describes the progression status of an action. Used in GameAnalytics.NewProgressionEvent.
    /// </summary>
    public enum GAProgressionStatus
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Start - start the progression of an action.
        /// </summary>
        Start = 1,
        /// <summary>
        /// Complete - complete the progression of an action.
        /// </summary>
        Complete = 2,
        /// <summary>
        /// Fail - fail the progression of an action.
        /// </summary>
        Fail = 3
    }
}
