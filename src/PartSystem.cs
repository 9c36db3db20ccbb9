using System.Collections.Generic;
using System.Linq;
using GameData.ShipParts;
using UnityEngine;

/// <summary>
/// The ship's parts on its grid. A part sits in Parts at its anchor cell; PartList and
/// ColliderList hold the parts and their colliders in the same order. PartList is null until the
/// parts are created; ColliderList is empty until then.
/// </summary>
public class PartSystem
{
    private Airship currentAirship;
    private bool isRiderBayDeploy;

    public CapsuleCollider shieldCollider;

    public GenericPart[,] Parts { get; private set; }
    public List<GenericPart> PartList { get; private set; }
    public List<BoxCollider> ColliderList { get; private set; } = new List<BoxCollider>();

    public PartSystem(Airship airship)
    {
        currentAirship = airship;
    }

    /// <summary>
    /// Builds every saved part under the ship, each with a collider block over its cells, then the
    /// shield capsule when the ship can hold a shield. Run with the ship's rotation cleared.
    /// </summary>
    public void CreateShipPart(List<PartSaveData> partsSave)
    {
        Parts = new GenericPart[currentAirship.GetShipWidth(), currentAirship.GetShipLength()];
        PartList = new List<GenericPart>();
        ColliderList = new List<BoxCollider>();

        foreach (var partSave in partsSave)
        {
            GenericPart part = PartManager.Inst.Instantiatation(partSave.Type, partSave.PartID, currentAirship.transform);
            if (part == null)
            {
                continue;
            }

            part.ID = partSave.PartID;
            part.UUID = partSave.UUID;
            part.PosX = partSave.PosX;
            part.PosY = partSave.PosY;
            part.Orientation = partSave.Orientation;
            part.GridType = currentAirship.GetPartGridTypeByPos(partSave.PosX, partSave.PosY);
            part.PartCollider = currentAirship.CreateColliderBlock(part.PosX, part.PosY, part.SizeX, part.SizeY, part.Orientation);
            // The part sits in the middle of its block; weapons and bays also face their side.
            part.transform.localPosition = part.PartCollider.center;
            if (part is WeaponPart weaponPart)
            {
                weaponPart.OrientationType = partSave.Orientation;
            }
            else if (part is RiderBayPart riderBayPart)
            {
                riderBayPart.OrientationType = partSave.Orientation;
            }
            part.SetupPartSection();
            part.Init(currentAirship);

            Parts[part.PosX, part.PosY] = part;
            PartList.Add(part);
            ColliderList.Add(part.PartCollider);
        }

        // A hull with no parts still gets the collider container whose layer the ship sets.
        if (ColliderList.Count == 0)
        {
            currentAirship.DestroyCollider(currentAirship.CreateColliderBlock(0, 0, 1, 1, OrientationTypes.Bow));
        }

        if (shieldCollider == null && (GetProtectionParts().Exists(p => p.IsShieldActivate || p.BaseShieldCapacity > 0)
            || currentAirship.OfficerSkillSystem.ShipShieldCapacityAmount > 0))
        {
            shieldCollider = currentAirship.CreateShieldColliderCapsule();
        }

        currentAirship.ResourceSystem.SetMaxPartIntegrity(PartList.Sum(p => p.FinalIntegrity));
    }

    /// <summary>
    /// Forgets the parts after the ship has destroyed their objects and colliders; the shield
    /// capsule goes too.
    /// </summary>
    public void ClearAllParts()
    {
        Parts = new GenericPart[currentAirship.GetShipWidth(), currentAirship.GetShipLength()];
        PartList = new List<GenericPart>();
        ColliderList = new List<BoxCollider>();
        if (shieldCollider != null)
        {
            currentAirship.DestroyCollider(shieldCollider);
            shieldCollider = null;
        }
    }

    public GenericPart GetPartFromIndex(Vector2Int index)
    {
        return Parts[index.x, index.y];
    }

    public List<WeaponPart> GetWeaponParts() => GetParts<WeaponPart>();
    public List<CommandPart> GetCommandParts() => GetParts<CommandPart>();
    public List<EnginePart> GetEngineParts() => GetParts<EnginePart>();
    public List<PowerPlantPart> GetPowerPlantParts() => GetParts<PowerPlantPart>();
    public List<ProtectionPart> GetProtectionParts() => GetParts<ProtectionPart>();
    public List<StoragePart> GetStorageParts() => GetParts<StoragePart>();
    public List<RiderBayPart> GetRiderBayParts() => GetParts<RiderBayPart>();

    public List<GenericPart> GetUtilityParts()
    {
        return PartList == null ? new List<GenericPart>() : PartList.FindAll(p => p.PartType == PartTypes.Utility);
    }

    private List<T> GetParts<T>() where T : GenericPart
    {
        return PartList == null ? new List<T>() : PartList.OfType<T>().ToList();
    }

    /// <summary>
    /// Weapons fire and reload (reload slowed by the ship's crew ratio), bays run their fighters,
    /// self-repairing parts heal, and the ship's total integrity is passed on.
    /// </summary>
    public void UpdateAllPart(float deltaTime = 0f)
    {
        float reloadDeltaTime = deltaTime * currentAirship.ResourceSystem.ReloadWeaponSpeedRatio();
        int integrity = 0;
        foreach (var part in PartList)
        {
            switch (part)
            {
                case WeaponPart weaponPart:
                    weaponPart.UpdateWeapon(deltaTime, reloadDeltaTime);
                    break;
                case RiderBayPart riderBayPart:
                    riderBayPart.UpdateRiderBay(deltaTime);
                    break;
                case PowerPlantPart powerPlantPart:
                    powerPlantPart.RegenerateIntegrity();
                    break;
                case StoragePart storagePart:
                    storagePart.RegenerateIntegrity();
                    break;
                case ProtectionPart protectionPart:
                    protectionPart.RegenerateIntegrity();
                    break;
            }
            integrity += part.CurrentIntegrity;
        }

        currentAirship.ResourceSystem.SetAllPartIntegrity(integrity);
    }

    /// <summary>
    /// Stats are worked out again first, so officers' skills count, then every part is whole.
    /// </summary>
    public void ResetAllParts()
    {
        foreach (var part in PartList)
        {
            part.CalculateAllModification();
            part.ResetPart();
        }

        currentAirship.ResourceSystem.SetMaxPartIntegrity(PartList.Sum(p => p.FinalIntegrity));
    }

    public void RepairAllParts()
    {
        foreach (var part in PartList)
        {
            part.RepairPart(part.FinalIntegrity);
        }
    }

    /// <summary>
    /// As a fraction of each part's full integrity, or as the same value for every part capped at
    /// its full integrity.
    /// </summary>
    public void SetAllPartIntegrity(float value, bool isPercentage)
    {
        foreach (var part in PartList)
        {
            int integrity = isPercentage ? (int)(part.FinalIntegrity * value) : (int)value;
            part.CurrentIntegrity = Mathf.Clamp(integrity, 0, part.FinalIntegrity);
        }
    }

    /// <summary>
    /// Saved integrities are keyed by part UUID; parts not in the save keep theirs.
    /// </summary>
    public void SetPartIntegrity(Dictionary<string, string> partsIntegrity)
    {
        foreach (var part in PartList)
        {
            if (partsIntegrity.TryGetValue(part.UUID.ToString(), out string value) && int.TryParse(value, out int integrity))
            {
                part.CurrentIntegrity = integrity;
            }
        }
    }

    public void SetAllPartsEnableTargeting(bool enable)
    {
        foreach (var part in PartList)
        {
            part.SetTargetAble(enable);
        }
    }

    public void SetDeployAllRiderBay(bool deploy)
    {
        isRiderBayDeploy = deploy;
        foreach (var riderBay in GetRiderBayParts())
        {
            riderBay.IsDeploy = deploy;
        }
    }

    public bool IsRiderBayDeploy()
    {
        return isRiderBayDeploy;
    }

    public void FullFillAllRiderBay()
    {
        foreach (var riderBay in GetRiderBayParts())
        {
            riderBay.FullfillFighters();
        }
    }

    public List<PartSaveData> GetPartSaveData()
    {
        return PartList.Select(part => new PartSaveData
        {
            UUID = part.UUID,
            PosX = part.PosX,
            PosY = part.PosY,
            Type = part.PartType,
            PartID = part.ID,
            Orientation = part.Orientation
        }).ToList();
    }

    /// <summary>
    /// Hands the officers out again from scratch, each to the first command part that takes its
    /// type.
    /// </summary>
    public void AssignOfficersToCommand(List<BaseOfficer> officers)
    {
        foreach (var commandPart in GetCommandParts())
        {
            commandPart.RemoveAllOfficer();
        }

        foreach (var officer in officers)
        {
            AssignOfficerToCommand(officer);
        }
    }

    public bool AssignOfficerToCommand(BaseOfficer officer)
    {
        foreach (var commandPart in GetCommandParts())
        {
            if (commandPart.AddOfficer(officer))
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveOfficerFromCommand(string uuid)
    {
        foreach (var commandPart in GetCommandParts())
        {
            if (commandPart.RemoveOfficer(uuid))
            {
                return;
            }
        }
    }
}
