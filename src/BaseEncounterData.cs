/*
 * Wraps one row of an encounter table kept by GameDataCenter.Inst. The row is addressed by
 * refName, the id string and the table name a subclass returns from TableName(), and every getter
 * and setter here passes those three keys plus one of the column-name constants below. The
 * constructor reads six columns once into private fields, and the other getters go back to the
 * store on every access. Setters for the cached columns update the field and then the store,
 * keeping the two in step. Load and Save pass only refName, so they work on the named data set as
 * a whole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Abstract because the table name has to come from a subclass through TableName(). Among the
/// private fields only encounterid carries [SerializeField], so Unity's serializer stores it but
/// not refName, encounterIdString or the cached columns; those are set only by the constructor and
/// the setters.
/// </summary>
[Serializable]
public abstract class BaseEncounterData
{
    /// <summary>
    /// Row id as a number; the constructor and the Encounterid setter keep it in step with
    /// encounterIdString, which is the form the store calls take.
    /// </summary>
    [SerializeField]
    private int encounterid;
    /// <summary>
    /// Names the data set in GameDataCenter that the lookups, Load and Save address; it is set once
    /// in the constructor and never changed.
    /// </summary>
    protected string refName;
    /// <summary>
    /// Row key passed to every store call. The constructor keeps the text as given, so an id of
    /// "007" stays "007" here while encounterid becomes 7; the Encounterid setter replaces it with
    /// value.ToString(), which would make it "7".
    /// </summary>
    protected string encounterIdString;

    /// <summary>
    /// Column names, passed as the last key of each Get and Set below; a value here must match the
    /// stored column name exactly, or the property addresses a different column.
    /// </summary>
    protected const string keyItemValueName = "KeyItem";
    protected const string keyItem1ValueName = "KeyItem1";
    protected const string keyItem2ValueName = "KeyItem2";
    protected const string cargoItemValueName = "CargoItem";
    protected const string encounterConditionsValueName = "EncounterConditions";
    protected const string locationValueName = "Location";
    protected const string fleetIDValueName = "FleetID";
    protected const string merchantIDValueName = "MerchantID";
    protected const string harvestIDValueName = "HarvestID";
    protected const string hostilityValueName = "Hostility";
    protected const string encounterOptionsValueName = "EncounterOptions";
    protected const string encounterObjectivesValueName = "EncounterObjectives";
    protected const string introduceTextValueName = "IntroduceText";
    protected const string descriptionTextValueName = "DescriptionText";
    protected const string encounterMusicValueName = "EncounterMusic";
    protected const string tradeMusicValueName = "TradeMusic";
    protected const string battleMusicValueName = "BattleMusic";
    protected const string rewardListValueName = "RewardList";
    protected const string surrenderItemRewardValueName = "SurrenderItemReward";
    protected const string lootListValueName = "LootList";
    protected const string detectionConvarsationsValueName = "DetectionConvarsations";
    protected const string startConversationsValueName = "StartConversations";
    protected const string endConversationsValueName = "EndConversations";
    protected const string retreatConversationsValueName = "RetreatConversations";
    protected const string defeatedSurrenderConversationsValueName = "DefeatedSurrenderConversations";
    protected const string victorySurrenderConversationsValueName = "VictorySurrenderConversations";
    protected const string sightingItemValueName = "SightingItem";
    protected const string surrenderAllowValueName = "SurrenderAllow";
    protected const string markerIconValueName = "MarkerIcon";
    protected const string hostileOpenFireConversationsValueName = "HostileOpenFireConversations";
    protected const string hostileLoseConversationsValueName = "HostileLoseConversations";
    protected const string hostileIntegrityConversationsValueName = "HostileIntegrityConversations";
    protected const string playerIntegrityConversationsValueName = "PlayerIntegrityConversations";
    protected const string battleStartConversationsValueName = "BattleStartConversations";
    protected const string stationaryValueName = "Stationary";
    protected const string guardedValueName = "Guarded";
    protected const string scrapDropValueName = "ScrapDrop";
    protected const string pursueRangeValueName = "PursueRange";
    protected const string pursueDistanceValueName = "PursueDistance";
    protected const string activityValueName = "Activity";
    protected const string illegalEncounterValueName = "IllegalEncounter";
    protected const string respawnCooldownValueName = "RespawnCooldown";
    /// <summary>
    /// These two constants lack the ValueName suffix but play the same role, keying the columns
    /// read by IsObsolete and TimeSpawn.
    /// </summary>
    protected const string isObsolete = "isObsolete";
    protected const string timeSpawn = "TimeSpawn";
    protected const string surrenderChargeCostValueName = "SurrenderChargeCost";
    protected const string isCruisingValueName = "isCruising";
    /// <summary>
    /// Cached columns: filled by the constructor, updated by their own setters, and returned by
    /// their getters without a store call.
    /// </summary>
    private int fleetid;
    private int merchantid;
    private int harvestid;
    private bool hostility;
    private int lootList;
    private List<float> location;

    /// <summary>
    /// The base constructor calls this before the subclass constructor body runs, so an override
    /// that read a subclass instance field would see it unset; the overrides shown return
    /// constants.
    /// </summary>
    protected abstract string TableName();

    /// <summary>
    /// Parses the id first, so a non-numeric id throws FormatException and one beyond int range
    /// throws OverflowException before any store read is made.
    /// </summary>
    public BaseEncounterData( string refNameIn, string id )
    {
        this.refName = refNameIn;
        this.encounterIdString = id;
        encounterid = int.Parse( id );

        // The six reads here are the only eager ones in the class; each goes through TableName(),
        // so they read from the subclass's table.
        fleetid = GameDataCenter.Inst.GetInt( this.refName, encounterIdString, this.TableName(), BaseEncounterData.fleetIDValueName );
        merchantid = GameDataCenter.Inst.GetInt( this.refName, encounterIdString, this.TableName(), BaseEncounterData.merchantIDValueName );
        harvestid = GameDataCenter.Inst.GetInt( this.refName, encounterIdString, this.TableName(), BaseEncounterData.harvestIDValueName );
        hostility = GameDataCenter.Inst.GetBool( this.refName, encounterIdString, this.TableName(), BaseEncounterData.hostilityValueName );
        // Location is read as a float list; its length and meaning come from the stored data, not
        // from this class.
        location = GameDataCenter.Inst.GetFloatList( this.refName, encounterIdString, this.TableName(), BaseEncounterData.locationValueName );
        lootList = GameDataCenter.Inst.GetInt( this.refName, encounterIdString, this.TableName(), BaseEncounterData.lootListValueName );
    }

    /// <summary>
    /// Setting Encounterid moves this object to that row: later Sets and lookups address it.
    /// </summary>
    public int Encounterid { get { return encounterid; } set { encounterid = value; encounterIdString = value.ToString(); } }
    /// <summary>
    /// Getters not backed by a field, starting here, call the store on each access, so a value
    /// written by the matching setter is visible on the next read.
    /// </summary>
    public EncounterConditions ENCOUNTERCONDITIONS { get { return GameDataCenter.Inst.GetEncounterConditions( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterConditionsValueName ); } }
    /// <summary>
    /// Location, Fleetid, Merchantid, Harvestid, Hostility and Lootlist return the cached fields;
    /// changing Encounterid or calling Load does not reread them, so they keep the values read at
    /// construction or last passed to their setters.
    /// </summary>
    public List<float> Location { get { return location; } }
    public int Fleetid { get { return fleetid; } }
    public int Merchantid { get { return merchantid; } }
    public int Harvestid { get { return harvestid; } }
    public bool Hostility { get { return hostility; } }
    /// <summary>
    /// ENCOUNTEROPTIONS and ENCOUNTEROBJECTIVES, like ENCOUNTERCONDITIONS, are built by
    /// type-specific GameDataCenter calls rather than the plain Get methods.
    /// </summary>
    public EncounterOptions ENCOUNTEROPTIONS { get { return GameDataCenter.Inst.GetEncounterOptions( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterOptionsValueName ); } }
    public EncounterObjectives ENCOUNTEROBJECTIVES { get { return GameDataCenter.Inst.GetEncounterObjectives( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterObjectivesValueName ); } }
    /// <summary>
    /// Text columns read with GetString on every access; their setters below write through
    /// SetString to the same keys.
    /// </summary>
    public string Introducetext { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.introduceTextValueName ); } }
    public string Descriptiontext { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.descriptionTextValueName ); } }
    /// <summary>
    /// Three music columns read as ints, each with its own setter.
    /// </summary>
    public int Encountermusic { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterMusicValueName ); } }
    public int Trademusic { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.tradeMusicValueName ); } }
    public int Battlemusic { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.battleMusicValueName ); } }
    /// <summary>
    /// List getters return whatever the store call yields on that access; calling one inside a loop
    /// repeats the lookup every time.
    /// </summary>
    public List<string> Rewardlist { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.rewardListValueName ); } }
    public List<string> SurrenderItemReward { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.surrenderItemRewardValueName ); } }
    public int Lootlist { get { return lootList; } }
    /// <summary>
    /// The conversation getters from here return a single string per column, not a list.
    /// </summary>
    public string DetectionConvarsations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.detectionConvarsationsValueName ); } }
    public string StartConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.startConversationsValueName ); } }
    public string EndConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.endConversationsValueName ); } }
    public string RetreatConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.retreatConversationsValueName ); } }
    public string DefeatedSurrenderConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.defeatedSurrenderConversationsValueName ); } }
    public string VictorySurrenderConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.victorySurrenderConversationsValueName ); } }
    /// <summary>
    /// Keyitem1 and Keyitem2 have no setter in this class, unlike Keyitem.
    /// </summary>
    public List<string> Keyitem { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.keyItemValueName ); } }
    public List<string> Keyitem1 { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.keyItem1ValueName ); } }
    public List<string> Keyitem2 { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.keyItem2ValueName ); } }
    public List<string> Cargoitem { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.cargoItemValueName ); } }
    public List<string> Sightingitem { get { return GameDataCenter.Inst.GetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.sightingItemValueName ); } }
    /// <summary>
    /// Flag columns read with GetBool; among the bool columns only Hostility is cached in a field.
    /// </summary>
    public bool Surrenderallow { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.surrenderAllowValueName ); } }
    public string Markericon { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.markerIconValueName ); } }
    public string HostileOpenFireConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileOpenFireConversationsValueName ); } }
    public string HostileLoseConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileLoseConversationsValueName ); } }
    public string HostileIntegrityConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileIntegrityConversationsValueName ); } }
    public string PlayerIntegrityConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.playerIntegrityConversationsValueName ); } }
    public string BattleStartConversations { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.battleStartConversationsValueName ); } }
    public bool Stationary { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.stationaryValueName ); } }
    public bool Guarded { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.guardedValueName ); } }
    public bool ScrapDrop { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.scrapDropValueName ); } }
    public float PursueRange { get { return GameDataCenter.Inst.GetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.pursueRangeValueName ); } }
    public float PursueDistance { get { return GameDataCenter.Inst.GetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.pursueDistanceValueName ); } }
    public string Activity { get { return GameDataCenter.Inst.GetString( refName, encounterIdString, this.TableName(), BaseEncounterData.activityValueName ); } }
    public bool IllegalEncounter { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.illegalEncounterValueName ); } }
    public float RespawnCooldown { get { return GameDataCenter.Inst.GetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.respawnCooldownValueName ); } }
    /// <summary>
    /// Reads the column keyed by the isObsolete constant; SetObsolete writes the same column.
    /// </summary>
    public bool IsObsolete { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.isObsolete ); } }
    public List<int> TimeSpawn { get { return GameDataCenter.Inst.GetIntList( refName, encounterIdString, this.TableName(), BaseEncounterData.timeSpawn ); } }
    /// <summary>
    /// The only getter here that passes an extra argument, 5000, to GetInt.
    /// </summary>
    public int SurrenderChargeCost { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.surrenderChargeCostValueName, 5000 ); } }
    /// <summary>
    /// IsCruising, like TimeSpawn and SurrenderChargeCost, has no setter in this class.
    /// </summary>
    public bool IsCruising { get { return GameDataCenter.Inst.GetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.isCruisingValueName ); } }

    /// <summary>
    /// Setters for uncached columns write only to the store; those for cached columns update the
    /// field first and then the store.
    /// </summary>
    public void SetEncounterConditions( EncounterConditions value )
    {
        GameDataCenter.Inst.SetEncounterConditions( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterConditionsValueName, value );
    }
    /// <summary>
    /// The cache holds the caller's list itself, so later edits the caller makes to that list also
    /// change what Location returns.
    /// </summary>
    public void SetLocation( List<float> value )    {
        this.location = value;
        GameDataCenter.Inst.SetFloatList( refName, encounterIdString, this.TableName(), BaseEncounterData.locationValueName, value );
    }

    /// <summary>
    /// Field first, then store, so Fleetid returns the new value right away without a reread.
    /// </summary>
    public void SetFleetid( int value )
    {
        this.fleetid = value;
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.fleetIDValueName, value );
    }
    public void SetMerchantid( int value )
    {
        this.merchantid = value;
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.merchantIDValueName, value );
    }
    public void SetHarvestid( int value )
    {
        this.harvestid = value;
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.harvestIDValueName, value );
    }
    public void SetHostility( bool value )
    {
        this.hostility = value;
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.hostilityValueName, value );
    }
    /// <summary>
    /// EncounterOptions and EncounterObjectives go through their own typed setters, matching the
    /// typed getters.
    /// </summary>
    public void SetEncounterOptions( EncounterOptions value )
    {
        GameDataCenter.Inst.SetEncounterOptions( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterOptionsValueName, value );
    }
    public void SetEncounterObjectives( EncounterObjectives value )
    {
        GameDataCenter.Inst.SetEncounterObjectives( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterObjectivesValueName, value );
    }
    /// <summary>
    /// String setters from here pass the value straight to SetString with no check, so a null or
    /// empty value reaches the store as given.
    /// </summary>
    public void SetIntroducetext( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.introduceTextValueName, value );
    }
    public void SetDescriptiontext( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.descriptionTextValueName, value );
    }
    public void SetEncountermusic( int value )
    {
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.encounterMusicValueName, value );
    }
    public void SetTrademusic( int value )
    {
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.tradeMusicValueName, value );
    }
    public void SetBattlemusic( int value )
    {
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.battleMusicValueName, value );
    }
    public void SetRewardlist( List<string> value )
    {
        GameDataCenter.Inst.SetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.rewardListValueName, value );
    }
    public void SetSurrenderItemReward( List<string> value )
    {
        GameDataCenter.Inst.SetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.surrenderItemRewardValueName, value );
    }

    /// <summary>
    /// Keeps the cached Lootlist in step with the stored LootList column.
    /// </summary>
    public void SetLootlist( int value )    {
        this.lootList = value;
        GameDataCenter.Inst.SetInt( refName, encounterIdString, this.TableName(), BaseEncounterData.lootListValueName, value );
    }

    /// <summary>
    /// Writes the column keyed by detectionConvarsationsValueName, the same one
    /// DetectionConvarsations reads.
    /// </summary>
    public void SetDetectionConvarsations( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.detectionConvarsationsValueName, value );
    }

    public void SetStartConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.startConversationsValueName, value );
    }

    public void SetEndConversations( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.endConversationsValueName, value );
    }
    public void SetRetreatConversations( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.retreatConversationsValueName, value );
    }
    public void SetDefeatedSurrenderConversations( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.defeatedSurrenderConversationsValueName, value );
    }
    public void SetVictorySurrenderConversations( string value )    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.victorySurrenderConversationsValueName, value );
    }
    /// <summary>
    /// Writes only the KeyItem column; the KeyItem1 and KeyItem2 columns are not touched.
    /// </summary>
    public void SetKeyitem( List<string> value )
    {
        GameDataCenter.Inst.SetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.keyItemValueName, value );
    }
    public void SetCargoitem( List<string> value )
    {
        GameDataCenter.Inst.SetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.cargoItemValueName, value );
    }

    public void SetSightingitem( List<string> value )
    {
        GameDataCenter.Inst.SetStringList( refName, encounterIdString, this.TableName(), BaseEncounterData.sightingItemValueName, value );
    }

    public void SetSurrenderallow( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.surrenderAllowValueName, value );
    }
    public void SetMarkericon( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.markerIconValueName, value );
    }

    public void SetHostileOpenFireConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileOpenFireConversationsValueName, value );
    }

    public void SetHostileLoseConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileLoseConversationsValueName, value );
    }

    public void SetHostileIntegrityConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.hostileIntegrityConversationsValueName, value );
    }

    public void SetPlayerIntegrityConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.playerIntegrityConversationsValueName, value );
    }

    public void SetBattleStartConversations( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.battleStartConversationsValueName, value );
    }

    public void SetStationary( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.stationaryValueName, value );
    }

    public void SetGuarded( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.guardedValueName, value );
    }

    public void SetScrapDrop( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.scrapDropValueName, value );
    }

    /// <summary>
    /// Float setters for PursueRange, PursueDistance and RespawnCooldown write only the store; no
    /// field caches them.
    /// </summary>
    public void SetPursueRange( float value )
    {
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.pursueRangeValueName, value );
    }
    public void SetPursueDistance( float value )
    {
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.pursueDistanceValueName, value );
    }

    public void SetActivity( string value )
    {
        GameDataCenter.Inst.SetString( refName, encounterIdString, this.TableName(), BaseEncounterData.activityValueName, value );
    }

    public void SetIllegalEncounter( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.illegalEncounterValueName, value );
    }

    public void SetRespawnCooldown( float value )
    {
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), BaseEncounterData.respawnCooldownValueName, value );
    }

    /// <summary>
    /// Named without the Is prefix of its getter, but writes the same isObsolete column.
    /// </summary>
    public void SetObsolete( bool value )
    {
        GameDataCenter.Inst.SetBool( refName, encounterIdString, this.TableName(), BaseEncounterData.isObsolete, value );
    }

    /// <summary>
    /// Passes only refName, so it reloads the data set as a whole; whatever Reload changes reaches
    /// only the store-backed getters, since the cached fields are not touched here.
    /// </summary>
    public void Load()
    {
        GameDataCenter.Inst.Reload( refName );
    }
    /// <summary>
    /// Like Load, keyed by refName alone, so its scope is the named data set and not just this row.
    /// </summary>
    public void Save()
    {
        GameDataCenter.Inst.Save( refName );
    }
}
