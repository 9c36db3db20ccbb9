using PlayEveryWare.EpicOnlineServices;
using UnityEngine;

/// <summary>
/// Initialize has no work to do for this platform.
/// </summary>
public class AirshipEOSAchievements : MonoBehaviour
{
    public void Initialize()
    {
        // Currently no initialization or setup required
    }
}
