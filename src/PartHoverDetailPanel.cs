/*
 * Fills a hover tooltip panel with the details of one inventory item, using either a ship-part
 * layout or a plain-item layout. SetLayoutToDisplayKeyItem chooses the layout (Start picks the
 * part layout). One of the DisplayPartDetail overloads or DisplayKeyItemDetail then fills it, and
 * SetRenderPanel shows or hides the tooltip along with its price tag. For ship parts every stat
 * row and tag is hidden first, then SetupPartStatsDetails switches on only the rows that apply to
 * the part's type, helped by SetupPower, SetupProjectile, the tag setters and the placement panel.
 * Part and item data come from the game's manager singletons, and all rich text is built in one
 * shared StringBuilder; the price and maximum integrity picked during a display call are kept in
 * fields for the later price and integrity calls.
 */
using GameData;
using GameData.Item;
using ShipEditor;
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Stateful MonoBehaviour whose fields are mostly scene references wired in the Inspector; most
/// toggles check activeSelf first, so SetActive is only called when the state actually changes.
/// </summary>
public class PartHoverDetailPanel : MonoBehaviour
{
   /// <summary>
   /// Tooltip whose rendering SetRenderPanel switches on and off, passing along an optional start
   /// callback.
   /// </summary>
   [Header("PartInfo")]
   [SerializeField] private DelayedTooltip tooltip;

   /// <summary>
   /// Header widgets used by both layouts; typeIcon and typeTitleText are written by
   /// SetupPartTypeTextAndIcons for parts and by DisplayKeyItemDetail for other items.
   /// </summary>
   [SerializeField, Header("Main")]
   private Image typeIcon;
   [SerializeField] private TextMeshProUGUI typeTitleText;
   [SerializeField] private TextMeshProUGUI partNameText;
   [SerializeField] private Image iconImage;
   [SerializeField] private TextMeshProUGUI integrityText;
   /// <summary>
   /// Parent of the main-status rows; SetupPartStatsDetails reactivates it on each part display,
   /// and the key-item layout hides it.
   /// </summary>
   [SerializeField] private GameObject mainStatusGrpR;

   /// <summary>
   /// The stack size group is shown only by DisplayKeyItemDetail for stackable item types, and both
   /// branches of SetLayoutToDisplayKeyItem hide it.
   /// </summary>
   [Header("Stack Size")]
   [SerializeField] private GameObject stackSizeGrp;
   [SerializeField] private TextMeshProUGUI stackSizeText;

   [Header("Quality & Condition")]
   [SerializeField] private RectTransform durabilityIconGrp;
   [SerializeField] private Image durabilityIconTemplate;
   [SerializeField] private Sprite durabilityPointSprite;
   [SerializeField] private Sprite durabilityEmptySprite;
   /// <summary>
   /// A text component rather than an image: display calls clear its text, and the UUID part
   /// display and the plain-item display set different font sizes, 20 and 30.
   /// </summary>
   [SerializeField] private TextMeshProUGUI qualityIcon;
   [SerializeField] private Image conditionIcon;
   [SerializeField] private Sprite pristineSprite;
   [SerializeField] private Sprite wornSprite;
   [SerializeField] private Sprite brokenSprite;

   [SerializeField, Header("Tags")]
   private GameObject tagRow;
   [SerializeField] private GameObject dampeningTag;
   [SerializeField] private GameObject denyPenTag;
   [SerializeField] private GameObject manaTag;
   [SerializeField] private GameObject explosiveTag;
   [SerializeField] private GameObject interceptorTag;
   [SerializeField] private GameObject piercingTag;

   /// <summary>
   /// Rows under this header and the ones below come in pairs of a row object and its value text. A
   /// row is made visible only by SetupPartStatsDetails when its value applies, and
   /// DisactiveMainStatusRows hides them all again.
   /// </summary>
   [SerializeField]
   [Header("Main status - Command")]
   private GameObject repairTeamRow;
   [SerializeField] private TextMeshProUGUI repairTeamText;

   /// <summary>
   /// One row per officer type; any number of them can be on at once, one for each entry in a
   /// command part's officer list.
   /// </summary>
   [SerializeField] private GameObject officerTypeRowVIP;
   [SerializeField] private GameObject officerTypeRowCaptain;
   [SerializeField] private GameObject officerTypeRowGunner;
   [SerializeField] private GameObject officerTypeRowNavigator;
   [SerializeField] private GameObject officerTypeRowEngineer;
   [SerializeField] private GameObject officerTypeRowQuartermaster;
   [SerializeField] private GameObject officerTypeRowNPC;

   [SerializeField] private GameObject manaWeaponDamageRow;
   [SerializeField] private TextMeshProUGUI manaWeaponDamageText;

   [SerializeField] private GameObject materialGenerationRow;
   [SerializeField] private TextMeshProUGUI materialGenerationText;

   [SerializeField] private GameObject fuelStorageRow;
   [SerializeField] private TextMeshProUGUI fuelStorageText;
   [SerializeField] private GameObject fuelGenerationRow;
   [SerializeField] private TextMeshProUGUI fuelGenerationText;

   [SerializeField] private GameObject boardingDamageRow;
   [SerializeField] private TextMeshProUGUI boardingDamageText;
   [SerializeField] private GameObject boardingRangeRow;
   [SerializeField] private TextMeshProUGUI boardingRangeText;

   [SerializeField] private GameObject passiveRepairRow;
   [SerializeField] private TextMeshProUGUI passiveRepairText;
   [SerializeField] private GameObject activeRepairRow;
   [SerializeField] private TextMeshProUGUI activeRepairText;

   [SerializeField] private GameObject shipAccuracyRow;
   [SerializeField] private TextMeshProUGUI shipAccuracyText;

   [SerializeField] private GameObject shipTravelMoralePerSecRow;
   [SerializeField] private TextMeshProUGUI shipTravelMoralePerSecText;

   [SerializeField] private GameObject shipBattleMoralePerSecRow;
   [SerializeField] private TextMeshProUGUI shipBattleMoralePerSecText;

   [SerializeField] private GameObject explosiveRadiusAddRow;
   [SerializeField] private TextMeshProUGUI explosiveRadiusAddText;

   [Header("Main status - Engine")]
   [SerializeField] private GameObject thrustRow;
   [SerializeField] private TextMeshProUGUI thrustText;
   /// <summary>
   /// The turn, maneuver, range and reload rows are shared by several part types: the Command case
   /// shows percentage bonuses in them, while the Engine and Weapon cases show absolute values with
   /// units.
   /// </summary>
   [SerializeField] private GameObject turnRow;
   [SerializeField] private TextMeshProUGUI turnText;
   [SerializeField] private GameObject maneuverRow;
   [SerializeField] private TextMeshProUGUI maneuverText;
   [SerializeField] private GameObject driveReadyingTimeRow;
   [SerializeField] private TextMeshProUGUI driveReadyingTimeText;
   [SerializeField] private GameObject drivePrimingTimeRow;
   [SerializeField] private TextMeshProUGUI drivePrimingTimeText;
   [SerializeField] private GameObject accelerationFactorRow;
   [SerializeField] private TextMeshProUGUI accelerationFactorText;
   [SerializeField] private GameObject maxCruisingDriveFactorRow;
   [SerializeField] private TextMeshProUGUI maxCruisingDriveFactorText;

   [SerializeField] 
   [Header("Main status - Storage")]
   private GameObject supplyStorageRow;
   [SerializeField] private TextMeshProUGUI supplyStorageText;
   [SerializeField] private GameObject supplyGenerationRow;
   [SerializeField] private TextMeshProUGUI supplyGenerationText;
   [SerializeField] private GameObject cargoSpaceRow;
   [SerializeField] private TextMeshProUGUI cargoSpaceText;
   [SerializeField] private GameObject materialStorageRow;
   [SerializeField] private TextMeshProUGUI materialStorageText;
   [SerializeField] private GameObject maximumMoraleRow;
   [SerializeField] private TextMeshProUGUI maximumMoraleText;
   [SerializeField] private GameObject protectedCrewRow;
   [SerializeField] private TextMeshProUGUI protectedCrewText;
   [SerializeField] private GameObject boardingDefenseRow;
   [SerializeField] private TextMeshProUGUI boardingDefenseText;

   [Header("Main status - Protection")]
   [SerializeField] private GameObject shieldRow;
   [SerializeField] private TextMeshProUGUI shieldText;
   [SerializeField] private GameObject powerRechargingRow;
   [SerializeField] private TextMeshProUGUI powerRechargingText;
   [SerializeField] private GameObject resistanceRow;
   [SerializeField] private TextMeshProUGUI resistanceText;
   [SerializeField] private GameObject regenerationRow;
   [SerializeField] private TextMeshProUGUI regenerationText;
   [SerializeField] private GameObject dmgNegationRow;
   [SerializeField] private TextMeshProUGUI dmgNegationText;
   [SerializeField] private GameObject selfHardeningRow;
   [SerializeField] private TextMeshProUGUI selfHardeningText;

   [Header("Main status - Weapon")]
   [SerializeField] private GameObject potencyRow;
   [SerializeField] private TextMeshProUGUI potencyText;
   [SerializeField] private GameObject rangeRow;
   [SerializeField] private TextMeshProUGUI rangeText;
   [SerializeField] private GameObject firingArcRow;
   [SerializeField] private TextMeshProUGUI firingArcText;
   [SerializeField] private GameObject reloadRow;
   [SerializeField] private TextMeshProUGUI reloadText;
   [SerializeField] private GameObject ammoPerShotRow;
   [SerializeField] private TextMeshProUGUI ammoPerShotText;
   [SerializeField] private GameObject powerPerShotRow;
   [SerializeField] private TextMeshProUGUI powerPerShotText;
   [SerializeField] private GameObject ammoAndPowerPerShotRow;
   [SerializeField] private TextMeshProUGUI ammoAndPowerPerShotText;

   [Header("Main status - Rider Bay")]
   [SerializeField] private GameObject fighterAmountRow;
   [SerializeField] private TextMeshProUGUI fighterAmountText;
   [SerializeField] private GameObject trainingTimeRow;
   [SerializeField] private TextMeshProUGUI trainingTimeText;
   [SerializeField] private GameObject trainingSupplyPerSecondRow;
   [SerializeField] private TextMeshProUGUI trainingSupplyPerSecondText;
   [SerializeField] private GameObject trainingAmmoPerSecondRow;
   [SerializeField] private TextMeshProUGUI trainingAmmoPerSecondText;
   [SerializeField] private GameObject trainingPowerPerSecondRow;
   [SerializeField] private TextMeshProUGUI trainingPowerPerSecondText;

   [SerializeField, Header("Main status - Shared")]
   private GameObject crewCapacityRow;
   [SerializeField] private TextMeshProUGUI crewCapacityText;
   [SerializeField] private GameObject crewRegenerateRow;
   [SerializeField] private TextMeshProUGUI crewRegenerateText;
   [SerializeField] private GameObject ammoStorageRow;
   [SerializeField] private TextMeshProUGUI ammoStorageText;
   /// <summary>
   /// The energy row shows stored power and the net power flow; SetupPower decides whether this row
   /// or the power consumption text under the common stats carries the numbers.
   /// </summary>
   [SerializeField] private GameObject energyRow;
   [SerializeField] private TextMeshProUGUI energyText;
   
   [Header("Fighter")]
   [SerializeField] private GameObject fighterGrp;
   [SerializeField] private GameObject fighterRangeGrp;
   [SerializeField] private TextMeshProUGUI fighterRangeText;
   [SerializeField] private GameObject fighterArcGrp;
   [SerializeField] private TextMeshProUGUI fighterArcText;
   [SerializeField] private GameObject fighterHitpointGrp;
   [SerializeField] private TextMeshProUGUI fighterHitpointText;
   [SerializeField] private GameObject fighterAmmoDetailGrp;
   [SerializeField] private TextMeshProUGUI fighterAmmoDetailText;
   [SerializeField] private GameObject fighterSpeedGrp;
   [SerializeField] private TextMeshProUGUI fighterSpeedText;
   [SerializeField] private GameObject fighterTurnRateGrp;
   [SerializeField] private TextMeshProUGUI fighterTurnRateText;
   [SerializeField] private GameObject fighterReloadGrp;
   [SerializeField] private TextMeshProUGUI fighterReloadText;
   [SerializeField] private GameObject fighterShieldGrp;
   [SerializeField] private TextMeshProUGUI fighterShieldText;
   [SerializeField] private GameObject fighterDamageResistGrp;
   [SerializeField] private TextMeshProUGUI fighterDamageResistText;

   [Header("Projectile")]
   [SerializeField] private GameObject projectileGrp;
   [SerializeField] private GameObject projectileDamageGrp;
   [SerializeField] private TextMeshProUGUI projectileDamageText;
   [SerializeField] private GameObject projectileBlastRadiusGrp;
   [SerializeField] private TextMeshProUGUI projectileBlastRadiusText;
   [SerializeField] private GameObject projectileIntegrityGrp;
   [SerializeField] private TextMeshProUGUI projectileIntegrityText;
   [SerializeField] private GameObject projectileCrewDamageGrp;
   [SerializeField] private TextMeshProUGUI projectileCrewDamageText;
   [SerializeField] private GameObject projectileSpeedGrp;
   [SerializeField] private TextMeshProUGUI projectileSpeedText;
   [SerializeField] private GameObject projectileTurnRateGrp;
   [SerializeField] private TextMeshProUGUI projectileTurnRateText;
   [SerializeField] private GameObject projectileShieldAndRechargeGrp;
   [SerializeField] private TextMeshProUGUI projectileShieldAndRechargeText;
   [SerializeField] private GameObject projectileArmorPiercingGrp;
   [SerializeField] private TextMeshProUGUI projectileArmorPiercingText;
   [SerializeField] private GameObject projectileResistanceGrp;
   [SerializeField] private TextMeshProUGUI projectileResistanceText;
   [SerializeField] private GameObject projectileTimeToFullDamageGrp;
   [SerializeField] private TextMeshProUGUI projectileTimeToFullDamageText;
   [SerializeField] private GameObject projectileSensorRangeGrp;
   [SerializeField] private TextMeshProUGUI projectileSensorRangeText;
   [SerializeField] private GameObject projectileArmedRadiusGrp;
   [SerializeField] private TextMeshProUGUI projectileArmedRadiusText;

   [Header("Explosive")]
   [SerializeField] private GameObject explosiveGrp;
   [SerializeField] private TextMeshProUGUI explosiveDamageText;
   [SerializeField] private TextMeshProUGUI explosiveRadiusText;

   [Header("Placements")]
   [SerializeField] private GameObject placementsGrp;
   [SerializeField] private GameObject exteriorPlacement;
   [SerializeField] private GameObject platingPlacement;
   [SerializeField] private GameObject storagePlacement;
   [SerializeField] private GameObject interiorPlacement;
   [SerializeField] private GameObject enginePlacement;

   [Header("CommondStats")]
   [SerializeField] private GameObject commondStatsGrp;
   [SerializeField] private Image weightImage;
   [SerializeField] private TextMeshProUGUI weightText;
   [SerializeField] private Image sizeImage;
   [SerializeField] private TextMeshProUGUI sizeText;
   [SerializeField] private Image powerConsumtionImage;
   [SerializeField] private TextMeshProUGUI powerConsumtionText;

   [Header("Description")]
   [SerializeField] private GameObject descriptionGrp;
   [SerializeField] private TextMeshProUGUI descriptionText;

   [Header("ItemFunction")]
   [SerializeField] private GameObject itemFunctionGrp;
   [SerializeField] private TextMeshProUGUI itemFunctionText;


   [Header("TypeIcon - Shippart")]
   [SerializeField] private Sprite weaponIcon;
   [SerializeField] private Sprite protectionIcon;
   [SerializeField] private Sprite powerplantIcon;
   [SerializeField] private Sprite engineIcon;
   [SerializeField] private Sprite storageIcon;
   [SerializeField] private Sprite commandIcon;
   [SerializeField] private Sprite utilityIcon;
   [SerializeField] private Sprite riderBayIcon;

   [Header("TypeIcon - Other")]
   [SerializeField] private Sprite questIcon;
   [SerializeField] private Sprite treasuryIcon;
   [SerializeField] private Sprite literatureIcon;
   [SerializeField] private Sprite resourceIcon;
   [SerializeField] private Sprite materialIcon;
   [SerializeField] private Sprite componentIcon;
   [SerializeField] private Sprite consumableIcon;
   [SerializeField] private Sprite goodsIcon;
   [SerializeField] private Sprite currencyIcon;
   [SerializeField] private Sprite permitIcon;
   [SerializeField] private Sprite valuableIcon;

   [Header("Price Tag")]
   [SerializeField] private TradingItemPriceTagRow priceTag;

   [Header("Parameter")]
   [SerializeField] private bool showPlacementPanel;
   /// <summary>
   /// Maximum integrity of the part shown last. It is -1 until the first part display, and while it
   /// is not positive SetIntegrityText prints the value alone, without a " / max" suffix.
   /// </summary>
   private int cacheMaxIntegrity = -1;
   /// <summary>
   /// Median price kept from the last display call that set it; a value of 0 or less makes
   /// SetRenderPanel and ForceUpdatePriceDetail hide the price tag.
   /// </summary>
   private int cachePrice;
   /// <summary>
   /// Scratch buffer shared by every formatter in the class. Each user clears it first and takes
   /// ToString before calling another helper, because that helper would clear it again.
   /// </summary>
   private StringBuilder stringBuilder = new StringBuilder(150);

   /// <summary>
   /// Puts the panel in the ship-part layout at startup, so description, integrity and main status
   /// are visible and the item-only widgets are hidden.
   /// </summary>
   private void Start()
   {
      SetLayoutToDisplayKeyItem(false);
   }

   /// <summary>
   /// Fills the part layout for one item instance and returns at once, leaving the panel untouched,
   /// for anything that is not a ship part. Description and integrity text visibility are not
   /// restored here; the part branch of SetLayoutToDisplayKeyItem does that.
   /// </summary>
   public void DisplayPartDetail(GameData.Item.ItemData itemData, int UUID)
   {
      if (itemData.Type != ItemTypes.ShipPart)
      {
         return;
      }

      // Stored for the price tag that SetRenderPanel or ForceUpdatePriceDetail shows later.
      cachePrice = itemData.MedianPrice;

      ItemCondition condition = ItemWorldManager.Inst.GetItemCondition(UUID); //get from UUID
      ItemQuality quanlity = ItemWorldManager.Inst.GetItemQuality(UUID); //get from UUID
      int durability = ItemWorldManager.Inst.GetItemDurability(UUID); //get from UUID
      int maxDurability = GameItemManager.Inst.GetDurabilityByID(itemData.Id); //get from definintion

      // Common stats are hidden by the key-item layout, so a part display switches them back on
      // itself.
      if (false == commondStatsGrp.activeSelf)
      {
         commondStatsGrp.SetActive(true);
      }
      // Hide every stat row and tag before filling. SetupPartStatsDetails mostly only turns rows
      // on, so without this step the rows of the previously hovered part would stay visible.
      DisactiveMainStatusRows();
      DisableTagRow();

      // TryParse's result is not checked: when parsing fails, partType keeps the enum's default
      // value, and that value is used for the lookup.
      Enum.TryParse(itemData.SubType, out PartTypes partType);
      // The returned object is later cast inside SetupPartStatsDetails to the data class that
      // matches its PartType, such as CommandPartData or WeaponPartData.
      BasePartData part = PartManager.Inst.GetPartData(partType, itemData.Id);

      // Projectile and fighter sections only concern Weapon and RiderBay parts, which switch them
      // back on in SetupPartStatsDetails.
      if (projectileGrp.activeSelf)
      {
         projectileGrp.SetActive(false);
      }
      if (fighterGrp.activeSelf)
      {
         fighterGrp.SetActive(false);
      }

      descriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortDescription));
      // The item-function block appears only when the item has an ItemFucntion key, and its
      // localized text fills the block; otherwise the block is hidden so text from an earlier item
      // does not linger.
      if (!string.IsNullOrEmpty(itemData.ItemFucntion))
      {
         if (!itemFunctionGrp.activeSelf)
         {
             itemFunctionGrp.SetActive(true);
         }
         string itemFunctionString = LocalizationManager.Inst.GetLocalizedValue(itemData.ItemFucntion);
         itemFunctionText.SetText(itemFunctionString);
       }
       else if(itemFunctionGrp.activeSelf)
       {
         itemFunctionGrp.SetActive(false);
      }
      partNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName));
      // The icon is resized to its sprite's native size, so sprites of different resolutions keep
      // their pixel size.
      iconImage.sprite = IconSpriteManager.Inst.GetPartIcon(part.PartType, itemData.Sprite);
      iconImage.SetNativeSize();

      // The maximum is cached first so SetIntegrityText prints "current / max"; here both numbers
      // come from the definition, so Integrity 500 shows "500 / 500".
      cacheMaxIntegrity = part.Integrity;
      SetIntegrityText(part.Integrity);

      // Type title and icon come first, then the per-type stats, then the placement icons; the
      // stats call depends on the reset done above.
      SetupPartTypeTextAndIcons(part, quanlity);
      SetupPartStatsDetails(itemData, part);

      // placementsGrp, like commondStatsGrp, is hidden by the key-item layout, so it is restored
      // here before the individual icons are toggled.
      if (false == placementsGrp.activeSelf)
      {
         placementsGrp.SetActive(true);
      }

      SetupPlacementPanelFromPartType(part.PartType);

      //quality
      qualityIcon.text = "";
      // The quality text is emptied and its font is sized for the part layout.
      qualityIcon.fontSize = 20f;
   }

   public void DisplayPartDetail(GameData.Item.ItemData itemData)
   {
      if (itemData.Type != ItemTypes.ShipPart)
      {
         return;
      }

      if (false == commondStatsGrp.activeSelf)
      {
         commondStatsGrp.SetActive(true);
      }
      DisactiveMainStatusRows();
      DisableTagRow();

      Enum.TryParse(itemData.SubType, out PartTypes partType);
      BasePartData part = PartManager.Inst.GetPartData(partType, itemData.Id);


      if (projectileGrp.activeSelf)
      {
         projectileGrp.SetActive(false);
      }
      if (fighterGrp.activeSelf)
      {
         fighterGrp.SetActive(false);
      }

      descriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortDescription));
      if (!string.IsNullOrEmpty(itemData.ItemFucntion))
      {
         if (!itemFunctionGrp.activeSelf)
         {
            itemFunctionGrp.SetActive(true);
         }
         string itemFunctionString = LocalizationManager.Inst.GetLocalizedValue(itemData.ItemFucntion);
         itemFunctionText.SetText(itemFunctionString);
      }
      else if (itemFunctionGrp.activeSelf)
      {
         itemFunctionGrp.SetActive(false);
      }
      partNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName));
      iconImage.sprite = IconSpriteManager.Inst.GetPartIcon(part.PartType, itemData.Sprite);
      iconImage.SetNativeSize();

      cacheMaxIntegrity = part.Integrity;
      SetIntegrityText(part.Integrity);

      SetupPartTypeTextAndIcons(part, ItemQuality.I); //get from definintion
      SetupPartStatsDetails(itemData, part);

      if (false == placementsGrp.activeSelf)
      {
         placementsGrp.SetActive(true);
      }

      SetupPlacementPanelFromPartType(part.PartType);

      //quality
      qualityIcon.text = "";

      //condition
      if (conditionIcon.gameObject.activeSelf)
      {
         conditionIcon.gameObject.SetActive(false);
      }

      //durability
      if (durabilityIconGrp.gameObject.activeSelf)
      {
         durabilityIconGrp.gameObject.SetActive(false);
      }
   }

   private void GenerateDurability(int currentDurability, int maxDurability)
   {
      if (durabilityIconGrp.childCount < maxDurability)
      {
         for (int i = durabilityIconGrp.childCount; i < maxDurability; i++)
         {
            Image newIcon = Instantiate(durabilityIconTemplate, durabilityIconGrp);
            newIcon.gameObject.name = "durabilityIcon" + i.ToString();
         }
      }

      for (int i = 0; i < durabilityIconGrp.childCount; i++)
      {
         Transform child = durabilityIconGrp.GetChild(i);
         if (i < maxDurability)
         {
            Image icon = child.GetComponent<Image>();
            if (currentDurability < 0)
            {
               icon.sprite = durabilityPointSprite;
            }
            else if (i < currentDurability)
            {
               icon.sprite = durabilityPointSprite;
            }
            else
            {
               icon.sprite = durabilityEmptySprite;
            }
            if (!icon.gameObject.activeInHierarchy)
            {
               icon.gameObject.SetActive(true);
            }
         }
         else if (child.gameObject.activeInHierarchy)
         {
            child.gameObject.SetActive(false);
         }
      }
   }

   /// <summary>
   /// Shows the stats for one part type. Each case casts part to the data class for its PartType,
   /// so a part whose runtime class does not match its PartType throws InvalidCastException. Rows
   /// are switched on only when their value applies and are rarely switched off, which is why
   /// DisactiveMainStatusRows must run first; the RiderBay training and fighter rows are the
   /// exception and hide themselves. Utility and unknown types reach the default branch and add no
   /// rows.
   /// </summary>
   private void SetupPartStatsDetails(ItemData itemData, BasePartData part)
   {
      // All rows live under this parent, which the key-item layout hides.
      if (false == mainStatusGrpR.activeSelf)
      {
         mainStatusGrpR.SetActive(true);
      }

      switch (part.PartType)
      {
         // Command parts: nearly every stat is an optional row shown only when positive.
         // Percentage bonuses get a "+" prefix, so TurnRatePercent 15 gives "+15%".
         case PartTypes.Command:

            if (((CommandPartData)part).RepairTeam > 0)
            {
               if (false == repairTeamRow.activeSelf)
               {
                  repairTeamRow.SetActive(true);
               }
               repairTeamText.SetText(((CommandPartData)part).RepairTeam.ToString());
            }

            // Storage and generation share one row: AmmoStorage 1200 with AmmoGeneration 5 renders
            // "1,200" followed by a green " (+5)". The row also appears when only generation is
            // positive, showing "0 (+5)". The invariant "N0" format inserts comma thousands
            // separators whatever the player's culture.
            if (((CommandPartData)part).AmmoStorage > 0 || ((CommandPartData)part).AmmoGeneration > 0)
            {
               if (false == ammoStorageRow.activeSelf)
               {
                  ammoStorageRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(((CommandPartData)part).AmmoStorage.ToString("N0", CultureInfo.InvariantCulture));
               if (((CommandPartData)part).AmmoGeneration > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\">");
                  stringBuilder.Append(" (+");
                  stringBuilder.Append(((CommandPartData)part).AmmoGeneration.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append(")</style>");
               }
               ammoStorageText.SetText(stringBuilder.ToString());
            }

            // Same layout for crew: the capacity, then the recovery as a green suffix when it is
            // positive.
            if (((CommandPartData)part).CrewCapacity > 0 || ((CommandPartData)part).CrewRecovery > 0)
            {
               if (false == crewCapacityRow.activeSelf)
               {
                  crewCapacityRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(((CommandPartData)part).CrewCapacity.ToString());
               if (((CommandPartData)part).CrewRecovery > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\">");
                  stringBuilder.Append(" (+");
                  stringBuilder.Append(((CommandPartData)part).CrewRecovery.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append(")</style>");
               }
               crewCapacityText.SetText(stringBuilder.ToString());
            }

            if (((CommandPartData)part).TurnRatePercent > 0)
            {
               if (false == turnRow.activeSelf)
               {
                  turnRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("+");
               stringBuilder.Append(((CommandPartData)part).TurnRatePercent.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("%");
               turnText.SetText(stringBuilder.ToString());
            }

            // Here cruising speed is a "+N%" bonus, shown in the same row that engine parts fill
            // with an unsigned percentage.
            int cruisingSpeed = ((CommandPartData)part).ShipCruisingSpeed;
            if (cruisingSpeed > 0)
            {
               if (false == maxCruisingDriveFactorRow.activeSelf)
               {
                  maxCruisingDriveFactorRow.SetActive(true);
               }
               maxCruisingDriveFactorText.SetText("+" + cruisingSpeed.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            if (((CommandPartData)part).ManeuveringThrustPercent > 0)
            {
               if (false == maneuverRow.activeSelf)
               {
                  maneuverRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("+");
               stringBuilder.Append(((CommandPartData)part).ManeuveringThrustPercent.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("%");
               maneuverText.SetText(stringBuilder.ToString());
            }

            if (((CommandPartData)part).PartWeaponsReloadTime > 0)
            {
               if (false == reloadRow.activeSelf)
               {
                  reloadRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("+");
               stringBuilder.Append(((CommandPartData)part).PartWeaponsReloadTime.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("%");
               reloadText.SetText(stringBuilder.ToString());
            }

            if (((CommandPartData)part).RangeBonus > 0)
            {
               if (false == rangeRow.activeSelf)
               {
                  rangeRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("+");
               stringBuilder.Append(((CommandPartData)part).RangeBonus.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("%");
               rangeText.SetText(stringBuilder.ToString());
            }

            // When MaterialGeneration is positive it is shown twice: as the green suffix here and
            // again in its own row below.
            if (((CommandPartData)part).MaterialStorage > 0 || ((CommandPartData)part).MaterialGeneration > 0)
            {
               if (false == materialStorageRow.activeSelf)
               {
                  materialStorageRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(((CommandPartData)part).MaterialStorage.ToString("N0", CultureInfo.InvariantCulture));
               if (((CommandPartData)part).MaterialGeneration > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\">");
                  stringBuilder.Append(" (+");
                  stringBuilder.Append(((CommandPartData)part).MaterialGeneration.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append(")</style>");
               }
               materialStorageText.SetText(stringBuilder.ToString());
            }

            // Each officer type in the part's list switches on its own row, and types without a
            // row fall to the default branch. These rows are switched on without the activeSelf
            // check used elsewhere.
            if (((CommandPartData)part).OfficerType.Count > 0)
            {
               foreach (OfficerTypes item in ((CommandPartData)part).OfficerType)
               {
                  switch (item)
                  {
                     case OfficerTypes.VIP:
                        officerTypeRowVIP.SetActive(true);
                        break;
                     case OfficerTypes.Captain:
                        officerTypeRowCaptain.SetActive(true);
                        break;
                     case OfficerTypes.Gunner:
                        officerTypeRowGunner.SetActive(true);
                        break;
                     case OfficerTypes.Navigator:
                        officerTypeRowNavigator.SetActive(true);
                        break;
                     case OfficerTypes.Engineer:
                        officerTypeRowEngineer.SetActive(true);
                        break;
                     case OfficerTypes.Quartermaster:
                        officerTypeRowQuartermaster.SetActive(true);
                        break;
                     case OfficerTypes.NPC:
                        officerTypeRowNPC.SetActive(true);
                        break;
                     default:
                        break;
                  }
               }
            }

            int protectedCrewData = ((CommandPartData)part).ProtectedCrew;
            if (protectedCrewData > 0)
            {
               if (false == protectedCrewRow.activeSelf)
               {
                  protectedCrewRow.SetActive(true);
               }
               protectedCrewText.SetText(protectedCrewData.ToString("N0", CultureInfo.InvariantCulture));
            }

            int boardindDefense = ((CommandPartData)part).BoardingDefense;
            if (boardindDefense > 0)
            {
               if (false == boardingDefenseRow.activeSelf)
               {
                  boardingDefenseRow.SetActive(true);
               }
               // Percentage rows like this one print the value followed by "%" with no sign, so
               // BoardingDefense 25 gives "25%".
               boardingDefenseText.SetText(boardindDefense.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int manaWeaponDamageCmd = ((CommandPartData)part).ManaWeaponDamage;
            if (manaWeaponDamageCmd > 0)
            {
               if (false == manaWeaponDamageRow.activeSelf)
               {
                  manaWeaponDamageRow.SetActive(true);
               }
               manaWeaponDamageText.SetText(manaWeaponDamageCmd.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int materialGeneration = ((CommandPartData)part).MaterialGeneration;
            if (materialGeneration > 0)
            {
               if (false == materialGenerationRow.activeSelf)
               {
                  materialGenerationRow.SetActive(true);
               }
               materialGenerationText.SetText(materialGeneration.ToString("N0", CultureInfo.InvariantCulture));
            }

            int fuelStorage = ((CommandPartData)part).FuelStorage;
            if (fuelStorage > 0)
            {
               if (false == fuelStorageRow.activeSelf)
               {
                  fuelStorageRow.SetActive(true);
               }
               fuelStorageText.SetText(fuelStorage.ToString("N0", CultureInfo.InvariantCulture));
            }

            int fuelGeneration = ((CommandPartData)part).FuelGeneration;
            if (fuelGeneration > 0)
            {
               if (false == fuelGenerationRow.activeSelf)
               {
                  fuelGenerationRow.SetActive(true);
               }
               fuelGenerationText.SetText(fuelGeneration.ToString("N0", CultureInfo.InvariantCulture));
            }

            int boardingDamage = ((CommandPartData)part).BoardingDamage;
            if (boardingDamage > 0)
            {
               if (false == boardingDamageRow.activeSelf)
               {
                  boardingDamageRow.SetActive(true);
               }
               boardingDamageText.SetText(boardingDamage.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int boardingRange = ((CommandPartData)part).BoardingRange;
            if (boardingRange > 0)
            {
               if (false == boardingRangeRow.activeSelf)
               {
                  boardingRangeRow.SetActive(true);
               }
               boardingRangeText.SetText(boardingRange.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int passiveRepair = ((CommandPartData)part).PassiveRepair;
            if (passiveRepair > 0)
            {
               if (false == passiveRepairRow.activeSelf)
               {
                  passiveRepairRow.SetActive(true);
               }
               passiveRepairText.SetText(passiveRepair.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int activeRepair = ((CommandPartData)part).ActiveRepair;
            if (activeRepair > 0)
            {
               if (false == activeRepairRow.activeSelf)
               {
                  activeRepairRow.SetActive(true);
               }
               activeRepairText.SetText(activeRepair.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int shitAccuracyData = ((CommandPartData)part).ShipAccuracy;
            if (shitAccuracyData > 0)
            {
               if (false == shipAccuracyRow.activeSelf)
               {
                  shipAccuracyRow.SetActive(true);
               }
               shipAccuracyText.SetText(shitAccuracyData.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            int tranelMoraleData = ((CommandPartData)part).ShipTravelMoralePerSec;
            if (tranelMoraleData > 0)
            {
               if (false == shipTravelMoralePerSecRow.activeSelf)
               {
                  shipTravelMoralePerSecRow.SetActive(true);
               }
               // Morale rates end in "/" plus the localized seconds label, so 3 becomes "3/" and
               // that label.
               shipTravelMoralePerSecText.SetText(tranelMoraleData.ToString("N0", CultureInfo.InvariantCulture) + "/" + LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            }

            int battleMoraleData = ((CommandPartData)part).ShipBattleMoralePerSec;
            if (battleMoraleData > 0)
            {
               if (false == shipBattleMoralePerSecRow.activeSelf)
               {
                  shipBattleMoralePerSecRow.SetActive(true);
               }
               shipBattleMoralePerSecText.SetText(battleMoraleData.ToString("N0", CultureInfo.InvariantCulture) + "/" + LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            }

            int explosiveRadiusAdd = ((CommandPartData)part).WeaponExplosiveRadius;
            if (explosiveRadiusAdd > 0)
            {
               if (false == explosiveRadiusAddRow.activeSelf)
               {
                  explosiveRadiusAddRow.SetActive(true);
               }
               explosiveRadiusAddText.SetText(explosiveRadiusAdd.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            // Command parts can hold power, so their PowerStorage goes to SetupPower; part types
            // without storage pass 0 and only show net generation or consumption.
            SetupPower(((CommandPartData)part).PowerStorage, part.PowerGeneration, part.PowerConsumption);
            AppendCommonPartString(itemData.Weight, part);

            // Command parts never show the explosion section.
            if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }
            
            break;

         // Engine parts always show thrust, torque and maneuver thrust, each followed by the
         // localized newton-metre label.
         case PartTypes.Engine:

            // Engines hold no power storage, so SetupPower only shows their net generation or
            // consumption.
            SetupPower(0, part.PowerGeneration, part.PowerConsumption);

            if (false == thrustRow.activeSelf)
            {
               thrustRow.SetActive(true);
            }

            stringBuilder.Clear();
            stringBuilder.Append( ((EnginePartData)part).Propulsion.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_newtonmetre"));
            thrustText.SetText(stringBuilder.ToString());

            if (false == turnRow.activeSelf)
            {
               turnRow.SetActive(true);
            }
            stringBuilder.Clear();
            stringBuilder.Append(((EnginePartData)part).Torque.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_newtonmetre"));
            turnText.SetText(stringBuilder.ToString());

            if (false == maneuverRow.activeSelf)
            {
               maneuverRow.SetActive(true);
            }
            stringBuilder.Clear();
            stringBuilder.Append(((EnginePartData)part).ManeuverPropulsion.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_newtonmetre"));
            maneuverText.SetText(stringBuilder.ToString());

            // Readying and priming times are negated before display, so only negative data values
            // produce a row: DriveReadyingTime -20 becomes 20 and shows "20%", while 0 or a
            // positive value leaves the row hidden.
            float driveReadyingTime = ((EnginePartData)part).DriveReadyingTime *-1;
            if (driveReadyingTime > 0)
            {
               if (false == driveReadyingTimeRow.activeSelf)
               {
                  driveReadyingTimeRow.SetActive(true);
               }
               driveReadyingTimeText.SetText(driveReadyingTime.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            float drivePrimingTime = ((EnginePartData)part).DrivePrimingTime * -1;
            if (drivePrimingTime > 0)
            {
               if (false == drivePrimingTimeRow.activeSelf)
               {
                  drivePrimingTimeRow.SetActive(true);
               }
               drivePrimingTimeText.SetText(drivePrimingTime.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            // Acceleration and cruising factors are shown as unsigned percentages, and only when
            // positive; there is no "+" as in the Command case.
            float accelerationFactor = ((EnginePartData)part).AccelerationFactor;
            if (accelerationFactor > 0)
            {
               if (false == accelerationFactorRow.activeSelf)
               {
                  accelerationFactorRow.SetActive(true);
               }
               accelerationFactorText.SetText(accelerationFactor.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            float maxCruisingDriveFactor = ((EnginePartData)part).MaxCruisingDriveFactor;
            if (maxCruisingDriveFactor > 0)
            {
               if (false == maxCruisingDriveFactorRow.activeSelf)
               {
                  maxCruisingDriveFactorRow.SetActive(true);
               }
               maxCruisingDriveFactorText.SetText(maxCruisingDriveFactor.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            AppendCommonPartString(itemData.Weight, part);

            // A part that lists explosion damage gets the explosion section, with damage and
            // radius styled in tomato; otherwise the section is hidden so a previous part's values
            // do not remain.
            if (((EnginePartData)part).ExplosionDamage > 0)
            {
               if (false == explosiveGrp.activeSelf)
               {
                  explosiveGrp.SetActive(true);
               }
               SetExplosionDetailText(((EnginePartData)part).ExplosionDamage, ((EnginePartData)part).BlastRadius);
            }
            else if(explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }
            break;

         // Storage parts: each capacity, generation and defensive stat is a row shown only when
         // its value applies.
         case PartTypes.Storage:

            //Supply
            if (((StoragePartData)part).SupplyStorage > 0)
            {
               if (false == supplyStorageRow.activeSelf)
               {
                  supplyStorageRow.SetActive(true);
               }
               supplyStorageText.SetText(((StoragePartData)part).SupplyStorage.ToString("N0", CultureInfo.InvariantCulture));
            }

            if (((StoragePartData)part).SupplyGeneration > 0)
            {
               if (false == supplyGenerationRow.activeSelf)
               {
                  supplyGenerationRow.SetActive(true);
               }
               supplyGenerationText.SetText(((StoragePartData)part).SupplyGeneration.ToString("N0", CultureInfo.InvariantCulture));
            }

            //Energy
            SetupPower(((StoragePartData)part).PowerStorage, part.PowerGeneration, part.PowerConsumption);

            //Ammunition
            if (((StoragePartData)part).AmmoStorage > 0 || ((StoragePartData)part).AmmoGeneration > 0)
            {
               if (false == ammoStorageRow.activeSelf)
               {
                  ammoStorageRow.SetActive(true);
               }

               stringBuilder.Clear();
               stringBuilder.Append(((StoragePartData)part).AmmoStorage.ToString("N0", CultureInfo.InvariantCulture));

               if (((StoragePartData)part).AmmoGeneration > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\">");
                  stringBuilder.Append(" (+");
                  stringBuilder.Append(((StoragePartData)part).AmmoGeneration.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append("/");
                  stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
                  stringBuilder.Append( ")</style>");
               }

               ammoStorageText.SetText(stringBuilder.ToString());
            }

            if (((StoragePartData)part).CargoSpace > 0)
            {
               if (false == cargoSpaceRow.activeSelf)
               {
                  cargoSpaceRow.SetActive(true);
               }
               cargoSpaceText.SetText(((StoragePartData)part).CargoSpace.ToString());
            }

            if (((StoragePartData)part).CrewCapacity > 0)
            {
               if (false == crewCapacityRow.activeSelf)
               {
                  crewCapacityRow.SetActive(true);
               }
               crewCapacityText.SetText(((StoragePartData)part).CrewCapacity.ToString());
            }

            int materialStorage = ((StoragePartData)part).MaterialStorage;
            if (materialStorage > 0)
            {
               if (false == materialStorageRow.activeSelf)
               {
                  materialStorageRow.SetActive(true);
               }
               materialStorageText.SetText(materialStorage.ToString("N0", CultureInfo.InvariantCulture));
            }

            int maximumMoraleData = ((StoragePartData)part).MaximumMorale;
            if (maximumMoraleData > 0)
            {
               if (false == maximumMoraleRow.activeSelf)
               {
                  maximumMoraleRow.SetActive(true);
               }
               maximumMoraleText.SetText(maximumMoraleData.ToString("N0", CultureInfo.InvariantCulture));
            }

            int protectedCrewStData = ((StoragePartData)part).ProtectedCrew;
            if (protectedCrewStData > 0)
            {
               if (false == protectedCrewRow.activeSelf)
               {
                  protectedCrewRow.SetActive(true);
               }
               protectedCrewText.SetText(protectedCrewStData.ToString("N0", CultureInfo.InvariantCulture));
            }

            int boardindDefenseStData = ((StoragePartData)part).BoardingDefense;
            if (boardindDefenseStData > 0)
            {
               if (false == boardingDefenseRow.activeSelf)
               {
                  boardingDefenseRow.SetActive(true);
               }
               boardingDefenseText.SetText(boardindDefenseStData.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }

            // Regeneration is shown for any nonzero value, in green with a leading "+", so 4 gives
            // "+4/" and the seconds label.
            int intRegenStg = ((StoragePartData)part).IntegrityRegenerationPerSecond;
            if (intRegenStg != 0)
            {
               if (false == regenerationRow.activeSelf)
               {
                  regenerationRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("<style=\"lawngreen\">+");
               stringBuilder.Append(intRegenStg.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append("</style>");
               regenerationText.SetText(stringBuilder.ToString());
            }

            if (((StoragePartData)part).RepairTeam > 0)
            {
               if (false == repairTeamRow.activeSelf)
               {
                  repairTeamRow.SetActive(true);
               }
               repairTeamText.SetText(((StoragePartData)part).RepairTeam.ToString());
            }

            AppendCommonPartString(itemData.Weight, part);

            if (((StoragePartData)part).ExplosionDamage > 0)
            {
               if (false == explosiveGrp.activeSelf)
               {
                  explosiveGrp.SetActive(true);
               }
               SetExplosionDetailText(((StoragePartData)part).ExplosionDamage, ((StoragePartData)part).BlastRadius);
            }
            else if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }
            break;
         // Power plants show their storage and net flow through SetupPower, plus regeneration and
         // explosion details.
         case PartTypes.PowerPlant:

            SetupPower(((PowerPlantPartData)part).PowerStorage, part.PowerGeneration, part.PowerConsumption);
            AppendCommonPartString(itemData.Weight, part);

            if (((PowerPlantPartData)part).IntegrityRegenerationPerSecond != 0)
            {
               if (false == regenerationRow.activeSelf)
               {
                  regenerationRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("<style=\"lawngreen\">+");
               stringBuilder.Append(((PowerPlantPartData)part).IntegrityRegenerationPerSecond.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append("</style>");
               regenerationText.SetText(stringBuilder.ToString());
            }

            if (((PowerPlantPartData)part).ExplosionDamage > 0)
            {
               if (false == explosiveGrp.activeSelf)
               {
                  explosiveGrp.SetActive(true);
               }
               SetExplosionDetailText(((PowerPlantPartData)part).ExplosionDamage, ((PowerPlantPartData)part).BlastRadius);
            }
            else if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }
            break;

         case PartTypes.Protection:

            // An active shield shows its capacity with a green recharge suffix: capacity 300
            // recharging 10 gives "300 (+10/" seconds ")". A second row shows the extra power
            // drain in tomato, "extra -5/" seconds for ShieldPowerModifier 5. Without an active
            // shield, a nonzero RechargeRate still fills the shield row, but only with the green
            // recharge part.
            if (((ProtectionPartData)part).IsShieldActivate == true)
            {
               if (false == shieldRow.activeSelf)
               {
                  shieldRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(((ProtectionPartData)part).ShieldCapacity.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("<style=\"lawngreen\"> (+");
               stringBuilder.Append(((ProtectionPartData)part).RechargeRate.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append( ")</style>");
               shieldText.SetText(stringBuilder.ToString());

               if (false == powerRechargingRow.activeSelf)
               {
                  powerRechargingRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("<style=\"tomato\">extra -");
               stringBuilder.Append(((ProtectionPartData)part).ShieldPowerModifier.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append( "/");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append( "</style>");
               powerRechargingText.SetText(stringBuilder.ToString());
            }
            else if (((ProtectionPartData)part).RechargeRate != 0)
            {
               if (false == shieldRow.activeSelf)
               {
                  shieldRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("<style=\"lawngreen\"> (+");
               stringBuilder.Append(((ProtectionPartData)part).RechargeRate.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append( "/");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append( ")</style>");
               shieldText.SetText(stringBuilder.ToString());
            }

            if (((ProtectionPartData)part).IntegrityRegenerationPerSecond != 0)
            {
               if (false == regenerationRow.activeSelf)
               {
                  regenerationRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append("<style=\"lawngreen\">+");
               stringBuilder.Append(((ProtectionPartData)part).IntegrityRegenerationPerSecond.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append("</style>");
               regenerationText.SetText(stringBuilder.ToString());
            }

            // Protection parts pass no storage, so only their net power flow is shown.
            SetupPower(0, part.PowerGeneration, part.PowerConsumption);

            // Damage resistance is always shown for protection parts, even when it is 0.
            if (false == resistanceRow.activeSelf)
            {
               resistanceRow.SetActive(true);
            }
            resistanceText.SetText(((ProtectionPartData)part).DamageResistance.ToString("N0", CultureInfo.InvariantCulture) + "%");

            if (((ProtectionPartData)part).DamageNegation > 0)
            {
               if (false == dmgNegationRow.activeSelf)
               {
                  dmgNegationRow.SetActive(true);
               }
               dmgNegationText.SetText(((ProtectionPartData)part).DamageNegation.ToString("N0", CultureInfo.InvariantCulture));
            }

            // Self-hardening appears only when it is below the part's integrity: with Integrity
            // 400, SelfHardening 120 shows "120", while a value of 400 or more leaves the row
            // hidden.
            if (((ProtectionPartData)part).SelfHardening < ((ProtectionPartData)part).Integrity)
            {
               if (false == selfHardeningRow.activeSelf)
               {
                  selfHardeningRow.SetActive(true);
               }
               selfHardeningText.SetText(((ProtectionPartData)part).SelfHardening.ToString("N0", CultureInfo.InvariantCulture));
            }

            if (((ProtectionPartData)part).CargoSpace > 0)
            {
               if (false == cargoSpaceRow.activeSelf)
               {
                  cargoSpaceRow.SetActive(true);
               }
               cargoSpaceText.SetText(((ProtectionPartData)part).CargoSpace.ToString());
            }

            //Tag
            SetupProtectionTag(((ProtectionPartData)part).ExplosionDampening,
               ((ProtectionPartData)part).DenyPenetration);
            
            AppendCommonPartString(itemData.Weight, part);
            
            if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }

            break;

         // Weapons show the projectile section plus potency, range, firing arc, reload and the
         // per-volley cost.
         case PartTypes.Weapon:

            if (false == projectileGrp.activeSelf)
            {
               projectileGrp.SetActive(true);
            }

            if (false == potencyRow.activeSelf)
            {
               potencyRow.SetActive(true);
            }
            // Potency comes from CalculateWeaponPotency as a float, and N0 rounds it to a whole
            // number for display.
            potencyText.SetText(CalculateWeaponPotency((WeaponPartData)part).ToString("N0", CultureInfo.InvariantCulture));

            SetupPower(0, part.PowerGeneration, part.PowerConsumption);
            AppendCommonPartString(itemData.Weight, part);

            if (false == rangeRow.activeSelf)
            {
               rangeRow.SetActive(true);
            }
            stringBuilder.Clear();
            stringBuilder.Append(((WeaponPartData)part).Range.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter"));
            rangeText.SetText(stringBuilder.ToString());

            if (false == firingArcRow.activeSelf)
            {
               firingArcRow.SetActive(true);
            }
            stringBuilder.Clear();
            stringBuilder.Append(((WeaponPartData)part).Firingarc.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_degree"));
            firingArcText.SetText(stringBuilder.ToString());

            if (false == reloadRow.activeSelf)
            {
               reloadRow.SetActive(true);
            }
            stringBuilder.Clear();

            var weaponData = (WeaponPartData)part;
            // Reload is one full volley cycle: the gaps between the shots of a volley plus the
            // cooldown after it. With 3 shots, 0.2 s between shots and 2 s between volleys: 2 ×
            // 0.2 + 2 = 2.40, printed with two decimals. Mathf.Max keeps a Shotpervolley of 0 from
            // counting as -1 gaps.
            float reloadTime = (Mathf.Max(0, weaponData.Shotpervolley - 1) * weaponData.Cooldownbetweenshot) + weaponData.Cooldownbetweenvolley;

            stringBuilder.Append(reloadTime.ToString("N2", CultureInfo.InvariantCulture));
            stringBuilder.Append(" ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            reloadText.SetText(stringBuilder.ToString());

            // At most one of three cost rows is used. Nonzero ammo and power give "ammo/power",
            // such as "4/10"; only one nonzero value gets its own row; both zero show no cost row.
            if (((WeaponPartData)part).Ammopervolley != 0 && ((WeaponPartData)part).Powerpervolley != 0)
            {
               stringBuilder.Clear();
               stringBuilder.Append(((WeaponPartData)part).Ammopervolley.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append(((WeaponPartData)part).Powerpervolley.ToString("N0", CultureInfo.InvariantCulture));
               if (false == ammoAndPowerPerShotRow.activeSelf)
               {
                  ammoAndPowerPerShotRow.SetActive(true);
               }
               ammoAndPowerPerShotText.SetText(stringBuilder.ToString());
            }
            else if (((WeaponPartData)part).Ammopervolley != 0 && ((WeaponPartData)part).Powerpervolley == 0)
            {
               if (false == ammoPerShotRow.activeSelf)
               {
                  ammoPerShotRow.SetActive(true);
               }
               ammoPerShotText.SetText(((WeaponPartData)part).Ammopervolley.ToString("N0", CultureInfo.InvariantCulture));
            }
            else if (((WeaponPartData)part).Ammopervolley == 0 && ((WeaponPartData)part).Powerpervolley != 0)
            {
               if (false == powerPerShotRow.activeSelf)
               {
                  powerPerShotRow.SetActive(true);
               }
               powerPerShotText.SetText(((WeaponPartData)part).Powerpervolley.ToString("N0", CultureInfo.InvariantCulture));
            }

            // The projectile section shows the weapon's projectile, with damage multiplied by
            // projectiles per shot and shots per volley.
            SetupProjectile(((WeaponPartData)part).ProjectileId, ((WeaponPartData)part).ProjectileType,
               ((WeaponPartData)part).Projectilepershot, ((WeaponPartData)part).Shotpervolley);

            // Mana weapons never get the explosive tag, even when their projectile has a blast
            // radius; the interceptor tag follows IsNullifyable and the piercing tag follows the
            // projectile's piercing flag.
            bool isMana = part.Tags.Contains(PartAndProjectileTag.Mana);
            bool isExplosive = !part.Tags.Contains(PartAndProjectileTag.Mana) &&
               ProjectilesDataManager.Inst.GetBlastRadiusByID(((WeaponPartData)part).ProjectileId) > 0;
            bool isInterceptor = ((WeaponPartData)part).IsNullifyable;
            bool isPiercing = ProjectilesDataManager.Inst.GetPiercingByID(((WeaponPartData)part).ProjectileId);
            SetupWeaponTag(isMana, isExplosive, isInterceptor, isPiercing);

            if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }

            break;

         // Rider bays combine their own stats with those of the fighter they launch, found through
         // FighterID, and of that fighter's projectile; both the fighter and projectile sections
         // are switched on.
         case PartTypes.RiderBay:

            SetupPower(0, part.PowerGeneration, part.PowerConsumption);
            if (false == fighterGrp.activeSelf)
            {
               fighterGrp.SetActive(true);
            }
            if (false == projectileGrp.activeSelf)
            {
               projectileGrp.SetActive(true);
            }

            AppendCommonPartString(itemData.Weight, part);

            if (false == rangeRow.activeSelf)
            {
               rangeRow.SetActive(true);
            }
            // Range is printed without a unit here, unlike in the weapon case.
            rangeText.SetText(((RiderBayPartData)part).Range.ToString("N0", CultureInfo.InvariantCulture));

            if (false == fighterAmountRow.activeSelf)
            {
               fighterAmountRow.SetActive(true);
            }
            fighterAmountText.SetText(((RiderBayPartData)part).FighterAmount.ToString("N0", CultureInfo.InvariantCulture));

            // Training rows hide themselves when their value is not positive, so they do not rely
            // on the earlier reset; training time uses the seconds label and the three rates use
            // the per-second label.
            var trainingTimeData = ((RiderBayPartData)part).TrainingTime;
            if (trainingTimeData > 0)
            {
               if (false == trainingTimeRow.activeSelf)
               {
                  trainingTimeRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(trainingTimeData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               trainingTimeText.SetText(stringBuilder.ToString());
            }
            else if (trainingTimeRow.activeSelf)
            {
               trainingTimeRow.SetActive(false);
            }

            var trainingSupplyPerSecondData = ((RiderBayPartData)part).TrainingSupplyPerSecond;
            if (trainingSupplyPerSecondData > 0)
            {
               if (false == trainingSupplyPerSecondRow.activeSelf)
               {
                  trainingSupplyPerSecondRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(trainingSupplyPerSecondData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_persec"));
               trainingSupplyPerSecondText.SetText(stringBuilder.ToString());
            }
            else if (trainingSupplyPerSecondRow.activeSelf)
            {
               trainingSupplyPerSecondRow.SetActive(false);
            }

            var trainingAmmoPerSecondData = ((RiderBayPartData)part).TrainingAmmoPerSecond;
            if (trainingAmmoPerSecondData > 0)
            {
               if (false == trainingAmmoPerSecondRow.activeSelf)
               {
                  trainingAmmoPerSecondRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(trainingAmmoPerSecondData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_persec"));
               trainingAmmoPerSecondText.SetText(stringBuilder.ToString());
            }
            else if (trainingAmmoPerSecondRow.activeSelf)
            {
               trainingAmmoPerSecondRow.SetActive(false);
            }

            int trainingPowerPerSecondData = ((RiderBayPartData)part).TrainingPowerPerSecond;
            if (trainingPowerPerSecondData > 0)
            {
               if (false == trainingPowerPerSecondRow.activeSelf)
               {
                  trainingPowerPerSecondRow.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(trainingPowerPerSecondData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_persec"));
               trainingPowerPerSecondText.SetText(stringBuilder.ToString());
            }
            else if (trainingPowerPerSecondRow.activeSelf)
            {
               trainingPowerPerSecondRow.SetActive(false);
            }

            var fighterDefinitonId = ((RiderBayPartData)part).FighterID;

            // Fighter groups follow the same show-or-hide pattern; the fighter's return range
            // fills the fighter range group.
            int trfngClampData = ParasiteFighterDataManager.Inst.GetReturnRangeByID(fighterDefinitonId);
            if (trfngClampData > 0)
            {
               if (false == fighterRangeGrp.activeSelf)
               {
                  fighterRangeGrp.SetActive(true);
               }
               fighterRangeText.SetText(trfngClampData.ToString("N0", CultureInfo.InvariantCulture));
            }
            else if (fighterRangeGrp.activeSelf)
            {
               fighterRangeGrp.SetActive(false);
            }
            int firingArcFtData = ParasiteFighterDataManager.Inst.GetFiringArcByID(fighterDefinitonId);
            if (firingArcFtData > 0)
            {
               if (false == fighterArcGrp.activeSelf)
               {
                  fighterArcGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(firingArcFtData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_degree"));
               fighterArcText.SetText(stringBuilder.ToString());
            }
            else if (fighterArcGrp.activeSelf)
            {
               fighterArcGrp.SetActive(false);
            }

            float reloadTimeData = ParasiteFighterDataManager.Inst.GetCooldownBetweenVolleyByID(fighterDefinitonId);
            if (reloadTimeData > 0)
            {
               if (false == fighterReloadGrp.activeSelf)
               {
                  fighterReloadGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(reloadTimeData.ToString("N2", CultureInfo.InvariantCulture));
               stringBuilder.Append(" ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               fighterReloadText.SetText(stringBuilder.ToString());
            }
            else if (fighterReloadGrp.activeSelf)
            {
               fighterReloadGrp.SetActive(false);
            }

            int hitpointData = ParasiteFighterDataManager.Inst.GetHitpointByID(fighterDefinitonId);
            int hitpointRegenData = ParasiteFighterDataManager.Inst.GetIntegrityRegenerationPerSecondByID(fighterDefinitonId);
            // Hit points and regeneration share a group that appears if either is positive: 120
            // with 2 regeneration gives "120" plus a green " (+2/" seconds ")".
            if (hitpointData > 0 || hitpointRegenData > 0)
            {
               if (false == fighterHitpointGrp.activeSelf)
               {
                  fighterHitpointGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(hitpointData.ToString("N0", CultureInfo.InvariantCulture));
               if (hitpointRegenData > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\"> (+");
                  stringBuilder.Append(hitpointRegenData.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append("/");
                  stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
                  stringBuilder.Append( ")</style>");
               }
               fighterHitpointText.SetText(stringBuilder.ToString());
            }
            else if (fighterHitpointGrp.activeSelf)
            {
               fighterHitpointGrp.SetActive(false);
            }

            int damageResistData = ParasiteFighterDataManager.Inst.GetDamageResistanceByID(fighterDefinitonId);
            if (damageResistData > 0)
            {
               if (false == fighterDamageResistGrp.activeSelf)
               {
                  fighterDamageResistGrp.SetActive(true);
               }
               fighterDamageResistText.SetText(damageResistData.ToString("N0", CultureInfo.InvariantCulture) + "%");
            }
            else if (fighterDamageResistGrp.activeSelf)
            {
               fighterDamageResistGrp.SetActive(false);
            }

            int shiledCapacityData = ParasiteFighterDataManager.Inst.GetShieldCapacityByID(fighterDefinitonId);
            int shRechargeData = ParasiteFighterDataManager.Inst.GetRechargeRateByID(fighterDefinitonId);
            if (shiledCapacityData > 0 || shRechargeData > 0)
            {
               if (false == fighterShieldGrp.activeSelf)
               {
                  fighterShieldGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(shiledCapacityData.ToString("N0", CultureInfo.InvariantCulture));
               if (shRechargeData > 0)
               {
                  stringBuilder.Append("<style=\"lawngreen\"> (+");
                  stringBuilder.Append(shRechargeData.ToString("N0", CultureInfo.InvariantCulture));
                  stringBuilder.Append("/");
                  stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
                  stringBuilder.Append( ")</style>");
               }
               fighterShieldText.SetText(stringBuilder.ToString());
            }
            else if (fighterShieldGrp.activeSelf)
            {
               fighterShieldGrp.SetActive(false);
            }

            int massData = ParasiteFighterDataManager.Inst.GetMassByID(fighterDefinitonId);
            int propulsionData = ParasiteFighterDataManager.Inst.GetPropulsionByID(fighterDefinitonId);
            if (propulsionData > 0)
            {
               // Speed estimate: propulsion divided by 0.8, minus propulsion times one fixed
               // physics step, divided by mass, then multiplied by 3.6, the factor from metres per
               // second to kilometres per hour. With propulsion 1000, mass 100 and a fixed step of
               // 0.02: (1250 − 20) / 100 = 12.3, × 3.6 = 44.28, shown as "44".
               float calculatedSpeed = ((propulsionData / 0.8f) - Time.fixedDeltaTime * propulsionData) / massData;
               if (false == fighterSpeedGrp.activeSelf)
               {
                  fighterSpeedGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append((calculatedSpeed * 3.6f).ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append( " ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour"));
               fighterSpeedText.SetText(stringBuilder.ToString());
            }
            else if (fighterSpeedGrp.activeSelf)
            {
               fighterSpeedGrp.SetActive(false);
            }

            int torqueData = ParasiteFighterDataManager.Inst.GetTorqueByID(fighterDefinitonId);
            if (torqueData > 0)
            {
               float inertiaTensorData = ProjectilesManager.Inst.GetFighterInertiaTensorById(fighterDefinitonId);
               // Turn rate uses the same shape with torque and the fighter's inertia tensor from
               // ProjectilesManager. Rad2Deg turns the result into degrees per second, and
               // dividing by 6 gives rounds per minute (60 s per minute over 360 degrees per
               // round). With torque 10, inertia 100 and a step of 0.02: (12.5 − 0.2) / 100 =
               // 0.123, about 7.05 degrees per second, / 6 gives "1.17".
               float calculatedAngularSpeed = ((torqueData / 0.8f) - Time.fixedDeltaTime * torqueData) / inertiaTensorData * Mathf.Rad2Deg;
               if (false == fighterTurnRateGrp.activeSelf)
               {
                  fighterTurnRateGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append((calculatedAngularSpeed / 6).ToString("N2", CultureInfo.InvariantCulture));
               stringBuilder.Append( " ");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin"));
               fighterTurnRateText.SetText(stringBuilder.ToString());
            }
            else if (fighterTurnRateGrp.activeSelf)
            {
               fighterTurnRateGrp.SetActive(false);
            }

            int ammoStorageData = ParasiteFighterDataManager.Inst.GetAmmoStorageByID(fighterDefinitonId);
            int ammoPerVolleyData = ParasiteFighterDataManager.Inst.GetAmmoPerVolleyByID(fighterDefinitonId);
            // The ammo detail reads "storage/per-volley", such as "60/2", and appears if either
            // value is positive.
            if (ammoStorageData > 0 || ammoPerVolleyData > 0)
            {
               if (false == fighterAmmoDetailGrp.activeSelf)
               {
                  fighterAmmoDetailGrp.SetActive(true);
               }
               stringBuilder.Clear();
               stringBuilder.Append(ammoStorageData.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append(ammoPerVolleyData.ToString("N0", CultureInfo.InvariantCulture));
               fighterAmmoDetailText.SetText(stringBuilder.ToString());
            }
            else if (fighterAmmoDetailGrp.activeSelf)
            {
               fighterAmmoDetailGrp.SetActive(false);
            }

            var projectileIDData = ParasiteFighterDataManager.Inst.GetProjectileIDByID(fighterDefinitonId);
            var projectileTypeData = ParasiteFighterDataManager.Inst.GetProjectileTypesByID(fighterDefinitonId);
            int projectilePerShotData = ParasiteFighterDataManager.Inst.GetProjectilePerShotByID(fighterDefinitonId);
            int shotPerVolleyData = ParasiteFighterDataManager.Inst.GetShotPerVolleyByID(fighterDefinitonId);
            // The fighter's own projectile fills the projectile section, using the fighter's
            // projectiles per shot and shots per volley.
            SetupProjectile(projectileIDData, projectileTypeData, projectilePerShotData, shotPerVolleyData);

            // The tags mix sources: mana comes from the rider bay's own tags, explosive and
            // piercing from the fighter's projectile, and interceptor from the fighter's
            // nullifyable flag.
            bool isMana_rider = part.Tags.Contains(PartAndProjectileTag.Mana);
            bool isExplosive_rider = !part.Tags.Contains(PartAndProjectileTag.Mana) &&
               ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileIDData) > 0;
            bool isInterceptor_rider = ParasiteFighterDataManager.Inst.GetIsNullifyableByID(fighterDefinitonId);
            bool isPiercing_rider = ProjectilesDataManager.Inst.GetPiercingByID(projectileIDData);
            SetupWeaponTag(isMana_rider, isExplosive_rider, isInterceptor_rider, isPiercing_rider);

            if (((RiderBayPartData)part).ExplosionDamage > 0)
            {
               if (false == explosiveGrp.activeSelf)
               {
                  explosiveGrp.SetActive(true);
               }
               SetExplosionDetailText(((RiderBayPartData)part).ExplosionDamage, ((RiderBayPartData)part).BlastRadius);
            }
            else if (explosiveGrp.activeSelf)
            {
               explosiveGrp.SetActive(false);
            }

            break;

         default:
            break;
      }
   }

   /// <summary>
   /// Hides the tag row and all six badges. Display paths call it first because the two tag setters
   /// do not switch off the badges in their own group whose flags are false.
   /// </summary>
   private void DisableTagRow()
   {
      if (tagRow.activeSelf)
      {
         tagRow.SetActive(false);
      }
      if (dampeningTag.activeSelf)
      {
         dampeningTag.SetActive(false);
      }
      if (denyPenTag.activeSelf)
      {
         denyPenTag.SetActive(false);
      }
      if (manaTag.activeSelf)
      {
         manaTag.SetActive(false);
      }
      if (explosiveTag.activeSelf)
      {
         explosiveTag.SetActive(false);
      }
      if (interceptorTag.activeSelf)
      {
         interceptorTag.SetActive(false);
      }
      if (piercingTag.activeSelf)
      {
         piercingTag.SetActive(false);
      }
   }

   /// <summary>
   /// Shows the dampening and deny-penetration badges for protection parts and hides the four
   /// weapon badges. A false flag leaves its badge as it was, so DisableTagRow must have run
   /// before.
   /// </summary>
   private void SetupProtectionTag(bool isDampening, bool isDenyPen)
   {
      if (isDampening || isDenyPen)
      {
         if (!tagRow.activeSelf)
         {
            tagRow.SetActive(true);
         }
      }
      if (isDampening)
      {
         if (!dampeningTag.activeSelf)
         {
            dampeningTag.SetActive(true);
         }
      }
      if (isDenyPen)
      {
         if (!denyPenTag.activeSelf)
         {
            denyPenTag.SetActive(true);
         }
      }

      if (manaTag.activeSelf)
      {
         manaTag.SetActive(false);
      }
      if (explosiveTag.activeSelf)
      {
         explosiveTag.SetActive(false);
      }
      if (interceptorTag.activeSelf)
      {
         interceptorTag.SetActive(false);
      }
      if (piercingTag.activeSelf)
      {
         piercingTag.SetActive(false);
      }
   }

   /// <summary>
   /// Counterpart of SetupProtectionTag for weapons and rider bays: the row appears when any of the
   /// four flags is set, the protection badges are hidden, and each true flag shows its badge.
   /// </summary>
   private void SetupWeaponTag(bool isMana, bool isExplosive, bool isInterceptor, bool isPiercing)
   {
      if (isMana || isExplosive || isInterceptor || isPiercing)
      {
         if (!tagRow.activeSelf)
         {
            tagRow.SetActive(true);
         }
      }

      if (dampeningTag.activeSelf)
      {
         dampeningTag.SetActive(false);
      }
      if (denyPenTag.activeSelf)
      {
         denyPenTag.SetActive(false);
      }

      if (isMana)
      {
         if (!manaTag.activeSelf)
         {
            manaTag.SetActive(true);
         }
      }
      if (isExplosive)
      {
         if (!explosiveTag.activeSelf)
         {
            explosiveTag.SetActive(true);
         }
      }
      if (isInterceptor)
      {
         if (!interceptorTag.activeSelf)
         {
            interceptorTag.SetActive(true);
         }
      }
      if (isPiercing)
      {
         if (!piercingTag.activeSelf)
         {
            piercingTag.SetActive(true);
         }
      }
   }

   /// <summary>
   /// Fills the projectile section from ProjectilesDataManager for one projectile ID. Each group
   /// shows when its value applies and hides otherwise, so the section needs no earlier reset.
   /// </summary>
   private void SetupProjectile(string projectileID, ProjectileTypes projectileType, int projectilePerShot, int shotPerVolley)
   {
      int damageData = ProjectilesDataManager.Inst.GetDamageByID(projectileID);
      if (damageData > 0)
      {
         if (false == projectileDamageGrp.activeSelf)
         {
            projectileDamageGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(damageData.ToString("N0", CultureInfo.InvariantCulture));
         // Multipliers above 1 are appended: damage 50 with 2 projectiles per shot and 3 shots per
         // volley reads "50 x 2 x 3", while with 1 and 1 it reads "50". These counts use plain
         // ToString rather than the N0 format.
         if (projectilePerShot > 1)
         {
            stringBuilder.Append(" x " + projectilePerShot.ToString());
         }
         if (shotPerVolley > 1)
         {
            stringBuilder.Append(" x " + shotPerVolley.ToString());
         }
         projectileDamageText.SetText(stringBuilder.ToString());
      }
      else if (projectileDamageGrp.activeSelf)
      {
         projectileDamageGrp.SetActive(false);
      }

      int blastRadiusData = ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID);
      if (blastRadiusData > 0)
      {
         if (false == projectileBlastRadiusGrp.activeSelf)
         {
            projectileBlastRadiusGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(blastRadiusData.ToString("N0", CultureInfo.InvariantCulture));
         stringBuilder.Append(" ");
         stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter"));
         projectileBlastRadiusText.SetText(stringBuilder.ToString());
      }
      else if (projectileBlastRadiusGrp.activeSelf)
      {
         projectileBlastRadiusGrp.SetActive(false);
      }

      int crewDamageData = ProjectilesDataManager.Inst.GetCrewDamageByID(projectileID);
      if (crewDamageData > 0)
      {
         if (false == projectileCrewDamageGrp.activeSelf)
         {
            projectileCrewDamageGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(crewDamageData.ToString("N0", CultureInfo.InvariantCulture));
         // Crew damage is multiplied only by projectiles per shot, not by shots per volley.
         if (projectilePerShot > 1)
         {
            stringBuilder.Append(" x " + projectilePerShot.ToString());
         }
         projectileCrewDamageText.SetText(stringBuilder.ToString());
      }
      else if (projectileCrewDamageGrp.activeSelf)
      {
         projectileCrewDamageGrp.SetActive(false);
      }

      int hpData = ProjectilesDataManager.Inst.GetHitpointByID(projectileID);
      if (hpData > 0)
      {
         if (false == projectileIntegrityGrp.activeSelf)
         {
            projectileIntegrityGrp.SetActive(true);
         }
         projectileIntegrityText.SetText(hpData.ToString("N0", CultureInfo.InvariantCulture));
      }
      else if (projectileIntegrityGrp.activeSelf)
      {
         projectileIntegrityGrp.SetActive(false);
      }

      // Beam and lance projectiles never show a speed; other types estimate it with the same
      // formula as the fighter speed, in km/h.
      if (projectileType == ProjectileTypes.Beam || projectileType == ProjectileTypes.Lance)
      {
         if (projectileSpeedGrp.activeSelf)
         {
            projectileSpeedGrp.SetActive(false);
         }
      }
      else
      {
         int massData = ProjectilesDataManager.Inst.GetMassByID(projectileID);
         int propulsionData = ProjectilesDataManager.Inst.GetPropulsionByID(projectileID);
         if (propulsionData > 0)
         {
            float calculatedSpeed = ((propulsionData / 0.8f) - Time.fixedDeltaTime * propulsionData) / massData;
            if (false == projectileSpeedGrp.activeSelf)
            {
               projectileSpeedGrp.SetActive(true);
            }
            stringBuilder.Clear();
            stringBuilder.Append((calculatedSpeed * 3.6f).ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append( " ");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour"));
            projectileSpeedText.SetText(stringBuilder.ToString());
         }
         else if (projectileSpeedGrp.activeSelf)
         {
            projectileSpeedGrp.SetActive(false);
         }
      }

      // Turn rate is shown only for missiles with a positive turn rate, printed as stored with the
      // rounds-per-minute label.
      if (projectileType != ProjectileTypes.Missile || ProjectilesDataManager.Inst.GetTurnRateByID(projectileID) <= 0) 
      {
         if (projectileTurnRateGrp.activeSelf)
         {
            projectileTurnRateGrp.SetActive(false);
         }
      }
      else
      {
         if (false == projectileTurnRateGrp.activeSelf)
         {
            projectileTurnRateGrp.SetActive(true);
         }
         int turnRateData = ProjectilesDataManager.Inst.GetTurnRateByID(projectileID);
         stringBuilder.Clear();
         stringBuilder.Append(turnRateData.ToString("N0", CultureInfo.InvariantCulture));
         stringBuilder.Append( " ");
         stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin"));
         projectileTurnRateText.SetText(stringBuilder.ToString());
      }

      int shieldCapacityData = ProjectilesDataManager.Inst.GetShieldCapacityByID(projectileID);
      int rechargeRateData = ProjectilesDataManager.Inst.GetRechargeRateByID(projectileID);
      // Shown when capacity is positive or recharge is nonzero. A positive recharge adds a green "
      // (+n/" seconds ")" suffix; a negative one adds a tomato suffix whose minus comes from the
      // number, so 50 with -3 reads "50 -3/" plus the seconds label.
      if (shieldCapacityData > 0 || rechargeRateData != 0)
      {
         if (false == projectileShieldAndRechargeGrp.gameObject.activeSelf)
         {
            projectileShieldAndRechargeGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(shieldCapacityData.ToString("N0", CultureInfo.InvariantCulture));
         if (rechargeRateData > 0)
         {
            stringBuilder.Append("<style=\"lawngreen\"> (+");
            stringBuilder.Append(rechargeRateData.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append("/");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( ")</style>");
         }
         else if (rechargeRateData < 0)
         {
            stringBuilder.Append("<style=\"tomato\"> ");
            stringBuilder.Append(rechargeRateData.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append( "/");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( "</style>");
         }
         projectileShieldAndRechargeText.SetText(stringBuilder.ToString());
      }
      else if (projectileShieldAndRechargeGrp.activeSelf)
      {
         projectileShieldAndRechargeGrp.SetActive(false);
      }

      int piercingData = ProjectilesDataManager.Inst.GetArmorPiercingByID(projectileID);
      if (piercingData > 0)
      {
         if (false == projectileArmorPiercingGrp.activeSelf)
         {
            projectileArmorPiercingGrp.SetActive(true);
         }
         projectileArmorPiercingText.SetText(piercingData.ToString("N0", CultureInfo.InvariantCulture) + "%");
      }
      else if (projectileArmorPiercingGrp.activeSelf)
      {
         projectileArmorPiercingGrp.SetActive(false);
      }

      int resistanceData = ProjectilesDataManager.Inst.GetDamageResistanceByID(projectileID);
      if (resistanceData > 0)
      {
         if (false == projectileResistanceGrp.activeSelf)
         {
            projectileResistanceGrp.SetActive(true);
         }
         projectileResistanceText.SetText(resistanceData.ToString("N0", CultureInfo.InvariantCulture) + "%");
      }
      else if (projectileResistanceGrp.activeSelf)
      {
         projectileResistanceGrp.SetActive(false);
      }
      
      // Time to full damage is a float formatted with N0, so it is rounded to whole seconds.
      float ttfdData = ProjectilesDataManager.Inst.GetTimeToFullDamageByID(projectileID);
      if (ttfdData > 0)
      {
         if (false == projectileTimeToFullDamageGrp.activeSelf)
         {
            projectileTimeToFullDamageGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(ttfdData.ToString("N0", CultureInfo.InvariantCulture));
         stringBuilder.Append( " ");
         stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
         projectileTimeToFullDamageText.SetText(stringBuilder.ToString());
      }
      else if (projectileTimeToFullDamageGrp.activeSelf)
      {
         projectileTimeToFullDamageGrp.SetActive(false);
      }

      int sensorRange = ProjectilesDataManager.Inst.GetSensorRangeByID(projectileID);
      if (sensorRange > 0)
      {
         if (false == projectileSensorRangeGrp.activeSelf)
         {
            projectileSensorRangeGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(sensorRange.ToString("N0", CultureInfo.InvariantCulture));
         stringBuilder.Append(" ");
         stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter"));
         projectileSensorRangeText.SetText(stringBuilder.ToString());
      }
      else if (projectileSensorRangeGrp.activeSelf)
      {
         projectileSensorRangeGrp.SetActive(false);
      }

      int armedRadiusData = ProjectilesDataManager.Inst.GetArmedRadiusByID(projectileID);
      if (armedRadiusData > 0)
      {
         if (false == projectileArmedRadiusGrp.activeSelf)
         {
            projectileArmedRadiusGrp.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(armedRadiusData.ToString("N0", CultureInfo.InvariantCulture));
         stringBuilder.Append( " ");
         stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter"));
         projectileArmedRadiusText.SetText(stringBuilder.ToString());
      }
      else if (projectileArmedRadiusGrp.activeSelf)
      {
         projectileArmedRadiusGrp.SetActive(false);
      }
   }

   /// <summary>
   /// Writes the localized part-type title and picks the matching type icon; weapons also append "
   /// - " and their localized PartClass. For a type without a case the title is empty and the icon
   /// keeps its previous sprite.
   /// </summary>
   private void SetupPartTypeTextAndIcons(BasePartData part, ItemQuality quality)
   {
      stringBuilder.Clear();
      switch (part.PartType)
      {
         case PartTypes.Weapon:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_weapon"));
            stringBuilder.Append(" - ");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(part.PartClass));
            typeIcon.sprite = weaponIcon;
            break;
         case PartTypes.Engine:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_engine"));
            typeIcon.sprite = engineIcon; 
            break;
         case PartTypes.Protection:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_protection"));
            typeIcon.sprite = protectionIcon; 
            break;
         case PartTypes.PowerPlant:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_powerplant"));
            typeIcon.sprite = powerplantIcon; 
            break;
         case PartTypes.Storage:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_storage"));
            typeIcon.sprite = storageIcon; 
            break;
         case PartTypes.Command:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_command"));
            typeIcon.sprite = commandIcon; 
            break;
         case PartTypes.Utility:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_utility"));
            typeIcon.sprite = utilityIcon; 
            break;
         case PartTypes.RiderBay:
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("shipparts_riderbay"));
            typeIcon.sprite = riderBayIcon; 
            break;
         default:
            break;
      }

      string toalTypeTitleText = stringBuilder.ToString();

      typeTitleText.SetText(toalTypeTitleText);

      // The durability group gets the width the title leaves free out of 530 units, so a title 180
      // units wide leaves 350. GetPreferredValues measures the string with the text component's
      // current font settings.
      durabilityIconGrp.sizeDelta = new Vector2(530f - typeTitleText.GetPreferredValues(toalTypeTitleText).x,
         durabilityIconGrp.sizeDelta.y);
   }

   /// <summary>
   /// Each placement icon is set to whether the part type may be placed in the matching grid type;
   /// SetActive is called only when the state changes.
   /// </summary>
   private void SetupPlacementPanelFromPartType(PartTypes partType)
   {
      bool exteriorActive = BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Exterior, partType);
      if (exteriorActive != exteriorPlacement.activeSelf)
      {
         exteriorPlacement.SetActive(exteriorActive);
      }
      bool platingActive = BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Plating, partType);
      if (platingActive != platingPlacement.activeSelf)
      {
         platingPlacement.SetActive(platingActive);
      }
      bool storageActive = BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Storage, partType);
      if (storageActive != storagePlacement.activeSelf)
      {
         storagePlacement.SetActive(storageActive);
      }
      bool interiorActive = BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Interior, partType);
      if (interiorActive != interiorPlacement.activeSelf)
      {
         interiorPlacement.SetActive(interiorActive);
      }
      bool engineActive = BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Engine, partType);
      if (engineActive != enginePlacement.activeSelf)
      {
         enginePlacement.SetActive(engineActive);
      }
   }

   /// <summary>
   /// Shows power as either a storage row or a generation/consumption figure, with the net flow
   /// equal to generation minus consumption. With storage, the energy row shows the stored amount
   /// plus the net flow, and the consumption text is hidden. Without storage, a positive net goes
   /// to the energy row, a negative net goes to the consumption text, and a zero net shows neither.
   /// </summary>
   private void SetupPower(int powerStorage, int powerGeneration, int powerConsumption)
   {
      var totalPower = powerGeneration - powerConsumption;

      if (powerStorage > 0)
      {
         if (powerConsumtionImage.gameObject.activeSelf)
         {
            powerConsumtionImage.gameObject.SetActive(false);
         }
         if (powerConsumtionText.gameObject.activeSelf)
         {
            powerConsumtionText.gameObject.SetActive(false);
         }

         if (false == energyRow.gameObject.activeSelf)
         {
            energyRow.SetActive(true);
         }
         stringBuilder.Clear();
         stringBuilder.Append(powerStorage.ToString("N0", CultureInfo.InvariantCulture));

         // For example, storage 500 with generation 10 and consumption 25 gives a net of -15 and
         // the text "500" followed by a tomato " -15/" seconds; a zero net leaves just "500".
         if (totalPower > 0)
         {
            stringBuilder.Append("<style=\"lawngreen\"> (+");
            stringBuilder.Append(totalPower.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append("/");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( ")</style>");
         }
         else if (totalPower < 0)
         {
            stringBuilder.Append("<style=\"tomato\"> ");
            stringBuilder.Append(totalPower.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append("/");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( "</style>");
         }
         energyText.SetText(stringBuilder.ToString());
      }
      else
      {
         if (energyRow.gameObject.activeSelf)
         {
            energyRow.SetActive(false);
         }

         stringBuilder.Clear();
         // In the no-storage branch the energy row was hidden just above, and it comes back only
         // for a positive net.
         if (totalPower == 0)
         {
            if (powerConsumtionImage.gameObject.activeSelf)
            {
               powerConsumtionImage.gameObject.SetActive(false);
            }
            if (powerConsumtionText.gameObject.activeSelf)
            {
               powerConsumtionText.gameObject.SetActive(false);
            }
         }
         else if (totalPower > 0)
         {
            if (false == energyRow.gameObject.activeSelf)
            {
               energyRow.SetActive(true);
            }

            stringBuilder.Append("<style=\"lawngreen\"> +");
            stringBuilder.Append(totalPower.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append("/");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( "</style>");
            energyText.SetText(stringBuilder.ToString());

            // Positive net with consumption: generation 30 and consumption 10 give "+20/" seconds
            // in the energy row, plus the raw consumption "10/" seconds in tomato beside the
            // common stats.
            if (powerConsumption > 0)
            {
               if (false == powerConsumtionImage.gameObject.activeSelf)
               {
                  powerConsumtionImage.gameObject.SetActive(true);
               }
               if (false == powerConsumtionText.gameObject.activeSelf)
               {
                  powerConsumtionText.gameObject.SetActive(true);
               }

               stringBuilder.Clear();
               stringBuilder.Append("<style=\"tomato\"> ");
               stringBuilder.Append(powerConsumption.ToString("N0", CultureInfo.InvariantCulture));
               stringBuilder.Append("/");
               stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
               stringBuilder.Append( "</style>");
               powerConsumtionText.SetText(stringBuilder.ToString());
            }
            else
            {
               if (powerConsumtionImage.gameObject.activeSelf)
               {
                  powerConsumtionImage.gameObject.SetActive(false);
               }
               if (powerConsumtionText.gameObject.activeSelf)
               {
                  powerConsumtionText.gameObject.SetActive(false);
               }
            }
         }
         else // totalPower < 0
         {
            // Negative net: generation 0 and consumption 8 give " -8/" seconds in the consumption
            // text, carrying the sign of the net figure.
            if (false == powerConsumtionImage.gameObject.activeSelf)
            {
               powerConsumtionImage.gameObject.SetActive(true);
            }
            if (false == powerConsumtionText.gameObject.activeSelf)
            {
               powerConsumtionText.gameObject.SetActive(true);
            }

            stringBuilder.Append("<style=\"tomato\"> ");
            stringBuilder.Append(totalPower.ToString("N0", CultureInfo.InvariantCulture));
            stringBuilder.Append("/");
            stringBuilder.Append( LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            stringBuilder.Append( "</style>");
            powerConsumtionText.SetText(stringBuilder.ToString());
         }
      }
   }

   /// <summary>
   /// Switches between the plain-item layout (true) and the ship-part layout (false). The item
   /// layout hides every part section: stats, tags, projectile, fighter, explosion, placements and
   /// common stats. The part layout restores only description, integrity and the main status
   /// parent, because DisplayPartDetail turns common stats and placements back on itself. Both
   /// branches hide stack size, durability and condition, so calling this after
   /// DisplayKeyItemDetail would hide the stack size that call showed.
   /// </summary>
   public void SetLayoutToDisplayKeyItem(bool isKeyItem)
   {
      if (isKeyItem)
      {
         DisactiveMainStatusRows();
         DisableTagRow();

         if (!descriptionText.gameObject.activeSelf)
         {
            descriptionText.gameObject.SetActive(true);
         }

         if (integrityText.gameObject.activeSelf)
         {
            integrityText.gameObject.SetActive(false);
         }
         if (projectileGrp.activeSelf)
         {
            projectileGrp.SetActive(false);
         }

         if (fighterGrp.activeSelf)
         {
            fighterGrp.SetActive(false);
         }

         if (explosiveGrp.activeSelf)
         {
            explosiveGrp.SetActive(false);
         }

         if (placementsGrp.activeSelf)
         {
            placementsGrp.SetActive(false);
         }

         if (commondStatsGrp.activeSelf)
         {
            commondStatsGrp.SetActive(false);
         }

         if (mainStatusGrpR.activeSelf)
         {
            mainStatusGrpR.SetActive(false);
         }

         if (stackSizeGrp.activeSelf)
         {
            stackSizeGrp.SetActive(false);
         }

         if (durabilityIconGrp.gameObject.activeSelf)
         {
            durabilityIconGrp.gameObject.SetActive(false);
         }

         if (conditionIcon.gameObject.activeSelf)
         {
            conditionIcon.gameObject.SetActive(false);
         }

         qualityIcon.text = string.Empty;
      }
      else
      {
         if (!descriptionText.gameObject.activeSelf)
         {
            descriptionText.gameObject.SetActive(true);
         }

         if (!integrityText.gameObject.activeSelf)
         {
            integrityText.gameObject.SetActive(true);
         }

         if (!mainStatusGrpR.gameObject.activeSelf)
         {
            mainStatusGrpR.SetActive(true);
         }

         if (stackSizeGrp.gameObject.activeSelf)
         {
            stackSizeGrp.SetActive(false);
         }

         if (durabilityIconGrp.gameObject.activeSelf)
         {
            durabilityIconGrp.gameObject.SetActive(false);
         }
         
         if (conditionIcon.gameObject.activeSelf)
         {
            conditionIcon.gameObject.SetActive(false);
         }

         qualityIcon.text = string.Empty;
      }
   }

   /// <summary>
   /// Hides every main-status row the part cases can show, officer rows included, but not the
   /// projectile, fighter or explosion groups, which are handled separately. DisplayPartDetail and
   /// the key-item layout both call it before filling anything.
   /// </summary>
   public void DisactiveMainStatusRows()
   {
      if (repairTeamRow.gameObject.activeSelf)
      {
         repairTeamRow.SetActive(false);
      }

      if (manaWeaponDamageRow.gameObject.activeSelf)
      {
         manaWeaponDamageRow.SetActive(false);
      }

      if (materialGenerationRow.gameObject.activeSelf)
      {
         materialGenerationRow.SetActive(false);
      }

      if (fuelStorageRow.gameObject.activeSelf)
      {
         fuelStorageRow.SetActive(false);
      }

      if (fuelGenerationRow.gameObject.activeSelf)
      {
         fuelGenerationRow.SetActive(false);
      }

      if (boardingDamageRow.gameObject.activeSelf)
      {
         boardingDamageRow.SetActive(false);
      }

      if (boardingRangeRow.gameObject.activeSelf)
      {
         boardingRangeRow.SetActive(false);
      }

      if (passiveRepairRow.gameObject.activeSelf)
      {
         passiveRepairRow.SetActive(false);
      }

      if (activeRepairRow.gameObject.activeSelf)
      {
         activeRepairRow.SetActive(false);
      }

      if (shipAccuracyRow.gameObject.activeSelf)
      {
         shipAccuracyRow.SetActive(false);
      }

      if (shipTravelMoralePerSecRow.gameObject.activeSelf)
      {
         shipTravelMoralePerSecRow.SetActive(false);
      }

      if (shipBattleMoralePerSecRow.gameObject.activeSelf)
      {
         shipBattleMoralePerSecRow.SetActive(false);
      }

      if (explosiveRadiusAddRow.gameObject.activeSelf)
      {
         explosiveRadiusAddRow.SetActive(false);
      }

      if (ammoStorageRow.gameObject.activeSelf)
      {
         ammoStorageRow.SetActive(false);
      }

      if (crewCapacityRow.gameObject.activeSelf)
      {
         crewCapacityRow.SetActive(false);
      }

      if (crewRegenerateRow.gameObject.activeSelf)
      {
         crewRegenerateRow.SetActive(false);
      }

      if (officerTypeRowVIP.gameObject.activeSelf)
      {
         officerTypeRowVIP.SetActive(false);
      }
      if (officerTypeRowCaptain.gameObject.activeSelf)
      {
         officerTypeRowCaptain.SetActive(false);
      }
      if (officerTypeRowGunner.gameObject.activeSelf)
      {
         officerTypeRowGunner.SetActive(false);
      }
      if (officerTypeRowNavigator.gameObject.activeSelf)
      {
         officerTypeRowNavigator.SetActive(false);
      }
      if (officerTypeRowEngineer.gameObject.activeSelf)
      {
         officerTypeRowEngineer.SetActive(false);
      }
      if (officerTypeRowQuartermaster.gameObject.activeSelf)
      {
         officerTypeRowQuartermaster.SetActive(false);
      }
      if (officerTypeRowNPC.gameObject.activeSelf)
      {
         officerTypeRowNPC.SetActive(false);
      }

      //Engine
      if (thrustRow.gameObject.activeSelf)
      {
         thrustRow.SetActive(false);
      }

      if (turnRow.gameObject.activeSelf)
      {
         turnRow.SetActive(false);
      }

      if (maneuverRow.gameObject.activeSelf)
      {
         maneuverRow.SetActive(false);
      }

      if (driveReadyingTimeRow.gameObject.activeSelf)
      {
         driveReadyingTimeRow.SetActive(false);
      }

      if (drivePrimingTimeRow.gameObject.activeSelf)
      {
         drivePrimingTimeRow.SetActive(false);
      }

      if (accelerationFactorRow.gameObject.activeSelf)
      {
         accelerationFactorRow.SetActive(false);
      }

      if (maxCruisingDriveFactorRow.gameObject.activeSelf)
      {
         maxCruisingDriveFactorRow.SetActive(false);
      }

      //Storage
      if (supplyStorageRow.gameObject.activeSelf)
      {
         supplyStorageRow.SetActive(false);
      }

      if (supplyGenerationRow.gameObject.activeSelf)
      {
         supplyGenerationRow.SetActive(false);
      }

      if (cargoSpaceRow.gameObject.activeSelf)
      {
         cargoSpaceRow.SetActive(false);
      }

      if (materialStorageRow.gameObject.activeSelf)
      {
         materialStorageRow.SetActive(false);
      }

      if (maximumMoraleRow.gameObject.activeSelf)
      {
         maximumMoraleRow.SetActive(false);
      }

      if (protectedCrewRow.gameObject.activeSelf)
      {
         protectedCrewRow.SetActive(false);
      }

      if (boardingDefenseRow.gameObject.activeSelf)
      {
         boardingDefenseRow.SetActive(false);
      }
      //Protection

      if (shieldRow.gameObject.activeSelf)
      {
         shieldRow.SetActive(false);
      }
      if (powerRechargingRow.gameObject.activeSelf)
      {
         powerRechargingRow.SetActive(false);
      }
      if (resistanceRow.gameObject.activeSelf)
      {
         resistanceRow.SetActive(false);
      }
      if (regenerationRow.gameObject.activeSelf)
      {
         regenerationRow.SetActive(false);
      }
      if (dmgNegationRow.gameObject.activeSelf)
      {
         dmgNegationRow.SetActive(false);
      }
      if (selfHardeningRow.gameObject.activeSelf)
      {
         selfHardeningRow.SetActive(false);
      }

      //Weapon
      if (potencyRow.gameObject.activeSelf)
      {
         potencyRow.SetActive(false);
      }

      if (rangeRow.gameObject.activeSelf)
      {
         rangeRow.SetActive(false);
      }

      if (firingArcRow.gameObject.activeSelf)
      {
         firingArcRow.SetActive(false);
      }

      if (reloadRow.gameObject.activeSelf)
      {
         reloadRow.SetActive(false);
      }

      if (ammoPerShotRow.gameObject.activeSelf)
      {
         ammoPerShotRow.SetActive(false);
      }

      if (powerPerShotRow.gameObject.activeSelf)
      {
         powerPerShotRow.SetActive(false);
      }

      if (ammoAndPowerPerShotRow.gameObject.activeSelf)
      {
         ammoAndPowerPerShotRow.SetActive(false);
      }

      if (energyRow.gameObject.activeSelf)
      {
         energyRow.SetActive(false);
      }

      //Rider
      if (fighterAmountRow.gameObject.activeSelf)
      {
         fighterAmountRow.SetActive(false);
      }

      if (trainingTimeRow.gameObject.activeSelf)
      {
         trainingTimeRow.SetActive(false);
      }

      if (trainingSupplyPerSecondRow.gameObject.activeSelf)
      {
         trainingSupplyPerSecondRow.SetActive(false);
      }

      if (trainingAmmoPerSecondRow.gameObject.activeSelf)
      {
         trainingAmmoPerSecondRow.SetActive(false);
      }

      if (trainingPowerPerSecondRow.gameObject.activeSelf)
      {
         trainingPowerPerSecondRow.SetActive(false);
      }
   }
   /// <summary>
   /// Fills the plain-item layout: type title and icon, stack size, name, icon, description and
   /// item function. It does not hide the part sections itself; SetLayoutToDisplayKeyItem(true)
   /// does that.
   /// </summary>
   public void DisplayKeyItemDetail(ItemData itemData, int UUID)
   {
      //price
      cachePrice = itemData.MedianPrice;

      switch (itemData.Type)
      {
         case ItemTypes.Literature:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_literature"));
            typeIcon.sprite = literatureIcon;
            // Literature, quest key items and currency set the cached price to 0, so
            // SetRenderPanel hides the price tag for them.
            cachePrice = 0;
            break;
         case ItemTypes.KeyItem:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_quest"));
            typeIcon.sprite = questIcon;
            cachePrice = 0;
            break;
         case ItemTypes.Resource:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_resource"));
            typeIcon.sprite = resourceIcon;
            break;
         case ItemTypes.Material:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_material"));
            typeIcon.sprite = materialIcon;
            break;
         case ItemTypes.Component:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_component"));
            typeIcon.sprite = componentIcon;
            break;
         case ItemTypes.Consumable:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_consumable"));
            typeIcon.sprite = consumableIcon;
            break;
         case ItemTypes.Currency:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_currency"));
            typeIcon.sprite = currencyIcon;
            cachePrice = 0;
            break;
         case ItemTypes.Goods:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_goods"));
            typeIcon.sprite = goodsIcon;
            break;
         case ItemTypes.Permit:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_permit"));
            typeIcon.sprite = permitIcon;
            break;
         case ItemTypes.Valuable:
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_valuable"));
            typeIcon.sprite = valuableIcon;
            break;
         default:
            // Any type without its own case, including ShipPart, gets the treasury label and icon.
            typeTitleText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_treasury"));
            typeIcon.sprite = treasuryIcon;
            break;
      }

      // Only these seven types show a stack size; for the others the group stays as the layout
      // call left it, which is hidden.
      switch (itemData.Type)
      {
         case ItemTypes.Consumable:
         case ItemTypes.Component:
         case ItemTypes.Material:
         case ItemTypes.Resource:
         case ItemTypes.Goods:
         case ItemTypes.Permit:
         case ItemTypes.Valuable:
            //stackSize
            if (false == stackSizeGrp.gameObject.activeSelf)
            {
               stackSizeGrp.SetActive(true);
            }
            stackSizeText.SetText(itemData.StackSize.ToString("N0", CultureInfo.InvariantCulture));
            break;
         default:
            break;
      }

      //quality
      qualityIcon.text = "";
      // Uses a larger quality font than the 20 set by the UUID part display.
      qualityIcon.fontSize = 30f;

      // The name goes through the shared builder and is read straight back, giving the localized
      // short name unchanged.
      stringBuilder.Clear();
      stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName));

      string titleString = stringBuilder.ToString();
      partNameText.SetText(titleString);
      // GetItemIcon is keyed by item type, whereas the part displays use GetPartIcon keyed by part
      // type.
      iconImage.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
      iconImage.SetNativeSize();
      descriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortDescription));

      if (!string.IsNullOrEmpty(itemData.ItemFucntion))
      {
         if (!itemFunctionGrp.activeSelf)
         {
             itemFunctionGrp.SetActive(true);
         }
         string itemFunctionString = LocalizationManager.Inst.GetLocalizedValue(itemData.ItemFucntion);
         itemFunctionText.SetText(itemFunctionString);
      }
      else if (itemFunctionGrp.activeSelf)
      {
         itemFunctionGrp.SetActive(false);
      }
   }

   /// <summary>
   /// Forwards trading details to the price tag; a later SetRenderPanel call with showPriceTag true
   /// shows the tag as configured here.
   /// </summary>
   public void SetupPriceDetail(TradingItemButtonMode tradingMode, float offsetPrice, int price, bool isAvailable)
   {
      priceTag.SetupDetail(tradingMode, offsetPrice, price, isAvailable);
   }

   /// <summary>
   /// Shows or hides the tooltip. With showPriceTag false the tag is rebuilt as a view-only price
   /// from cachePrice, or hidden when that price is 0 or less; with true it is shown as
   /// SetupPriceDetail last set it. The price tag is set before the tooltip's SetRender call, and
   /// the callback is passed through unchanged.
   /// </summary>
   public void SetRenderPanel(bool active, bool showPriceTag = false, UnityAction startDisplayCallback = null)
   {
      if (false == showPriceTag)
      {
         if (cachePrice > 0)
         {
            priceTag.SetupDetail(TradingItemButtonMode.ViewOnly, 0, cachePrice, isAvailable: true);
            priceTag.gameObject.SetActive(true);
         }
         else
         {
            priceTag.gameObject.SetActive(false);
         }
      }
      else
      {
         priceTag.gameObject.SetActive(true);
      }

      tooltip.SetRender(active, startDisplayCallback);
   }

   /// <summary>
   /// Same view-only price refresh as SetRenderPanel's default branch, without touching the
   /// tooltip.
   /// </summary>
   public void ForceUpdatePriceDetail()
   {
      if (cachePrice > 0)
      {
         priceTag.SetupDetail(TradingItemButtonMode.ViewOnly, 0, cachePrice, isAvailable: true);
         priceTag.gameObject.SetActive(true);
      }
      else
      {
         priceTag.gameObject.SetActive(false);
      }
   }

   /// <summary>
   /// Prints integrity with the cached maximum when one is known, so 350 with a cached 500 gives
   /// "350 / 500". Before any part display, or after a part whose integrity is 0 or less, it prints
   /// just "350". Plain-item displays leave the cached maximum unchanged.
   /// </summary>
   public void SetIntegrityText(int txt)
   {
      if (cacheMaxIntegrity > 0)
      {
         integrityText.SetText(txt.ToString("N0", CultureInfo.InvariantCulture) + " / " + cacheMaxIntegrity.ToString("N0", CultureInfo.InvariantCulture)); 
      }
      else
      {
         integrityText.SetText(txt.ToString("N0", CultureInfo.InvariantCulture));
      }
   }

   /// <summary>
   /// Replaces the name text that the display calls set from the localized short name.
   /// </summary>
   public void SetTextName(string txt)
   {
      partNameText.SetText(txt);
   }

   /// <summary>
   /// Weight comes from the item data and is printed with N0 and the localized kilogram label, so
   /// 1250 gives "1,250" plus the label; size is SizeX, "x", SizeY, such as "2x3".
   /// </summary>
   private void AppendCommonPartString(int weight, BasePartData part)
   {
      weightText.SetText(weight.ToString("N0", CultureInfo.InvariantCulture) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilogram"));

      stringBuilder.Clear();
      stringBuilder.Append(part.SizeX);
      stringBuilder.Append("x");
      stringBuilder.Append(part.SizeY);
      sizeText.SetText(stringBuilder.ToString());
   }

   /// <summary>
   /// Both explosion values are wrapped in the tomato style and formatted with N0.
   /// </summary>
   private void SetExplosionDetailText(int explosionDamage, int blastRadius)
   {
      stringBuilder.Clear();
      stringBuilder.Append( "<style=\"tomato\">" + explosionDamage.ToString("N0", CultureInfo.InvariantCulture) +  "</style>");
      explosiveDamageText.SetText(stringBuilder.ToString());

      stringBuilder.Clear();
      stringBuilder.Append("<style=\"tomato\">" + blastRadius.ToString("N0", CultureInfo.InvariantCulture) + "</style>");
      explosiveRadiusText.SetText(stringBuilder.ToString());
   }

   /// <summary>
   /// Estimates weapon output as damage per projectile times projectiles fired per second over one
   /// volley cycle, where the cycle time is the volley cooldown plus Shotpervolley ×
   /// Cooldownbetweenshot. Without a blast radius: damage 40, 1 projectile per shot, 3 shots, 0.2 s
   /// between shots and 2 s between volleys give a 2.6 s cycle and a potency of 40 × 3 / 2.6 ≈
   /// 46.15.
   /// </summary>
   private float CalculateWeaponPotency(WeaponPartData data)
   {
      float firingTime = data.Shotpervolley * data.Cooldownbetweenshot;
      float totalTime = data.Cooldownbetweenvolley + firingTime;

      // Projectiles with a blast radius add splash: the blast area πr², then damage × √(area / 2)
      // / 2, scaled by the midpoint between 1 and the projectile's falloff factor. With radius 10,
      // damage 100 and falloff 0.5: area ≈ 314.16, √157.08 / 2 ≈ 6.27, splash ≈ 627, scale 0.75,
      // giving 100 + 470 = 570 per projectile; one shot per 2 s cycle gives 285.
      if (ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) > 0)
      {
         float blastArea = Mathf.PI * 
            ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) * 
            ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId);

         float splash = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * 
            ((Mathf.Sqrt(blastArea / 2f)) / 2f);

         float falloffA = Mathf.Lerp(1f, 
            ProjectilesDataManager.Inst.GetFalloffFactorByID(data.ProjectileId), 0.5f);

         float potencyNit = 
            (ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) + splash * falloffA)
            * ((data.Projectilepershot * data.Shotpervolley) / totalTime);

         return potencyNit;
      }
      else
      {
         // Projectilepershot × Shotpervolley is an integer divided by the float totalTime, so the
         // division is done in floating point.
         var potencyNol = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) 
            * ((data.Projectilepershot * data.Shotpervolley) / totalTime);

         return potencyNol;
      }
   }
}
