namespace GameAnalyticsSDK
{
    /// <summary>
    /// Severity of error.
    /// </summary>
    public enum GAErrorSeverity
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Debug - only available when log level is set to VeboseLogging.Debug.
        /// </summary>
        Debug = 1,
        /// <summary>
        /// Info - this is the default value set for GameAnalytics.NewErrorEvent.
        /// </summary>
        Info = 2,
        /// <summary>
        /// Warning - always logged on data report but might not be logged on device depending on VeboseLogging.
        /// </summary>
        Warning = 3,
        /// <summary>
        /// Error - always logged.
        /// </summary>
        Error = 4,
        /// <summary>
        /// Critical - always logged.
        /// </summary>
        Critical = 5
    }
}
