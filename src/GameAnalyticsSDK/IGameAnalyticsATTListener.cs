namespace GameAnalyticsSDK
{
    /// <summary>
    /// Event listener for GameAnalytics. Inherit this interface if you want to handle tracking authorization callback events in your game.
    /// </summary>
    public interface IGameAnalyticsATTListener
    {
        /// <summary>
        /// Raises the event when ATTrackingStatus is undetermined - ATTrackingStatusNotDetermined.
        /// </summary>
        void GameAnalyticsATTListenerNotDetermined();

        /// <summary>
        /// Raises the event when ATTrackingStatus is restricted - ATTrackingStatusRestricted.
        /// </summary>
        void GameAnalyticsATTListenerRestricted();

        /// <summary>
        /// Raises the event when ATTrackingStatus is Denied - ATTrackingStatusDenied.
        /// </summary>
        void GameAnalyticsATTListenerDenied();

        /// <summary>
        /// Raises the event when ATTrackingStatus is authorization - ATTrackingStatusAuthorized.
        /// </summary>
        void GameAnalyticsATTListenerAuthorized();
    }
}
