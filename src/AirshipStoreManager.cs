/*
 * Registers the static Inst in Start and initializes Steam achievements only when the Steam
 * manager reports itself initialized; the EOS and GOG achievement objects are not initialized
 * here.
 */
using PlayEveryWare.EpicOnlineServices;
using UnityEngine;

public class AirshipStoreManager : MonoBehaviour
{
    [SerializeField]private EOSManager eosManager;
    public static AirshipStoreManager Inst;

    public AirshipSteamAchievements SteamAchievements;
    public AirshipEOSAchievements EOSAchievements;
    public AirshipGOGAchievements GOGAchievements;

    private void Start()
    {
        Inst = this;
        // On initialize
        if(SteamManager.Initialized)
        {
            SteamAchievements.Initialize();
        }
    }
}
