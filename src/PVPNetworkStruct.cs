/*
 * Networked copies of ship, ship-detail, part and officer save data, each built from the local
 * type and converted back by a method that copies field by field. Part data also has a compact
 * ulong form. PartDataCompress writes a 17-digit decimal with a leading 1. The ulong constructor
 * reads it back by fixed digit positions and rebuilds the part ID from a category digit and a
 * three-digit number. ToCompressShipData and ToPartData apply these two steps to whole lists or
 * single values.
 */
using Fusion;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameData.ShipParts;
using Officers = GameData.Officers;

//---------------------

[Serializable]
public struct PVPShipData : INetworkStruct
{
    /// <summary>
    /// Capacity(16) sizes this networked string's storage at 16 characters, the same as ShipName
    /// and PartID below.
    /// </summary>
    [Networked, Capacity(16)]
    public unsafe string OriginId
    {
        get;
        set;
    }

    [Networked]
    public unsafe short FrameId
    {
        get;
        set;
    }

    [Networked, Capacity(16)]
    public unsafe string ShipName
    {
        get;
        set;
    }

    [Networked]
    public unsafe Color ShipColor1
    {
        get;
        set;
    }

    [Networked]
    public unsafe Color ShipColor2
    {
        get;
        set;
    }

    [Networked]
    public unsafe int ShipCost
    {
        get;
        set;
    }

    [Networked]
    public unsafe NetworkBool IsObsolete
    {
        get;
        set;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public PVPShipData(ShipData shipData)
    {
        OriginId = shipData.OriginId;
        // FrameId is narrowed to short, so the networked copy holds only values in the short
        // range.
        FrameId = (short)shipData.FrameId;
        ShipName = shipData.ShipName;
        ShipColor1 = shipData.ShipColor1;
        ShipColor2 = shipData.ShipColor2;
        ShipCost = shipData.ShipCost;
        IsObsolete = shipData.isObsolete;
    }

    /// <summary>
    /// Convert PVPShipData to ShipData
    /// </summary>
    public ShipData ToShipData()
    {
        // The round trip gives back the same fields, with FrameId widened from its short copy.
        return new ShipData
        {
            OriginId = OriginId,
            FrameId = FrameId,
            ShipName = ShipName,
            ShipColor1 = ShipColor1,
            ShipColor2 = ShipColor2,
            ShipCost = ShipCost,
            isObsolete = IsObsolete,
        };
    }
}

//---------------------

[Serializable]
public struct PVPShipDetailData : INetworkStruct
{
    public enum ShipStatus : byte { Availiable, Destroyed, TemporyRemoved, Sold }

    [Networked]
    public unsafe byte Battle
    {
        get;
        set;
    }

    [Networked]
    public unsafe byte Win
    {
        get;
        set;
    }

    [Networked]
    public unsafe byte Retreat
    {
        get;
        set;
    }

    [Networked]
    public unsafe byte Kill
    {
        get;
        set;
    }

    [Networked]
    public unsafe byte Capsize
    {
        get;
        set;
    }

    [Networked]
    public unsafe byte Status
    {
        get;
        set;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public PVPShipDetailData(ShipDetailData shipDetailData)
    {
        // Each counter is narrowed to byte, so for integer counts only 0–255 survive. An unchecked
        // cast of 300 stores 44, which is 300 − 256.
        Battle = (byte)shipDetailData.Battle;
        Win = (byte)shipDetailData.Win;
        Retreat = (byte)shipDetailData.Retreat;
        Kill = (byte)shipDetailData.Kill;
        Capsize = (byte)shipDetailData.Capsize;
        // Status is kept as the raw byte of the enum value and cast back to
        // ShipDetailData.ShipStatus when converting.
        Status = (byte)shipDetailData.Status;
    }

    /// <summary>
    /// Convert PVPShipDetailData to ShipDetailData
    /// </summary>
    public ShipDetailData ToShipDetailData()
    {
        return new ShipDetailData
        {
            Battle = Battle,
            Win = Win,
            Retreat = Retreat,
            Kill = Kill,
            Capsize = Capsize,
            Status = (ShipDetailData.ShipStatus)Status,
        };
    }
}

//---------------------

[Serializable]
public struct PVPPartSaveData : INetworkStruct
{
    public enum PartTypes
    {
        Weapon,
        PowerPlant,
        Storage,
        Command,
        Engine,
        Protection,
        Utility,
        RiderBay
    }
    public enum OrientationTypes
    {
        Bow,
        Starboard,
        Stern,
        Port
    }

    [Networked]
    public unsafe int UUID
    {
        get;
        set;
    }

    [Networked]
    public unsafe int PosX
    {
        get;
        set;
    }

    [Networked]
    public unsafe int PosY
    {
        get;
        set;
    }

    [Networked]
    public unsafe int Type
    {
        get;
        set;
    }

    [Networked, Capacity(16)]
    public unsafe string PartID
    {
        get;
        set;
    }

    [Networked]
    public unsafe int Orientation
    {
        get;
        set;
    }

    /// <summary>
    /// Constructor for save process
    /// </summary>
    public PVPPartSaveData(PartSaveData partSaveData)
    {
        UUID = partSaveData.UUID;
        PosX = partSaveData.PosX;
        PosY = partSaveData.PosY;
        // Type and Orientation are carried as plain ints and cast back to enums on conversion.
        Type = (int)partSaveData.Type;
        PartID = partSaveData.PartID;
        Orientation = (int)partSaveData.Orientation;
    }

    /// <summary>
    /// Constructor for load process
    /// </summary>
    public PVPPartSaveData(ulong compress)
    {
        // The string has 17 digits. Index 0 is the leading 1 that PartDataCompress adds, and it is
        // skipped.
        string compressData = compress.ToString();
        // For 10012005040000072, the reads are UUID "0012" → 12, PosX "005" → 5, PosY "040" → 40
        // and Type "0" → 0.
        UUID = Int32.Parse(compressData.Substring(1, 4));
        PosX = Int32.Parse(compressData.Substring(5, 3));
        PosY = Int32.Parse(compressData.Substring(8, 3));
        Type = Int32.Parse(compressData.Substring(11, 1));
        // These four digits are a category digit and a three-digit number. In the example they are
        // "0007".
        PartID = compressData.Substring(12, 4);

        // The category digit picks the name prefix, and Int32.Parse drops leading zeros, so "0007"
        // becomes "weapon7". A stored "weapon007" therefore comes back as "weapon7". A digit
        // outside 0–7 leaves PartID as the four raw digits.
        switch (PartID.Substring(0, 1))
        {
            case "0":
                PartID = "weapon" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "1":
                PartID = "powerplant" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "2":
                PartID = "storage" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "3":
                PartID = "command" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "4":
                PartID = "engine" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "5":
                PartID = "protection" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "6":
                PartID = "utility" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
            case "7":
                PartID = "bay" + Int32.Parse(PartID.Substring(1, 3)).ToString();
                break;
        }
        // Index 16 is the last digit, here 2.
        Orientation = Int32.Parse(compressData.Substring(16, 1));
    }

    /// <summary>
    /// Convert PVPPartSaveData to PartSaveData.
    /// </summary>
    public static List<PartSaveData> ToShipPartSaveData(NetworkLinkedList<PVPPartSaveData> pvpShipPartSaveDatas)
    {
        List<PartSaveData> ShipPartsSaveDatas = new List<PartSaveData>();

        // An empty list gives an empty result, and the output keeps the input order.
        for (int i = 0; i < pvpShipPartSaveDatas.Count; i++)
        {
            PartSaveData shipPartsSaveData = new PartSaveData
            {
                UUID = pvpShipPartSaveDatas[i].UUID,
                PosX = pvpShipPartSaveDatas[i].PosX,
                PosY = pvpShipPartSaveDatas[i].PosY,
                Type = (global::PartTypes)pvpShipPartSaveDatas[i].Type,
                PartID = pvpShipPartSaveDatas[i].PartID,
                Orientation = (global::OrientationTypes)pvpShipPartSaveDatas[i].Orientation
            };
            ShipPartsSaveDatas.Add(shipPartsSaveData);
        }

        return ShipPartsSaveDatas;
    }
    public static PartSaveData ToPartData(ulong shipPartsData)
    {		
	    // This decodes through the ulong constructor, so the ID naming and zero-dropping rules
	    // above apply.
	    PVPPartSaveData pvpShipPartSaveData = new PVPPartSaveData(shipPartsData);

	    PartSaveData shipPartsSaveData = new PartSaveData{
		    UUID = pvpShipPartSaveData.UUID,
		    PosX = pvpShipPartSaveData.PosX,
		    PosY = pvpShipPartSaveData.PosY,
		    Type = (global::PartTypes)pvpShipPartSaveData.Type,
		    PartID = pvpShipPartSaveData.PartID,
		    Orientation = (global::OrientationTypes)pvpShipPartSaveData.Orientation
	    };

	    return shipPartsSaveData;
    }
    public static ulong PartDataCompress(PartSaveData partData)
    {
        // The leading 1 keeps the UUID's leading zeros once the string is parsed as a number.
        // Without it, "0012…" would lose digits and shift every fixed position.
        string tempData = "1";
        // A UUID of -1 is written as 0000, so decoding returns 0, not -1.
        if (partData.UUID == -1)
            partData.UUID = 0;

        tempData += partData.UUID.ToString("D4");
        // Decoding relies on fixed widths: UUID up to 4 digits, PosX and PosY up to 3, Type and
        // Orientation 1 digit each. A larger value lengthens its field and shifts every later
        // position.
        tempData += partData.PosX.ToString("D3");
        tempData += partData.PosY.ToString("D3");
        tempData += ((int)partData.Type).ToString();

        // The checks run in this order with Contains, so the first category word found in the ID
        // decides the digit. Removing that word and left-padding to three digits turns "weapon7"
        // into "0007".
        switch (partData.PartID)
        {
            case string id when partData.PartID.Contains("weapon"):
                tempData += "0";
                tempData += partData.PartID.Replace("weapon", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("powerplant"):
                tempData += "1";
                tempData += partData.PartID.Replace("powerplant", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("storage"):
                tempData += "2";
                tempData += partData.PartID.Replace("storage", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("command"):
                tempData += "3";
                tempData += partData.PartID.Replace("command", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("engine"):
                tempData += "4";
                tempData += partData.PartID.Replace("engine", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("protection"):
                tempData += "5";
                tempData += partData.PartID.Replace("protection", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("utility"):
                tempData += "6";
                tempData += partData.PartID.Replace("utility", "").PadLeft(3, '0');
                break;
            case string id when partData.PartID.Contains("bay"):
                tempData += "7";
                tempData += partData.PartID.Replace("bay", "").PadLeft(3, '0');
                break;
            // An ID matching no category word gets category digit 0, the same as a weapon.
            default:
                tempData += "0";
                tempData += partData.PartID.Replace("weapon", "").PadLeft(3, '0');
                break;
        }
        tempData += ((int)partData.Orientation).ToString();
        // The largest 17-digit value that starts with 1 is below 2×10^16, which fits in a ulong.
        // Example: UUID 12, PosX 5, PosY 40, Type 0, "weapon7" and Orientation 2 give
        // 10012005040000072.
        return Convert.ToUInt64(tempData);
    }
    public static List<ulong> ToCompressShipData(List<PartSaveData> partList)
    {
        List<ulong> compressPartList = new List<ulong>();
        for (int i = 0; i < partList.Count; i++)
        {
            // One ulong per part, in list order, so the results match the input indices.
            compressPartList.Add(PartDataCompress(partList[i]));
        }
        return compressPartList;
    }

}

//---------------------

[Serializable]
public struct PVPOfficerSaveData : INetworkStruct
{

    // UUID has no storage: a string field would make the struct managed, and PVPOfficerSaveDataReaderWriter reads it by pointer.
    [Networked, Capacity(16)]
    public unsafe string UUID
    {
        readonly get => default;
        set { }
    }

    [Networked]
    public unsafe int BaseID
    {
        get;
        set;
    }

    [Networked]
    public unsafe int CurrentLevel
    {
        get;
        set;
    }

    [Networked]
    public unsafe int CurrentEXP
    {
        get;
        set;
    }
        
    [Networked]
    public unsafe int VictoryPoint
    {
        get;
        set;
    }

    [Networked]
    public unsafe int CurrentRelationship
    {
        get;
        set;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public PVPOfficerSaveData(Officers.OfficerSaveData officerSaveData) : this()
    {
        // The : this() initializer is needed because UUID has a hand-written setter. C# allows
        // calling it in a struct constructor only after every field is assigned.
        UUID = officerSaveData.UUID;
        BaseID = officerSaveData.BaseID;
        CurrentLevel = officerSaveData.CurrentLevel;
        CurrentEXP = officerSaveData.CurrentEXP;
        VictoryPoint = officerSaveData.VictoryPoint;
        CurrentRelationship = officerSaveData.CurrentRelationship;
    }

    /// <summary>
    /// Convert PVPOfficerSaveData to OfficerSaveData
    /// </summary>
    public static List<Officers.OfficerSaveData> ToOfficersSaveData(NetworkLinkedList<PVPOfficerSaveData> pvpOfficersSave)
    {
        List<Officers.OfficerSaveData> officersSaveData = new List<Officers.OfficerSaveData>();

        // An empty networked list gives an empty list, and the output keeps the input order.
        for (int i = 0; i < pvpOfficersSave.Count; i++)
        {
            Officers.OfficerSaveData officerSaveData = new Officers.OfficerSaveData
            {
                UUID = pvpOfficersSave[i].UUID,
                BaseID = pvpOfficersSave[i].BaseID,
                CurrentLevel = pvpOfficersSave[i].CurrentLevel,
                CurrentEXP = pvpOfficersSave[i].CurrentEXP,
                VictoryPoint = pvpOfficersSave[i].VictoryPoint,
                CurrentRelationship = pvpOfficersSave[i].CurrentRelationship,
            };
            officersSaveData.Add(officerSaveData);
        }
        return officersSaveData;
    }
}
