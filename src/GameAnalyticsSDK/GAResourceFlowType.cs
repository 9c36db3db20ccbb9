namespace GameAnalyticsSDK
{
    /// <summary>
    /// Describes the type of resource flow that you have in your game.
    /// </summary>
    public enum GAResourceFlowType
    {
        /// <summary>
        /// Undefined - the SDK will ignore this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Source - the user receives resources.
        /// </summary>
        Source = 1,
        /// <summary>
        /// Sink - the user gives loses resources.
        /// </summary>
        Sink = 2
    }
}
