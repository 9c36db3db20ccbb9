/*
 * Fills a ship hover panel with the ship's status, location, name, class and computed summary and
 * performance figures. DisplayDetail has two branches that do the same work from different
 * sources. For the player's own ships, index is a position in the player's airship lists, which
 * also supply transfer state, active ship and cargo. For NPC ships, index is a ship id looked up
 * in the NPC data managers. Both branches sum mass, integrity, officer slots, engine thrust and
 * weapon potency over the ship's part layout, then turn thrust and mass into a speed.
 * SetupPriceDetail and SetRenderPanel pass visibility and price data on to the tooltip and the
 * price tag row.
 */
using System.Collections.Generic;
using GameData.Item;
using PlayerData;
using Inventory = PlayerData.Inventory;
using TMPro;
using UnityEngine;

public class ShipHoverDetailPanel : MonoBehaviour
{
    [SerializeField, Header("Header")]
    private TextMeshProUGUI statusText;
    [SerializeField]
    private TextMeshProUGUI locationText;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI classText;

    [SerializeField, Header("Summary")]
    private TextMeshProUGUI airframeText;
    [SerializeField]
    private TextMeshProUGUI officerText;
    [SerializeField]
    private TextMeshProUGUI cargoText;

    [SerializeField, Header("Performance")]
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
    /// The same index is read differently by branch: when isNPC is false it indexes
    /// AllShipDetailData, AllShipsData, GetShipPart and is compared with Profile.ActiveShip; when
    /// true it is a ship id passed to AirshipManager, ShipPartLayoutDataManager and
    /// OfficerSaveNPCDataManager.
    /// </summary>
    public void DisplayDetail(int index, bool isNPC)
    {
        if (!isNPC)
        {
            var shipDetailDataList = PlayerManager.Inst.Airship.AllShipDetailData();
            var shipDetailData = shipDetailDataList[index];

            // A positive TimeTransferred marks the ship as being sent elsewhere, so the location
            // line shows the destination ToLocation instead of the current Location.
            if (shipDetailData.TimeTransferred > 0L)
            {
                statusText.text = $"<style=\"skyblue\">{LocalizationManager.Inst.GetLocalizedValue("ship_status_sending_to")}</style>";
                locationText.text = $"<style=gray2>{LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(shipDetailData.ToLocation.LocationId))}</style>";
            }
            else
            {
                // A ship that is not in transit shows as carrying the commander only when it is
                // the profile's active ship; otherwise it shows as standby.
                if (PlayerManager.Inst.Profile.ActiveShip == index)
                {
                    statusText.text = $"<style=\"skyblue\">{LocalizationManager.Inst.GetLocalizedValue("ship_status_commanderisaboard")}</style>";
                }
                else
                {
                    statusText.text = $"<style=\"lawngreen\">{LocalizationManager.Inst.GetLocalizedValue("ship_status_standby")}</style>";
                }
                locationText.text = $"<style=gray2>{LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(shipDetailData.Location.LocationId))}</style>";
            }
            // The localization key is "ship_class_" followed by the airframe class name, with any
            // spaces turned into underscores.
            classText.text = $"<style=gray2>{LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId).ToString().Replace(' ', '_'))}</style>";
            nameText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(PlayerManager.Inst.Airship.AllShipsData()[index].GetShipName())}</style>";

            var allShipPartData = PlayerManager.Inst.Airship.GetShipPart(index);
            // Mass starts at the bare airframe mass and each part's item weight is added in the
            // loop below; thrust is summed from engines only.
            long thrust = 0;
            int mass = AirframesManager.Inst.GetMassByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId);
            int integrity = 0;
            float potency = 0;
            int maxOfficerCount = 0;
            // Holds one rarity per distinct weapon id; the ContainsKey check keeps Dictionary.Add
            // from throwing when a ship carries the same weapon more than once.
            var rarities = new Dictionary<string, ItemRarities>();

            foreach (var data in allShipPartData)
            {
                var partData = PartManager.Inst.GetPartData(data.Type, data.PartID);

                mass += GameItemManager.Inst.GetWeightByID(partData.Id);
                integrity += partData.Integrity;

                // Every part adds weight and integrity, but only command, engine and weapon parts
                // add anything else here; cargo capacity for player ships comes from
                // GetCargoItemsCount instead.
                switch (data.Type)
                {
                    case PartTypes.Command:
                        // Each entry in a command part's OfficerType list counts as one officer
                        // seat.
                        maxOfficerCount += ((CommandPartData)partData).OfficerType.Count;
                        break;
                    case PartTypes.Engine:
                        thrust += ((EnginePartData)partData).Propulsion;
                        break;
                    case PartTypes.Weapon:
                        potency += CalculateWeaponPotency((WeaponPartData)partData);
                        if (!rarities.ContainsKey(partData.Id))
                        {
                            var rarity = GameItemManager.Inst.GetRarityByID(partData.Id);
                            rarities.Add(partData.Id, rarity);
                        }
                        break;
                }
            }

            // Thrust efficiency is applied as a percentage, and the cast drops the fraction: 1000
            // propulsion at efficiency 80 gives 800.
            thrust = (long)(thrust * AirframesManager.Inst.GetThrustEfficiencyByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId) / 100f);
            // With thrust 800, fixedDeltaTime 0.02 and mass 400: 800 / 0.8 = 1000, minus 16 = 984,
            // divided by 400 = 2.46, times 3.6 = 8.856, shown as "8.86".
            var travelSpeed = ((thrust / 0.8f - Time.fixedDeltaTime * thrust) / mass) * 3.6f;

            var officerInThisShip = PlayerManager.Inst.Officers.GetOfficerInLocation(Inventory.LOCATION_TYPES.Ship, index);
            // No officer list for this ship is counted as zero officers.
            int currentOfficerCount = officerInThisShip?.Count ?? 0;
            // Returns the number of cargo items in use and gives the ship's total cargo space
            // through the out parameter.
            int currentCargoCount = index.GetCargoItemsCount(out int cargoMaxSpace);

            airframeText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId))}</style>";
            officerText.text = $"<style=palegold2>{currentOfficerCount.ToString()}/{maxOfficerCount.ToString()}</style>";
            cargoText.text = $"<style=palegold2>{currentCargoCount.ToString()}/{cargoMaxSpace.ToString()}</style>";
            travelSpeedText.text = $"<style=palegold2>{travelSpeed.ToString("F2")} {LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour")}</style>";
            // Battle speed shows the same value as travel speed.
            battleSpeedText.text = $"<style=palegold2>{travelSpeed.ToString("F2")} {LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour")}</style>";
            integrityText.text = $"<style=palegold2>{integrity.ToString()}</style>";
            potencyText.text = $"<style=palegold2>{potency.ToString()}</style>";

        }
        else
        {
            var shipData = AirshipManager.Inst.GetShipDataByShipId(index);

            // NPC ships show no status or location, so both lines are cleared so that text left
            // from a player ship does not remain.
            statusText.text = "";
            locationText.text = "";
            classText.text = $"<style=gray2>{LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId).ToString().Replace(' ', '_'))}</style>";
            nameText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName())}</style>";


            var allShipPartData = ShipPartLayoutDataManager.Inst.GetShipPartLayout(index);
            long thrust = 0;
            int mass = AirframesManager.Inst.GetMassByID(shipData.FrameId);
            int integrity = 0;
            float potency = 0;
            int maxOfficerCount = 0;
            var rarities = new Dictionary<string, ItemRarities>();
            // NPC cargo capacity starts at the airframe's cargo value, and storage and protection
            // parts each add their CargoSpace in the loop.
            int cargoMaxSpace  = AirframesManager.Inst.GetCargoByID(shipData.FrameId);
            foreach (var data in allShipPartData)
            {
                var partData = PartManager.Inst.GetPartData(data.Type, data.PartID);

                mass += GameItemManager.Inst.GetWeightByID(partData.Id);
                integrity += partData.Integrity;

                switch (data.Type)
                {
                    case PartTypes.Command:
                        maxOfficerCount += ((CommandPartData)partData).OfficerType.Count;
                        break;
                    case PartTypes.Engine:
                        thrust += ((EnginePartData)partData).Propulsion;
                        break;
                    case PartTypes.Weapon:
                        potency += CalculateWeaponPotency((WeaponPartData)partData);
                        if (!rarities.ContainsKey(partData.Id))
                        {
                            var rarity = GameItemManager.Inst.GetRarityByID(partData.Id);
                            rarities.Add(partData.Id, rarity);
                        }
                        break;
                    case PartTypes.Storage:
                        cargoMaxSpace += ((StoragePartData)partData).CargoSpace;
                        break;
                    case PartTypes.Protection:
                        cargoMaxSpace += ((ProtectionPartData)partData).CargoSpace;
                        break;
                }
            }

            thrust = (long)(thrust * AirframesManager.Inst.GetThrustEfficiencyByID(shipData.FrameId) / 100f);
            var travelSpeed = ((thrust / 0.8f - Time.fixedDeltaTime * thrust) / mass) * 3.6f;

            var officerInThisShip = OfficerSaveNPCDataManager.Inst.GetOfficerSaveDataList(index);
            int currentOfficerCount = officerInThisShip?.Count ?? 0;
            // No cargo contents are read for NPC ships, so the cargo line always shows 0 used.
            int currentCargoCount = 0;
            
            airframeText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(shipData.FrameId))}</style>";
            officerText.text = $"<style=palegold2>{currentOfficerCount.ToString()}/{maxOfficerCount.ToString()}</style>";
            cargoText.text = $"<style=palegold2>{currentCargoCount.ToString()}/{cargoMaxSpace.ToString()}</style>";
            // The unit here is a literal "Km/h", not the localized unit used in the player branch.
            travelSpeedText.text = $"<style=palegold2>{travelSpeed .ToString("F2")} Km/h</style>";
            battleSpeedText.text = $"<style=palegold2>{travelSpeed.ToString("F2")} Km/h</style>";
            integrityText.text = $"<style=palegold2>{integrity.ToString()}</style>";
            potencyText.text = $"<style=palegold2>{potency.ToString()}</style>";
        }
    }

    public void SetupPriceDetail(TradingItemButtonMode tradingMode, float offsetPrice, int price, bool isAvailable)
    {
        priceTag.SetupDetail(tradingMode, offsetPrice, price, isAvailable);
    }

    /// <summary>
    /// The price tag's visibility depends only on showPriceTag, so it can be hidden while the
    /// tooltip is shown.
    /// </summary>
    public void SetRenderPanel(bool active, bool showPriceTag = false)
    {
        priceTag.gameObject.SetActive(showPriceTag);
        tooltip.SetRender(active);
    }

    /// <summary>
    /// Estimates damage per second from volley timing. With 3 shots per volley, 0.2 s between
    /// shots, a 1.4 s volley cooldown and 2 projectiles per shot: cycle 0.6, total 2.0, so 2 × 3 /
    /// 2 = 3 projectiles per second.
    /// </summary>
    private float CalculateWeaponPotency(WeaponPartData data)
    {
        float cycleTime = data.Shotpervolley * data.Cooldownbetweenshot;
        float totalCycleTime = data.Cooldownbetweenvolley + cycleTime;
        float shotsPerSecond = data.Projectilepershot * data.Shotpervolley / totalCycleTime;

        float potency = 0f;
        // Projectiles with a blast radius get extra splash damage. With radius 2: area = π × 4 ≈
        // 12.57, and sqrt(12.57 / 2) / 2 ≈ 1.25, so the splash adds about 1.25 × base damage
        // before falloff.
        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) > 0)
        {
            float area = Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId);
            float secondaryDamage = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * (Mathf.Sqrt(area / 2f) / 2f);

            // The falloff is taken halfway between 1 and the projectile's factor: a factor of 0.4
            // gives 0.7.
            float falloffFactor = Mathf.Lerp(1f, ProjectilesDataManager.Inst.GetFalloffFactorByID(data.ProjectileId), 0.5f);
            potency = (ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) + (secondaryDamage * falloffFactor)) * shotsPerSecond;
        }
        else
        {
            // Without a blast radius, potency is base damage times projectiles per second.
            potency = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * shotsPerSecond;
        }
        return potency;
    }
}
