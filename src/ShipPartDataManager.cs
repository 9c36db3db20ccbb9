/*
 * Loads one database per PartTypes value, named "shippart:<type>", and lists part IDs for a type
 * from the table of the same name in that database. Awake caches each database name in an array,
 * so GetRefName can look it up by the enum's integer value instead of building the string. When
 * the serialized isRunVerify flag is set, Start goes through the part IDs of eight part types. For
 * each part it fetches the grid sprite and compares the texture size with the part's grid
 * footprint at 40 pixels per cell.
 */
using System.Linq;
using UnityEngine;

public class ShipPartDataManager : MonoBehaviour
{
    //Static Instance
    public static ShipPartDataManager Inst;

    private readonly string refNamePrefix = "shippart";

    //Optimization section - cache refName
    private string[] cacheRefName;

    [SerializeField]
    private bool isRunVerify = false;

    private void Awake()
    {
        Inst = this;

        //Optimization section
        var partTypeList =
            System.Enum.GetValues(typeof(PartTypes)).Cast<PartTypes>().ToList();

        int loop = 0;
        // Slots are filled in GetValues order, but GetRefName indexes by (int)type. The two agree
        // only while PartTypes values run 0, 1, 2 and so on without gaps; a member valued 10 in a
        // five-member enum would index past the array.
        cacheRefName = new string[partTypeList.Count];
        foreach (var partType in partTypeList)
        {
            cacheRefName[loop] = refNamePrefix + ":" + partType;
            // GetRefName reads the slot written just above, so that write must come before this
            // call.
            GameDataCenter.Inst.Load(GetRefName(partType));
            loop++;
        }
    }

    private void Start()
    {
        // isRunVerify is set in the Inspector and is false by default, so the check runs only when
        // it is turned on.
        if (isRunVerify)
        {
            VerifyPartSprite();
        }
    }

    private void VerifyPartSprite()
    {
        var verifyTypes = new System.Collections.Generic.List<PartTypes>();
        verifyTypes.Add(PartTypes.PowerPlant);
        verifyTypes.Add(PartTypes.Command);
        verifyTypes.Add(PartTypes.Engine);
        verifyTypes.Add(PartTypes.Protection);
        verifyTypes.Add(PartTypes.Utility);
        verifyTypes.Add(PartTypes.Storage);
        verifyTypes.Add(PartTypes.Weapon);
        verifyTypes.Add(PartTypes.RiderBay);

        foreach (var partType in verifyTypes)
        {
            var partIDs = GetAllPartId(partType);
            foreach (var id in partIDs)
            {
                // Each ID is resolved through PartManager, GameItemManager and IconSpriteManager,
                // so those instances must already exist by Start.
                var partData = PartManager.Inst.GetPartData(id);
                var spriteName = GameItemManager.Inst.GetSpriteByID(partData.Id);
                var sprite = IconSpriteManager.Inst.GetPartGrid(partData.PartType, spriteName);
                if (sprite != null)
                {
                    var textureRect = sprite.textureRect;
                    // A part with SizeX 2 allows a sprite up to 80 pixels wide. The condition is
                    // true when either texture dimension exceeds the part's cell count times 40.
                    if (partData.SizeX * 40 < (int)textureRect.width || partData.SizeY * 40 < (int)textureRect.height)
                    {
                    }
                }
            }
        }
    }

    public string GetRefName(PartTypes type)
    {
        return cacheRefName[(int)type];
    }

    //---Non-Entry Get function---
    public System.Collections.Generic.ICollection<string> GetAllPartId(PartTypes type)
    {
        // Inside each part database, the table is named after the type itself; for example, Engine
        // parts are listed in a table named "Engine".
        return GameDataCenter.Inst.GetEntryList(GetRefName(type), type.ToString());
    }
}
