using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;
using Databox;
using QuestSystem;
using StorageObjects;
using Diplomacy;
using MessageActions;
using Merchants;
using PlayerData;
using UnityEngine.InputSystem.Controls;
using static Controls.ControlsHelpers;
using Fusion;
using GameData;
using GameData.Factory;
using GameData.FleetVariation;
using GameData.Item;
using GameData.Merchant;
using GameData.Officers;
using GameData.PlayerAccount;
using GameData.Quest;
using GameData.Search;
using GameData.ShipParts;
using GameData.UnityObjectExtra;
using GameData.UnityVariableExtra;
using GameData.Universe;
using NoTutorials;
using Tutorials;
using SerializableDictionary;

/// <summary>
/// Shared access point for account databases; each Awake overwrites Inst, so the last instance to
/// wake is the one used.
/// </summary>
public class AccountDataCenter : DataCenterDatabox
{
    static public AccountDataCenter Inst;

    //---データ管理----
    private void Awake()
    {
        Inst = this;
    }
}
