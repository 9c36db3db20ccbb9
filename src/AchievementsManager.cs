/*
 * Exposes a static instance holding an achievement dictionary keyed by string, a debug list and a
 * serialized DataboxObject reference.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Databox;

public class AchievementsManager : MonoBehaviour
{
    public static AchievementsManager Inst;

    public Dictionary<string, AchievementData> AchievementDict = new();

    public List<AchievementData> debugList = new();

    [SerializeField] private DataboxObject databoxObj;

    private void Awake()
    {
        Inst = this;
    }
}
