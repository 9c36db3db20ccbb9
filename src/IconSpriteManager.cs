/*
 * Central lookup for UI sprites: inspector-assigned IconSpriteGroup fields, grouped by use, are
 * reached through the static Inst set in Awake. Callers pass a category such as a part type, item
 * id, map location, floor size or quality, and each method picks the matching group and asks it
 * for a sprite by name or by index. Several lookups build the name first by adding a fixed prefix
 * or by reading data from other managers (items, parts, officers, airships, ports). Inst is only
 * assigned in Awake, so calls made through it before this component wakes find it null.
 */
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AbstractLocationPoint;
using GameData.Item;
using static IconSpriteManager;

public class IconSpriteManager : MonoBehaviour
{

    public const string PREFIX = "T_IconSprite";
    /// <summary>
    /// Prefix for action icon names inside mapIconSprites; GetActionIconByName adds it in front of
    /// the caller's name.
    /// </summary>
    private const string ACTION_PREFIX_NAME = "ActionIcon_";
    /// <summary>
    /// GetMapIcon puts this in front of the marker icon of battle, trade and conversation
    /// encounters.
    /// </summary>
    private const string BATTLE_PREFIX_NAME = "Battle_";
    /// <summary>
    /// GetMapIcon puts this in front of the marker icon of every other encounter, including the
    /// fixed "Spectacle" icon.
    /// </summary>
    private const string HARVEST_PREFIX_NAME = "EncounterIcon_";


    /// <summary>
    /// Set by Awake; if more than one instance wakes, the last one to do so replaces the earlier
    /// value.
    /// </summary>
    public static IconSpriteManager Inst;

    [Header("Icon Sprites")]
    [SerializeField]
    private IconSpriteGroup weaponIconSprites;
    [SerializeField]
    private IconSpriteGroup powerPlantIconSprites;
    [SerializeField]
    private IconSpriteGroup storageIconSprites;
    [SerializeField]
    private IconSpriteGroup commandIconSprites;
    [SerializeField]
    private IconSpriteGroup engineIconSprites;
    [SerializeField]
    private IconSpriteGroup protectionIconSprites;
    [SerializeField]
    private IconSpriteGroup utilitiesIconSprites;
    [SerializeField]
    private IconSpriteGroup riderBayIconSprites;

    [Header("Ship Grid Sprites")]
    [SerializeField]
    private IconSpriteGroup weaponGridSprites;
    [SerializeField]
    private IconSpriteGroup powerPlantGridSprites;
    [SerializeField]
    private IconSpriteGroup storageGridSprites;
    [SerializeField]
    private IconSpriteGroup commandGridSprites;
    [SerializeField]
    private IconSpriteGroup engineGridSprites;
    [SerializeField]
    private IconSpriteGroup protectionGridSprites;
    [SerializeField]
    private IconSpriteGroup utilitiesGridSprites;
    [SerializeField]
    private IconSpriteGroup riderBayGridSprites;
    [SerializeField]
    private IconSpriteGroup gridIconSprites;

    [Header("Floor Sprites")]
    [SerializeField]
    private IconSpriteGroup floorSprites1x1;
    [SerializeField]
    private IconSpriteGroup floorSprites1x2;
    [SerializeField]
    private IconSpriteGroup floorSprites1x3;
    [SerializeField]
    private IconSpriteGroup floorSprites1x4;
    [SerializeField]
    private IconSpriteGroup floorSprites2x2;
    [SerializeField]
    private IconSpriteGroup floorSprites2x3;
    [SerializeField]
    private IconSpriteGroup floorSprites2x4;
    [SerializeField]
    private IconSpriteGroup floorSprites3x3;
    [SerializeField]
    private IconSpriteGroup floorSprites3x4;
    [SerializeField]
    private IconSpriteGroup floorSprites4x4;

    [Header("Item Sprites")]
    [SerializeField]
    private IconSpriteGroup itemIconSprites;
    [SerializeField]
    private IconSpriteGroup itemQualitySprites;

    [Header("Map Sprites")]
    [SerializeField]
    private IconSpriteGroup mapIconSprites;

    [Header("Floating Text Sprites")]
    [SerializeField]
    private IconSpriteGroup floatingTextGenericSprites;
    [SerializeField]
    private IconSpriteGroup floatingTextPerformanceSprites;

    [Header("Misc Sprites")]
    [SerializeField]
    private IconSpriteGroup notificationSprites;

    [SerializeField]
    private IconSpriteGroup emblemSprites;

    [SerializeField]
    private IconSpriteGroup dlcSprites;

    private void Awake()
    {
        // Registers this component as the shared instance, so lookups through Inst need Awake to
        // have run.
        Inst = this;
    }

    /// <summary>
    /// Chooses one of the eight icon groups by part type and looks the name up in it; a type with
    /// no case here returns null without touching any group.
    /// </summary>
    public Sprite GetPartIcon(PartTypes type, string name)
    {
        switch (type)
        {
            case PartTypes.Command:
                return commandIconSprites.GetSpriteByName(name);
            case PartTypes.Engine:
                return engineIconSprites.GetSpriteByName(name);
            case PartTypes.Storage:
                return storageIconSprites.GetSpriteByName(name);
            case PartTypes.PowerPlant:
                return powerPlantIconSprites.GetSpriteByName(name);
            case PartTypes.Protection:
                return protectionIconSprites.GetSpriteByName(name);
            case PartTypes.Weapon:
                return weaponIconSprites.GetSpriteByName(name);
            case PartTypes.Utility:
                return utilitiesIconSprites.GetSpriteByName(name);
            case PartTypes.RiderBay:
                return riderBayIconSprites.GetSpriteByName(name);
            default:
                return null;
        }
    }

    /// <summary>
    /// Same dispatch as GetPartIcon, but over the grid sprite groups, so a part can use the same
    /// name in both sets of groups.
    /// </summary>
    public Sprite GetPartGrid(PartTypes type, string name)
    {
        switch (type)
        {
            case PartTypes.Command:
                return commandGridSprites.GetSpriteByName(name);
            case PartTypes.Engine:
                return engineGridSprites.GetSpriteByName(name);
            case PartTypes.Storage:
                return storageGridSprites.GetSpriteByName(name);
            case PartTypes.PowerPlant:
                return powerPlantGridSprites.GetSpriteByName(name);
            case PartTypes.Protection:
                return protectionGridSprites.GetSpriteByName(name);
            case PartTypes.Weapon:
                return weaponGridSprites.GetSpriteByName(name);
            case PartTypes.Utility:
                return utilitiesGridSprites.GetSpriteByName(name);
            case PartTypes.RiderBay:
                return riderBayGridSprites.GetSpriteByName(name);
            default:
                return null;
        }
    }

    /// <summary>
    /// The type argument is not read: all items share itemIconSprites, so item sprite names must be
    /// unique across item types.
    /// </summary>
    public Sprite GetItemIcon(ItemTypes type, string name)
    {
        return itemIconSprites.GetSpriteByName(name);
    }

    /// <summary>
    /// Resolves an item id to its sprite by reading the item's type from GameItemManager and then
    /// branching on it. Item types not listed in the switch leave sprite null. The returned item
    /// data is used with no null check, so itemId must be one GameItemManager knows.
    /// </summary>
    public Sprite GetSpriteFromItemId(string itemId)
    {

        Sprite sprite = null;
        ItemData itemData = GameItemManager.Inst.GetItemData(itemId);
        switch (itemData.Type)
        {
            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.ShipPart:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
                // Ship parts share the case list with plain items, but their icon lives in the
                // part groups, so the part type is taken from PartManager for the same id.
                if (itemData.Type == ItemTypes.ShipPart)
                {
                    BasePartData b = PartManager.Inst.GetPartData(itemId);

                    sprite = Inst.GetPartIcon(b.PartType, itemData.Sprite);
                }
                else
                {
                    sprite = Inst.GetItemIcon(itemData.Type, itemData.Sprite);
                }
                break;
            case ItemTypes.Officer:
                // The text after "Tofficer_" is parsed as a list index, e.g. "Tofficer_3" gives
                // officersDataList[3]; a non-numeric rest makes int.Parse throw, and an index
                // outside the list throws as well.
                string id = itemId.Substring("Tofficer_".Length);
                OfficersData officerData = OfficerDataManager.Inst.officersDataList[int.Parse(id)];
                sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);
                break;
            case ItemTypes.Airframe:
                // Airframe ids may start with any one of three prefixes, and each is stripped to
                // leave the numeric ship id, e.g. "Captured_12" gives 12.
                string frameId = "";
                if (itemId.StartsWith("Tship_"))
                {
                    frameId = itemId.Substring("Tship_".Length);
                }
                else if (itemId.StartsWith("Captured_"))
                {
                    frameId = itemId.Substring("Captured_".Length);
                }else if(itemId.StartsWith("Quest_"))
                {
                    frameId = itemId.Substring("Quest_".Length);
                }
                // If none of the three prefixes matched, frameId is still empty here and int.Parse
                // throws a FormatException.
                ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(frameId));
                sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
                break;
        }
        return sprite;
    }

    /// <summary>
    /// Maps a footprint of up to 4x4 cells to a floor sprite. Each non-square group holds two
    /// sprites: index 0 for stern (or orientation value 0) and index 1 for any other orientation. A
    /// rotated footprint reuses the group of its transpose with the indices swapped, e.g. 2x1 stern
    /// returns floorSprites1x2.sprites[1]. Square footprints ignore orientation.
    /// </summary>
    public Sprite GetFloorSprite(OrientationTypes orientation, int sizeX, int sizeY)
    {
        //(1x1)
        if (sizeX == 1 && sizeY == 1)
            return floorSprites1x1.sprites[0];

        // 1x1 has already returned, so this block only serves 1x2, 1x3 and 1x4; any other sizeY
        // falls through to the later checks.
        if (sizeX == 1)
        {
            if (sizeY == 2)
            {
                //(1x2) - stern
                if (orientation == 0|| orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x2.sprites[0];
                }
                else //(1x2) - bow
                {
                    return floorSprites1x2.sprites[1];
                }
            }

            if (sizeY == 3)
            {
                //(1x3) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x3.sprites[0];
                }
                else //(1x3) - bow
                {
                    return floorSprites1x3.sprites[1];
                }
            }

            if (sizeY == 4)
            {
                //(1x4) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x4.sprites[0];
                }
                else //(1x4) - bow
                {
                    return floorSprites1x4.sprites[1];
                }
            }

        }
        // No sizeY == 2 branch here, so a 2x2 footprint drops through to the square checks further
        // down.
        if (sizeX == 2)
        {
            if (sizeY == 1)
            {
                //(2x1) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x2.sprites[1];
                }
                else //(2x1) - bow
                {
                    return floorSprites1x2.sprites[0];
                }
            }

            if (sizeY == 3)
            {
                //(2x3) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites2x3.sprites[0];
                }
                else //(2x3) - bow
                {
                    return floorSprites2x3.sprites[1];
                }
            }

            if (sizeY == 4)
            {
                //(2x4) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites2x4.sprites[0];
                }
                else //(2x4) - bow
                {
                    return floorSprites2x4.sprites[1];
                }
            }
        }

        // Like the other sizeX blocks, a missing sizeY == 3 branch sends 3x3 on to the square
        // checks.
        if (sizeX == 3)
        {
            if (sizeY == 1)
            {
                //(3x1) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x3.sprites[1];
                }
                else //(3x1) - bow
                {
                    return floorSprites1x3.sprites[0];
                }
            }

            if (sizeY == 2)
            {
                //(3x2) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites2x3.sprites[1];
                }
                else //(3x2) - bow
                {
                    return floorSprites2x3.sprites[0];
                }
            }

            if (sizeY == 4)
            {
                //(3x4) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites3x4.sprites[0];
                }
                else //(3x4) - bow
                {
                    return floorSprites3x4.sprites[1];
                }
            }
        }

        if (sizeX == 4)
        {
            if (sizeY == 1)
            {
                //(4x1) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites1x4.sprites[1];
                }
                else //(4x1) - bow
                {
                    return floorSprites1x4.sprites[0];
                }
            }

            if (sizeY == 2)
            {
                //(4x2) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites2x4.sprites[1];
                }
                else //(4x2) - bow
                {
                    return floorSprites2x4.sprites[0];
                }
            }

            if (sizeY == 3)
            {
                //(4x3) - stern
                if (orientation == 0 || orientation == OrientationTypes.Stern)
                {
                    return floorSprites3x4.sprites[1];
                }
                else //(4x3) - bow
                {
                    return floorSprites3x4.sprites[0];
                }
            }
        }


        // Square sizes reach this point only because the sizeX blocks above have no branch for
        // equal sides.
        if(sizeX == 2 && sizeY == 2)
        {
            return floorSprites2x2.sprites[0];
        }

        if(sizeX == 3 && sizeY == 3)
        {
            return floorSprites3x3.sprites[0];
        }

        if (sizeX == 4 && sizeY == 4)
        {
            return floorSprites4x4.sprites[0];
        }

        // Any side outside 1 to 4 (including zero or negative sizes) ends here with null.
        return null;
    }

    /// <summary>
    /// Builds a sprite name from the location type, then looks it up in mapIconSprites. A null
    /// locationPoint keeps the UNKNOWN type and gets the "Unknown" icon, so the later cases can
    /// read locationPoint without a null check.
    /// </summary>
    public Sprite GetMapIcon(AbstractLocationPoint locationPoint)
    {
        string name = "";
        LocationType locationType = LocationType.UNKNOWN;

        if(locationPoint != null)
        {
            locationType = locationPoint.Type;
        }

        switch (locationType)
        {
            case LocationType.UNKNOWN:
                name = "Unknown";
                break;
            case LocationType.PORT:
                // Ports use the icon name stored in the port travel data, falling back to the
                // generic "Port" sprite when that data returns an empty string.
                name = PortsTravelDataManager.Inst.GetPortIconByID(locationPoint.BaseId);
                if(name == string.Empty)
                {
                    name = "Port";
                }
                break;
            case LocationType.SCRIPTED_ENCOUNTER:
            case LocationType.RANDOM_ENCOUNTER:
                // If the point is not an EncounterLocationPoint, the cast yields null and name
                // keeps its initial value.
                EncounterLocationPoint encounterLocationPoint = locationPoint as EncounterLocationPoint;
                if (encounterLocationPoint != null)
                {
                    // Flags are tested in order, so an encounter that combines BATTLE, TRADE or
                    // CONVERSATION with SPECTACLES gets the Battle_ marker, not the Spectacle one.
                    if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                        encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE) ||
                        encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.CONVERSATION))
                    {
                        name = BATTLE_PREFIX_NAME + encounterLocationPoint.EncounterData.Markericon;
                    }
                    else if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
                    {
                        name = HARVEST_PREFIX_NAME + "Spectacle";
                    }
                    else
                    {
                        name = HARVEST_PREFIX_NAME + encounterLocationPoint.EncounterData.Markericon;
                    }
                }
                break;
            case LocationType.RESOURCE:
                name = "Resource";
                break;
            case LocationType.ENVIRONMENT:
                name = "Environment";
                break;
            default:
                name = "Unknown";
                break;
        }

        return mapIconSprites.GetSpriteByName(name);
    }


    /// <summary>
    /// Same port icon lookup and "Port" fallback as the PORT case of GetMapIcon, but keyed by id,
    /// with no location point needed.
    /// </summary>
    public Sprite GetPortIconByID(int portId)
    {
        string name = PortsTravelDataManager.Inst.GetPortIconByID(portId);
        if (name == string.Empty)
        {
            name = "Port";
        }

        return mapIconSprites.GetSpriteByName(name);
    }

    public Sprite GetActionIconByName(string name)
    {
        // E.g. name "Dock" is looked up as "ActionIcon_Dock" in the map sprite group.
        return mapIconSprites.GetSpriteByName(ACTION_PREFIX_NAME + name);
    }

    public Sprite GetQuestGuideIcon(string iconId)
    {
        // The icon id is passed through unchanged, so quest guide icons share the map sprite group
        // and its names.
        return mapIconSprites.GetSpriteByName(iconId);
    }

    public Sprite GetFloatingTextGenericIcon(string name)
    {
        return floatingTextGenericSprites.GetSpriteByName(name);
    }

    public Sprite GetFloatingTextPerformanceIcon(string name)
    {
        return floatingTextPerformanceSprites.GetSpriteByName(name);
    }
    public Sprite GetNotiIcon(NotificationSpriteType type)
    {
        // The lookup name is "Notification_" plus the enum member's name, so renaming a member
        // also requires renaming its sprite.
        return notificationSprites.GetSpriteByName("Notification_" + type.ToString());
    }

    public Sprite GetItemQualitySprite(ItemQuality quality)
    {
        // The quality enum's integer value is the index, so the sprites in itemQualitySprites must
        // follow the enum's order.
        return itemQualitySprites.GetSpriteByIndex((int)quality);
    }

    #region Emblems

    /// <summary>
    /// Emblem ids are full sprite names here; GetEmblemIDList returns names with a prefix removed,
    /// so those cannot be passed here as they are.
    /// </summary>
    public Sprite GetEmblemIcon(string emblemID)
    {
        return emblemSprites.GetSpriteByName(emblemID);
    }

    public Texture GetEmblemTexture(string emblemID)
    {
        // Returns the emblem as a Texture from the same group and by the same name as
        // GetEmblemIcon.
        return emblemSprites.GetTextureByName(emblemID);
    }

    public string GetEmblemName(int index)
    {
        // Looks up the sprite name stored at a position in the emblem group, for callers that hold
        // an index.
        return emblemSprites.GetSpriteNameByIndex(index);
    }

    #endregion

    #region DLC

    public Sprite GetDLCSprite(string dlcID)
    {
        // DLC sprites are keyed directly by the DLC id, with no prefix added.
        return dlcSprites.GetSpriteByName(dlcID);
    }

    #endregion

    /// <summary>
    /// Removes as many leading characters as "Trait_Emblem_" has from each emblem sprite name,
    /// without checking that the name actually starts with it; e.g. "Trait_Emblem_Star" gives
    /// "Star". A name shorter than the prefix makes Remove throw.
    /// </summary>
    public List<string> GetEmblemIDList()
    {
        List<string> spriteNameList = new List<string>();
        foreach (string spriteName in emblemSprites.GetSpriteNames())
        {
            spriteNameList.Add(spriteName.Remove(0, "Trait_Emblem_".Length));
        }

        return spriteNameList;
    }

    /// <summary>
    /// Grid icons are stored in blocks of five per part width: index = (sizeX - 1) * 5 + (sizeY -
    /// 1), e.g. 2x3 gives 5 + 2 = 7. A sizeY above 5 runs into the next width's block.
    /// </summary>
    public Sprite GetGridIconByPartSize(int partSizeX, int partSizeY)
    {
        int r = 0;
        int c = 0;

        c = (partSizeX - 1) * 5;
        r = (partSizeY - 1);

        return gridIconSprites.GetSpriteByIndex(c + r);
    }
}
