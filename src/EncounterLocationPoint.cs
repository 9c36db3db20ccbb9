/*
 * Encounter variant of a location point whose behaviour comes from a BaseEncounterData. Assigning
 * EncounterData derives the location type, the EncounterTypes flags, the interaction ranges and
 * the pursuit settings. When the base state machine enters INTERACT, a coroutine may drop time to
 * normal speed, pauses time, plays the data's detection conversation and grants its sighting items
 * to the treasury, then restores availability and time. Whether sighting items are already held
 * decides if that sequence and the parameterless Interaction run. PositionUpdate resumes an
 * interrupted cruise once the ship leaves the outer interaction range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Narrative;
using UnityEngine;

public abstract class EncounterLocationPoint : AbstractLocationPoint
{

    /// <summary>
    /// Bit flags that can combine, e.g. HARVEST with TRADE; ALL has every bit set, and NONE is the
    /// argument passed by the parameterless Interaction.
    /// </summary>
    [Flags]
    public enum EncounterTypes
    {
        NONE = 0,
        BATTLE = 1,
        TRADE = 2,
        HARVEST = 4,
        CONVERSATION = 8,
        SPECTACLES = 16,
        ALL = ~0
    }

    /// <summary>
    /// Stays UNKNOWN (0) until InitEncounterData sees scripted or random data.
    /// </summary>
    LocationType locationType;
    protected BaseEncounterData encounterData;
    public BaseEncounterData EncounterData {
        set {
            encounterData = value;
            InitEncounterData();
        }
        get => encounterData;
    }
    public override LocationType Type => locationType;

    protected EncounterTypes encounterType = EncounterTypes.NONE;
    public EncounterTypes EncounterType => encounterType;

    protected float moveSpeed;
    protected bool isStationary;
    protected bool hostility;
    public bool Hostility {
        set { hostility = value; }
        get { return hostility; }
    }
    protected bool guarded;
    public bool Guarded {
        set { guarded = value; }
        get { return guarded; }
    }
    protected float pursueDistance;

    protected float pursueRange;
    public float PursueRange {
        set { pursueRange = value; }
        get { return pursueRange; }
    }

    public float PursueDistance {
        set { pursueDistance = value; }
        get { return pursueDistance; }
    }

    public abstract void ResetState();

    public abstract void Interaction(EncounterTypes type);

    public abstract void SetVisibleRenderingEncounter(bool isVisible);

    protected override void Awake()
    {
        base.Awake();
        // Replaces the base 200/250 ranges; InitEncounterData may narrow them further.
        INTERACT_INNER_RANGE = 1000f;
        INTERACT_OUTER_RANGE = 1100f;
    }

    /// <summary>
    /// Flags are OR-ed into the current value and are not cleared here. Example: Harvestid 3,
    /// Lootlist 7, Fleetid -1, Merchantid -1 and both conversations empty give HARVEST alone, with
    /// ranges 50/55.
    /// </summary>
    protected virtual void InitEncounterData()
    {
        if(encounterData is ScriptedEncounterData) locationType = LocationType.SCRIPTED_ENCOUNTER;
        else if(encounterData is RandomEncounterData) locationType = LocationType.RANDOM_ENCOUNTER;

        if(encounterData.Harvestid != -1 && encounterData.Lootlist != -1) {
            encounterType |= EncounterTypes.HARVEST;
            INTERACT_INNER_RANGE = 50f;
            INTERACT_OUTER_RANGE = 55f;
        }

        if(encounterData.Merchantid != -1) {
            encounterType |= EncounterTypes.TRADE;
        }


        // Because of the else, data with a fleet and loot list never gets CONVERSATION.
        // Conversation strings are compared with the empty string, so only an exact empty value
        // counts as absent.
        if(encounterData.Fleetid != -1 && encounterData.Lootlist != -1) {
            encounterType |= EncounterTypes.BATTLE;
        }
        else if(encounterData.StartConversations != string.Empty || encounterData.EndConversations != string.Empty) {
            encounterType |= EncounterTypes.CONVERSATION;
        }
        // SPECTACLES applies only when no other flag was set; with both ranges 0, the base state
        // machine enters INTERACT only at a horizontal distance of exactly 0.
        if(encounterType == EncounterTypes.NONE) {
            encounterType = EncounterTypes.SPECTACLES;
            INTERACT_INNER_RANGE = 0f;
            INTERACT_OUTER_RANGE = 0f;
        }
        isStationary = encounterData.Stationary;
        hostility = encounterData.Hostility;
        guarded = encounterData.Guarded;
        pursueDistance = encounterData.PursueDistance;
        pursueRange = encounterData.PursueRange;
    }
    /// <summary>
    /// An empty sighting list counts as already sighted, so this runs only with no detection
    /// conversation and a non-empty list none of whose items is in the treasury.
    /// </summary>
    public sealed override void Interaction()
    {
        if(string.IsNullOrEmpty(encounterData.DetectionConvarsations)
            && !IsEncounterAlreadySightingItem(encounterData.Sightingitem))
            Interaction(EncounterTypes.NONE);
    }

    protected override void InteractRangeTrigger()
    {
        // The base class calls this only while the active controller is a TravelController.
        base.InteractRangeTrigger();
        StartCoroutine(DisplayInteractConversation());
    }

    protected IEnumerator DisplayInteractConversation()
    {
        // Computed once, so items granted later in this coroutine by AddSightingItem do not change
        // this run's decisions.
        bool isEncounteAlreadySightingItem = IsEncounterAlreadySightingItem(encounterData.Sightingitem);

        if (this.Hostility
            || (!isEncounteAlreadySightingItem
                && !string.IsNullOrEmpty(encounterData.DetectionConvarsations)))
        {
            // Harvestable points never change time here; other points do only when time runs
            // faster than 1x, then wait ResumeTime before continuing.
            if (!(this is HarvestableLocationPoint) && Time.timeScale > 1f)
            {
                LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);
                LocalTimeManager.SetTimeEnable(false);
                yield return new WaitForSeconds(LocalTimeManager.ResumeTime);
            }
        }
        if (!isEncounteAlreadySightingItem)
        {
            // The location is unavailable and time disabled while the sequence runs; both paths
            // end by re-enabling them.
            LocalTimeManager.SetTimeEnable(false);
            PersistencePanel.Inst.CloseAllPopups();
            locationAvailable = false;
            if(!string.IsNullOrEmpty(encounterData.DetectionConvarsations)) {
                // Waits for any conversation already showing before displaying this one, then
                // waits again until it finishes.
                yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
                if(encounterData is ScriptedEncounterData) {
                    NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterSpot, encounterData.DetectionConvarsations);
                }
                if(encounterData is RandomEncounterData) {
                    NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterSpot, encounterData.DetectionConvarsations);
                }

                yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
            }
            AddSightingItem();
        }
        locationAvailable = true;
        LocalTimeManager.SetTimeEnable(true);
    }

    private bool CheckHarvestableRock() {
        return LocationName.Contains("Rock");
    }

    protected void AddSightingItem()
    {
        TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
        // Every key is added to the treasury; the notification condition is checked before Add, so
        // IsItemRecieved reflects the inventory from before this call.
        foreach (var key in encounterData.Sightingitem)
        {
            if (
                !PlayerManager.Inst.Inventory.IsItemRecieved(key)
                && GameItemManager.Inst.GetItemData(key).Visibility != GameData.Item.ItemVisibility.Hidden
            )
            {
                //Adding to notification manager first to be able to track all key item obtained and not to miss the notification 
                
                GUINotificationManager.Inst.AddTeasuryNotify(key,
                    $"{GetType()} AddSightingItem itemId: {key}"
                );

            }

            PlayerManager.Inst.Inventory.Add(key,
                    PlayerData.Inventory.LOCATION_TYPES.Treasury,
                    0, null, ItemCondition.Regula, ItemQuality.I
            );

            KillFeedManager.inst.BroadcastKeyItemObtainMessage(key);

            if (GameItemManager.Inst.GetItemData(key).Visibility != GameData.Item.ItemVisibility.Hidden)
            {
                var localizedItemName = LocalizationManager.Inst.GetLocalizedValue(GameItemManager.Inst.GetShortnameByID(key));
                var localizedTemplateString = LocalizationManager.Inst.GetLocalizedValue("killfeed_keyitem_obtain");
                var messageString = string.Format(localizedTemplateString, localizedItemName);
                MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, messageString);

            }

        }

        // A single change notification after all keys are added.
        PlayerManager.Inst.Inventory.SetDataChanged();
    }


    /// <summary>
    /// Returns true when the list is empty or when any key matches a treasury item Id, e.g. keys A
    /// and B with only B held gives true.
    /// </summary>
    protected bool IsEncounterAlreadySightingItem(List<string> sightingKeys)
    {
        if (sightingKeys.Count == 0) return true;
    
        var treasuryItems = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
        bool hasAnyKeyItem = false;
        foreach (var sightingKeyItem in sightingKeys)
        {
            var sightingKeyItemInTreasury = treasuryItems.FindIndex(0,
                i => i.Id == sightingKeyItem);
            hasAnyKeyItem |= sightingKeyItemInTreasury != -1;
        }

        return hasAnyKeyItem;
    }

    protected override void PositionUpdate(float distance)
    {
        // Only while in range; the cruise resumes only if it was interrupted by a location point,
        // and clearing that flag stops this from repeating.
        if (currentState == LocationStates.OUT_RANGE) return;

        if (distance > INTERACT_OUTER_RANGE && PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted && PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
            PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
        }
    }
}
