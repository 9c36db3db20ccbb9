/*
 * Fills a hover tooltip that describes a tradeable ship from stored data rather than from a live
 * ship. DisplayDetail first measures the hull and counts usable grid cells. It then loads the
 * saved part layout for the ship id and sums mass, integrity, propulsion, weapon potency and cargo
 * from each part's data before writing the texts. SetupPriceDetail forwards the price details to
 * the price tag, and SetRenderPanel shows or hides the tooltip and the price tag.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ShipTradingHoverDetailPanel : MonoBehaviour
{
    [Header("Header")]
    [SerializeField]
    private TextMeshProUGUI classText;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [Header("Summary")]
    [SerializeField]
    private TextMeshProUGUI airframeText;
    [SerializeField]
    private TextMeshProUGUI descriptionText;
    [SerializeField]
    private TextMeshProUGUI lengthBeamHeightText;
    [SerializeField] 
    private TextMeshProUGUI totalGridText;

    [Header("Performance")]
    [SerializeField]
    private TextMeshProUGUI travelSpeedText;
    [SerializeField]
    private TextMeshProUGUI battleSpeedText;
    [SerializeField]
    private TextMeshProUGUI integrityText;
    [SerializeField]
    private TextMeshProUGUI potencyText;

    [SerializeField]
    private DelayedTooltip tooltip;
    [SerializeField]
    private TradingItemPriceTagRow priceTag;

    /// <summary>
    /// These fields cache the data and measurements from the last DisplayDetail call;
    /// CalculateShipDimenstionAndGridCount fills the grid count and sizes.
    /// </summary>
    private ShipData currentShipData;
    private int currentGridCount;
    private float shipBeam;
    private float shipLength;
    private float shipHeight;

    public void DisplayDetail(int shipID, ShipData shipdataIn)
    {
        currentShipData = shipdataIn;
        
        CalculateShipDimenstionAndGridCount();

        // The class enum name, with underscores turned into spaces, is used as the localization
        // key; for example, "A_B" looks up "A B".
        string shipClass = AirframesManager.Inst.GetAirframeclassByID(currentShipData.FrameId).ToString().Replace('_',' ');
        classText.text = LocalizationManager.Inst.GetLocalizedValue(shipClass);
        nameText.text = LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName());

        // Parts come from the layout stored for shipID, while base mass and cargo come from the
        // airframe.
        List<GameData.ShipParts.PartSaveData> partDataList = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipID);

        int propulsion = 0;
        int shipmass = AirframesManager.Inst.GetMassByID(currentShipData.FrameId);
        int integrity = 0; 
        float potency = 0; 
        int commandslot = 0;
        int cargoslot = AirframesManager.Inst.GetCargoByID(currentShipData.FrameId);

        Dictionary<string, GameData.Item.ItemRarities> installedWeaponData = new Dictionary<string, GameData.Item.ItemRarities>();

        foreach (GameData.ShipParts.PartSaveData part in partDataList)
        {
            BasePartData data = PartManager.Inst.GetPartData(part.Type, part.PartID);

            shipmass += GameItemManager.Inst.GetWeightByID(data.Id);
            integrity += data.Integrity;

            switch (part.Type)
            {
                case PartTypes.Command:
                    commandslot += (data as CommandPartData).OfficerType.Count;
                    break;

                case PartTypes.Engine:
                    propulsion += (data as EnginePartData).Propulsion;
                    break;

                case PartTypes.Weapon:
                    potency += CalculateWeaponPotency(data as WeaponPartData);
                    // One rarity entry is kept per distinct weapon id; repeated weapons are
                    // skipped so that Add does not throw on a duplicate key.
                    if(!installedWeaponData.ContainsKey(data.Id))
                    {
                        GameData.Item.ItemRarities rarity = GameItemManager.Inst.GetRarityByID(data.Id);
                        installedWeaponData.Add(data.Id, rarity);
                    }

                    break;

                case PartTypes.Storage:
                    cargoslot += (data as StoragePartData).CargoSpace;
                    break;
            }
        }

        // Propulsion 8000, a fixedDeltaTime of 0.02 and a mass of 1000 give (10000 − 160) / 1000 =
        // 9.84 m/s, which the 3.6 factor turns into 35.42 km/h.
        float travelSpeed_ms = ((float)propulsion / 0.8f - Time.fixedDeltaTime* propulsion) / shipmass;
        float travelSpeed_kmh = travelSpeed_ms * 3.6f;

        airframeText.text = LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(currentShipData.FrameId));
        // The description is prefixed with eight spaces.
        descriptionText.text =  "        " + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetDescriptionByID(currentShipData.FrameId));
        lengthBeamHeightText.text = shipLength.ToString("F2")+ LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "/"+ shipBeam.ToString("F2")+ LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "/" + shipHeight.ToString("F2")+ LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
        totalGridText.text = currentGridCount.ToString();

        travelSpeedText.text = travelSpeed_kmh.ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour");
        // Battle speed shows the same value as travel speed.
        battleSpeedText.text = travelSpeed_kmh.ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour");
        integrityText.text = integrity.ToString();
        potencyText.text = potency.ToString();
    }

    public void SetupPriceDetail(TradingItemButtonMode tradingMode, float offsetPrice, int price, bool isAvailable)
    {
        priceTag.SetupDetail(tradingMode, offsetPrice, price, isAvailable);
    }

    public void SetRenderPanel(bool active, bool showPriceTag = false)
    {
        priceTag.gameObject.SetActive(showPriceTag);
        tooltip.SetRender(active);
    }

    private float CalculateWeaponPotency(WeaponPartData data)
    {
        // Fire rate per second is projectiles per shot times shots per volley, divided by the full
        // cycle. For example, 3 shots 0.2 s apart, 1.4 s between volleys and 2 projectiles per
        // shot give 6 / 2.0 = 3.
        float timeFiringBurst = (data.Shotpervolley * data.Cooldownbetweenshot);
        float volleyCycleTime = data.Cooldownbetweenvolley + timeFiringBurst;
        float runningDamage = (data.Projectilepershot * data.Shotpervolley) / volleyCycleTime;
        float potency = 0f;

        // Blast weapons add area damage: damage × √(πr²/2)/2, scaled by (1 + falloff)/2. For
        // example, damage 100, radius 2 and falloff 0.5 give 100 + 125.3 × 0.75 ≈ 194 per
        // projectile.
        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) > 0f)
        {
            float factor = 3.1415926f * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId);
            float areaDamage = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * (Mathf.Sqrt(factor / 2f) / 2f);
            float newAreaFactor = Mathf.Lerp(1f, ProjectilesDataManager.Inst.GetFalloffFactorByID(data.ProjectileId), 0.5f);
            potency = (ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) + (areaDamage * newAreaFactor)) * runningDamage;
        }
        else
        {
            potency = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * runningDamage;
        }

        return potency;
    }

    private void CalculateShipDimenstionAndGridCount()
    {
        // Only grid cells with a value above zero are counted, row by row; with no grid data the
        // count stays 0.
        currentGridCount = 0;
        ShipGridData gridData = ShipGridData.LoadShipGridData(currentShipData.FrameId);
        if (gridData != null)
        {
            int[] availableGrids = new int[] { };
            
            for (int i = 0; i < gridData.PartGrid.Length; i++)
            {
                availableGrids = System.Array.FindAll<int>(gridData.PartGrid[i], typ => typ > 0);
                currentGridCount += availableGrids.Length;
            }
        }

        // Length, height and beam are the z, y and x sizes of the combined mesh bounds of the
        // airship prefab used by this frame.
        Bounds bound = ModelHelper.RecursiveMeshBB(AirshipManager.Inst.GetAirshipByPrefabsId(AirframesManager.Inst.GetPrefabsidByID(currentShipData.FrameId)).gameObject);
        shipLength = bound.size.z;
        shipHeight = bound.size.y;
        shipBeam = bound.size.x;
    }
}
