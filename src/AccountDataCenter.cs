/*
 * Databox data center for account data; Awake stores the instance in the static Inst, through
 * which account managers route all their reads and writes.
 */
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;
using Databox;
using QuestSystem;
using PlayerData;
using UnityEngine.InputSystem.Controls;
using Fusion;
using GameData;
using GameData.Item;
using GameData.Officers;
using GameData.ShipParts;
using Tutorials;

public class AccountDataCenter : DataCenterDatabox
{
    static public AccountDataCenter Inst;

    //---データ管理----
    private void Awake()
    {
        Inst = this;
    }
}
