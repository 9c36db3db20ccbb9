/*
 * Stamps the running application version into the first GameAnalytics build entry and initializes
 * the SDK; each tracking-authorization callback, whatever the user's answer, initializes it again.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoBehaviour,IGameAnalyticsATTListener
{
    private void Start()
    {
        GameAnalytics.SettingsGA.Build[0] = Application.version;
        GameAnalytics.Initialize();
    }

    #region GDPR
    public void GameAnalyticsATTListenerNotDetermined()
    {
        GameAnalytics.Initialize();
    }

    public void GameAnalyticsATTListenerRestricted()
    {
        GameAnalytics.Initialize();
    }

    public void GameAnalyticsATTListenerDenied()
    {
        GameAnalytics.Initialize();
    }

    public void GameAnalyticsATTListenerAuthorized()
    {
        GameAnalytics.Initialize();
    }
    #endregion
}
