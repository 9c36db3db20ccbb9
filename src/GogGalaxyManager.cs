/*
 * Holds a GOG component whose IsInitialized check returns false in every case, and a listener that
 * logs each change in the GOG services connection state.
 */
using UnityEngine;
using PlayEveryWare.EpicOnlineServices;
using Galaxy.Api;

[DisallowMultipleComponent]
public class GogGalaxyManager : MonoBehaviour
{
    public static bool IsInitialized()
    {
        return false;
    }
}

public class GogServicesConnectionStateListener : GlobalGogServicesConnectionStateListener
{
    public override void OnConnectionStateChange(GogServicesConnectionState connected)
    {
        Debug.Log("Connection state to GOG services changed to " + connected);
    }
}
