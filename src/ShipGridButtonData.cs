/*
 * Holds the state of one cell of the ship editor grid and paints that cell into the shared layer
 * textures owned by the ShipGridPanel passed to the constructor. Each drawing method writes the
 * pixel at Pos into one layer, such as type colour, parts, floors, bonding, highlight, clearance,
 * condition or quality. Layers sized by a part use its footprint, or 1 by 1 when the cell has no
 * part. Setting Part refreshes the cached item data and the weapon range indicator. Pos must be
 * set before Dependency, whose setter compares the two. Integrity changes during gameplay start a
 * red or green flash, which a caller advances each frame through UpdateFlashHighlightCoroutine
 * until it returns false.
 */
using GameData.Item;
using ShipEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.InputSystem;

public class ShipGridButtonData
{
    public Vector2Int Pos { get => pos; set => pos = value; } 

    public GridTypes GridType
    {
        get => gridType;
        set => gridType = value;
    }

    public int UUID
    {
        get => uuid;
        set => uuid = value;
    }

    public MerchantOfferInShipyardData MerchantOffer
    {
        get => merchantOffer;
        set => merchantOffer = value;
    }

    /// <summary>
    /// Setting a part caches its item data, or null for no part, and refreshes the range indicator;
    /// the hover handler and the range indicator read that cache rather than the part.
    /// </summary>
    public BasePartData Part
    {
        get => currentPart;
        set
        {
            currentPart = value;
            if (currentPart != null)
            {
                currentItemData = GameItemManager.Inst.GetItemData(currentPart.Id);
            }
            else
            {
                currentItemData = null;
            }
            UpdateRangeIndicator();
        }
    }

    public string PartId
    {
        get =>partId;
        set => partId = value;
    }

    protected GameData.Item.ItemData currentItemData;

    public OrientationTypes Orientation
    {
        get => orientation;
        set => orientation = value;
    }
    public PartStates PartState { get; set; }
    public bool IsPowered { get; set; }
    public bool IsAmmoSufficient { get; set; }
    public bool IsDependencyGrid => isDependencyGrid;

    /// <summary>
    /// The cell counts as a dependency grid only when it points at another cell and the value is
    /// not the (-1,-1) no-dependency marker. The test uses pos as it stands now: at (3,4), a
    /// dependency of (2,4) sets the flag and (3,4) clears it, so set Pos first.
    /// </summary>
    public Vector2Int Dependency
    {
        get => dependency;
        set
        {
            dependency = value;
            isDependencyGrid = pos != dependency && value != new Vector2Int(-1, -1);
        }
    }
    public GameData.Item.ItemData CurrentItemData => currentItemData;
    public int CurrentIntegrity => currentIntegrity;
    public bool IsHighlightEnable => isHighlightEnable;
    public ShipGridPanel.PriorityConditionSprite CurrentPriorityConditionSprite { get => currentPriorityConditionSprite; set => currentPriorityConditionSprite = value; }

    private readonly ShipGridPanel shipgridPanel;
    
    private GridTypes gridType;
    private bool isDependencyGrid;
    private int uuid;
    private BasePartData currentPart;
    private string partId;
    private Vector2Int pos;
    private Vector2Int dependency;
    private OrientationTypes orientation;
    /// <summary>
    /// Last colour passed to SetBGColor; the placeable colours overwrite only the texture, so
    /// RestoreGridOriginalColor returns the cell to this colour.
    /// </summary>
    private Color32 cacheOriginalColor;
    /// <summary>
    /// Starts at 0 and changes only through SetCurrentIntegrity.
    /// </summary>
    private int currentIntegrity;

    /// <summary>
    /// Tracks whether the highlight layer shows something at this cell; the flash sets it, and
    /// hiding the highlight or the end of a flash clears it.
    /// </summary>
    private bool isHighlightEnable;

    private MerchantOfferInShipyardData merchantOffer;
    
    /// <summary>
    /// The panel is required, since every drawing method writes through it.
    /// </summary>
    public ShipGridButtonData(ShipGridPanel shipgridPanel)
    {
        this.shipgridPanel = shipgridPanel;
    }

    [Header("For Inspector Debugger")]

    [SerializeField] private Image rangeIndicatorImage;

    private ShipGridPanel.PriorityConditionSprite currentPriorityConditionSprite;

    /// <summary>
    /// Returns the cell to an empty, powered, supplied state. Dependency (-1,-1) clears the
    /// dependency flag, clearing Part drops the item data and hides any range indicator, and UUID
    /// -1 marks no instance. Pos and orientation are kept.
    /// </summary>
    public void ResetGridData()
    {
        CurrentPriorityConditionSprite = ShipGridPanel.PriorityConditionSprite.NotAssign;
        PartState = PartStates.Perfect;
        IsPowered = true;
        IsAmmoSufficient = true;
        GridType = GridTypes.None;
        Dependency = new Vector2Int(-1, -1);
        Part = null;
        uuid = -1;
    }

    /// <summary>
    /// Paints the part sprite over the part's footprint, adds a floor sprite under Decoration and
    /// RiderBay parts and clears the floor for other types, and paints the bonding sprite in both
    /// cases. A null sprite clears only this one cell, at Bow orientation.
    /// </summary>
    public void SetIconSprite(Sprite sprite)
    {
        if (sprite != null)
        {
            shipgridPanel.ShipPartsGrids.SetPartPixel(pos.x, pos.y, currentPart.SizeX, currentPart.SizeY, sprite, orientation); 
            if (currentPart != null)
            {
                if (currentPart.PartType == PartTypes.Decoration || currentPart.PartType == PartTypes.RiderBay)
                {
                    var floorSprite = IconSpriteManager.Inst.GetFloorSprite(orientation,
                        currentPart.SizeX, currentPart.SizeY);
                    
                    shipgridPanel.FloorsGrids.SetFloorPixel(pos.x, pos.y, currentPart.SizeX, currentPart.SizeY, floorSprite, orientation);
                }
                else
                {
                    shipgridPanel.FloorsGrids.SetFloorPixel(pos.x, pos.y, currentPart.SizeX, currentPart.SizeY, null, orientation);
                }
            }
            else
            {
                shipgridPanel.FloorsGrids.SetFloorPixel(pos.x, pos.y, currentPart.SizeX, currentPart.SizeY, null, orientation);
            }
            
            shipgridPanel.BondingGrid.SetBondingPixel(pos.x, pos.y, currentPart.SizeX, currentPart.SizeY, shipgridPanel.BondingSprite, orientation);
        }
        else
        {
            shipgridPanel.ShipPartsGrids.SetPartPixel(pos.x, pos.y, 1, 1, null, OrientationTypes.Bow);
            shipgridPanel.FloorsGrids.SetFloorPixel(pos.x, pos.y, 1, 1, null, OrientationTypes.Bow);
            shipgridPanel.BondingGrid.SetBondingPixel(pos.x, pos.y, 1, 1, shipgridPanel.BondingSprite, OrientationTypes.Bow);
        }
    }

    public void SetBGColor(Color color)
    {
        shipgridPanel.GridTypeTexture.SetColorPixel(pos.x, pos.y, color);
        cacheOriginalColor = color;
    }

    /// <summary>
    /// Colours the cell for the part type being placed. Placeable cells get the empty or occupied
    /// placeable colour depending on whether a part sits here, and other cells get the unplaceable
    /// colour. The cached original colour is left untouched.
    /// </summary>
    public void DisplayGridPlaceableColorFromSelectedPartType(PartTypes selectedPartType)
    {
        bool isGridPartMatchesWithSelectedPartType =
            BaseShipEditorManager.IsPartTypeCanPlaceInGridType(gridType, selectedPartType);
            
        if(isGridPartMatchesWithSelectedPartType)
        {
            var currentColor = currentPart == null ? shipgridPanel.PlaceableColor : shipgridPanel.PlaceableColor_occupied;
            shipgridPanel.GridTypeTexture.SetColorPixel(pos.x, pos.y, currentColor);
        }
        else
        {
            shipgridPanel.GridTypeTexture.SetColorPixel(pos.x, pos.y, shipgridPanel.UnplaceableColor);
        }
    }

    public void RestoreGridOriginalColor()
    {
        shipgridPanel.GridTypeTexture.SetColorPixel(pos.x, pos.y, cacheOriginalColor);
    }

    /// <summary>
    /// Stores a changed integrity. Only while the game state is GamePlay does a drop start the red
    /// flash and a rise start the green one. Passing the same value again does nothing.
    /// </summary>
    public void SetCurrentIntegrity(int integrity)
    {
        if (currentIntegrity != integrity)
        {
            if (GameManager.inst != null && GameManager.inst.GetCurrentGameState() == GAME_STATE.GamePlay)
            {
                //if integrity damaged. flash the highlight as RED
                if (integrity < currentIntegrity)
                {
                    FlashDamagingPart();
                }
                else if (integrity > currentIntegrity)
                {
                    FlashRepairingPart();
                }
            }

            currentIntegrity = integrity;
        }
    }

    /// <summary>
    /// Only hiding resets isHighlightEnable; showing a valid or invalid highlight leaves the flag
    /// as it was.
    /// </summary>
    public void HighlightSelect(bool isVisible, bool isValid)
    {
        if (isVisible == false)
        {
            shipgridPanel.HighlightGrids.SetEmptyPixel(pos.x, pos.y);
            isHighlightEnable = isVisible;
        }
        else
        {
            if (isValid)
            {
                shipgridPanel.HighlightGrids.SetColorPixel(pos.x, pos.y, shipgridPanel.HighlightValid);
            }
            else
            {
                shipgridPanel.HighlightGrids.SetColorPixel(pos.x, pos.y, shipgridPanel.HighlightInvalid);
            }
        }
    }

    public void SetClearanceImage(bool isVisible, bool isValid)
    {
        if (isVisible == false)
        {
            shipgridPanel.ClearanceGrids.SetEmptyPixel(pos.x, pos.y);
        }
        else
        {
            if (isValid)
            {
                shipgridPanel.ClearanceGrids.SetColorPixel(pos.x, pos.y, shipgridPanel.ClearanceValid);
            }
            else
            {
                shipgridPanel.ClearanceGrids.SetColorPixel(pos.x, pos.y, shipgridPanel.ClearanceInvalid);
            }
        }
    }

    /// <summary>
    /// Takes a range image from the pool on the first call only, then places it for the current
    /// part.
    /// </summary>
    public void SetRangeIndicatorImage()
    {
        if (rangeIndicatorImage == null)
        {
            rangeIndicatorImage = shipgridPanel.RangeCanvas.CreateGridFromPool(pos.x, pos.y);
        }
        UpdateRangeIndicator();
    }

    /// <summary>
    /// The condition, quality and durability sprites below cover the part's footprint, or one cell
    /// when there is no part.
    /// </summary>
    public void UpdateConditionIconSprite(Sprite spr)
    {
        shipgridPanel.PartConditionGrids.SetPartConditionPixel(pos.x, pos.y,
            currentPart != null ? currentPart.SizeX : 1, currentPart != null ? currentPart.SizeY : 1, spr, orientation);
    }

    public void SetItemQualitySprite(Sprite spr)
    {
        shipgridPanel.ItemQualityGrids.SetItemQualityPixel(pos.x, pos.y,
            currentPart != null ? currentPart.SizeX : 1, currentPart != null ? currentPart.SizeY : 1, spr, orientation);
    }

    public void SetItemConditionSprite(Sprite spr)
    {
        shipgridPanel.ItemConditionGrids.SetItemQualityPixel(pos.x, pos.y,
            currentPart != null ? currentPart.SizeX : 1, currentPart != null ? currentPart.SizeY : 1, spr, orientation);
    }

    public void SetItemDurabilitySprite(Sprite spr, int offsetX = 0)
    {
        shipgridPanel.ItemConditionGrids.SetPartDurabilityPixel(pos.x, pos.y, 
            currentPart != null ? currentPart.SizeX : 1, currentPart != null ? currentPart.SizeY : 1, spr, orientation, offsetX);
    }
    

    /// <summary>
    /// Asks the shared hover panel to show itself, with a callback that fills it in. The callback
    /// re-reads currentItemData and hides the panel if the cell holds no item by then. Ship parts
    /// get the part layout, the listed types get the key item layout, and the integrity text is set
    /// for every cell that has an item.
    /// </summary>
    public void OnEnterGrid()
    {
        if(currentItemData == null)
        {
            return;
        }
        switch (currentItemData.Type)
        {
            case ItemTypes.ShipPart:
                
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true, false, new UnityEngine.Events.UnityAction(() =>
                {
                    if (currentItemData == null)
                    {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
                        return;
                    }

                    PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
                    PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(currentItemData, uuid); 
                    PersistencePanel.Inst.PartHoverDetailPanel.ForceUpdatePriceDetail();
                
                    if (DebugConsoleManager.Inst != null && DebugConsoleManager.Inst.ObjectIDDisplay && uuid != -1)
                    {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(uuid.ToString());  
                    }
                }));
                break;
            
            case ItemTypes.Currency:
            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true, false, new UnityEngine.Events.UnityAction(() =>
                {
                    if (currentItemData == null)
                    {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
                        return;
                    }

                    PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(true);
                    PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(currentItemData, uuid); 
                    PersistencePanel.Inst.PartHoverDetailPanel.ForceUpdatePriceDetail();       
                    if (DebugConsoleManager.Inst != null && DebugConsoleManager.Inst.ObjectIDDisplay && uuid != -1)
                    {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(uuid.ToString());  
                    }
                }));
                break;
        }
        PersistencePanel.Inst.PartHoverDetailPanel.SetIntegrityText(CurrentIntegrity);
        
    }

    public void OnExitGrid()
    {
        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
    }

    /// <summary>
    /// Reads the left mouse button through the Input System, so it acts only in the frame the
    /// button went down and only when a part is present.
    /// </summary>
    public void OnPressGrid()
    {
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            if (currentPart != null)
            {
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(currentItemData, uuid);
                PersistencePanel.Inst.PartHoverDetailPanel.SetIntegrityText(currentIntegrity);
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true);
            }
        }
    }

    /// <summary>
    /// Shows the firing arc image only for a weapon on its own cell, never on its dependency cells,
    /// and hides it for other parts or no part. The image rotates with orientation and fills the
    /// arc: a 90 degree arc facing Port gives a z rotation of 45 + 90 = 135 and a fill of 0.25.
    /// </summary>
    private void UpdateRangeIndicator()
    {
        if (rangeIndicatorImage == null)
        {
            return;
        }
        
        if (currentItemData == null)
        {
            if (rangeIndicatorImage.gameObject.activeInHierarchy)
            {
                rangeIndicatorImage.gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (currentPart.PartType == PartTypes.Weapon)
            {
                var shouldBeActive = !isDependencyGrid;
                if (rangeIndicatorImage.gameObject.activeInHierarchy != shouldBeActive)
                {
                    rangeIndicatorImage.gameObject.SetActive(shouldBeActive);
                }
            }
            else
            {
                if (rangeIndicatorImage.gameObject.activeInHierarchy)
                {
                    rangeIndicatorImage.gameObject.SetActive(false);
                }
                return;
            }
        }

        float rotation = 0;
        switch (orientation)
        {
            case OrientationTypes.Bow:
                rotation = 0;
                break;
            case OrientationTypes.Port:
                rotation = 90;
                break;
            case OrientationTypes.Starboard:
                rotation = -90;
                break;
            case OrientationTypes.Stern:
                rotation = 180;
                break;
        }

        // Weapon parts are read as WeaponPartData, so a Weapon part type must come with that data
        // class.
        var weaponPart = ((WeaponPartData)currentPart);
        var angle = weaponPart.Firingarc;
        rangeIndicatorImage.rectTransform.localEulerAngles = new Vector3(0, 0, (angle / 2.0f) + rotation);
        rangeIndicatorImage.fillAmount = angle / 360.0f;
        
        var gridSize = shipgridPanel.GridSize;
        // The image is moved from the anchor cell to the centre of the footprint, and the offset
        // is turned with the orientation. With grid size 32 and a 3 by 1 part, shiftX = (96 - 32)
        // / 2 = 32 and shiftY = 0, so Port places it at (0, 32).
        var shiftXPos = ((gridSize * currentPart.SizeX) - gridSize) / 2.0f;
        var shiftYPos = ((gridSize * currentPart.SizeY) - gridSize) / 2.0f;
        switch (orientation)
        {
            case OrientationTypes.Bow:
                rangeIndicatorImage.rectTransform.anchoredPosition = new Vector2(shiftXPos, shiftYPos);
                break;
            case OrientationTypes.Port:
                rangeIndicatorImage.rectTransform.anchoredPosition = new Vector2(-shiftYPos, shiftXPos);
                break;
            case OrientationTypes.Starboard:
                rangeIndicatorImage.rectTransform.anchoredPosition = new Vector2(shiftYPos, -shiftXPos);
                break;
            case OrientationTypes.Stern:
                rangeIndicatorImage.rectTransform.anchoredPosition = new Vector2(-shiftXPos, -shiftYPos);
                break;
        }
        // The square spans Range cells: a range of 5 at grid size 32 gives 160 by 160.
        var range = ((WeaponPartData)currentPart).Range * gridSize;
        rangeIndicatorImage.rectTransform.sizeDelta = Vector2.one * range;
    }
    /// <summary>
    /// Flash lengths in seconds: damage fades red out over 0.5 s, and repair pulses green up to
    /// about half alpha and back over 1 s.
    /// </summary>
    private static float flashDamagingDuration = 0.5f;
    private static float flashRepairingDuration = 1.0f;
    private static Color32 damagingStartCol = new Color32(255, 0, 0, 255), damagingTargetCol = new Color32(255, 0, 0, 0);
    private static Color32 repairingStartCol = new Color32(0, 255, 0, 0), repairingTargetCol = new Color32(0, 255, 0, 127);
    
    /// <summary>
    /// Normalised flash progress; values of 1 or more mean the flash has finished.
    /// </summary>
    private float flashingTime = 0;
    private bool isDamaging = false;
    
    private void FlashDamagingPart()
    {
        flashingTime = 0;
        isDamaging = true;
    }

    /// <summary>
    /// Ignored while a flash is still running, so a repair never cuts short a damage flash, while
    /// damage always restarts the flash.
    /// </summary>
    private void FlashRepairingPart()
    {
        if (flashingTime < 1.0f) { return; }
        flashingTime = 0;
        isDamaging = false;
    }

    private AnimationCurve flashAnimCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    /// <summary>
    /// Advances the flash by one frame using unscaled time, so it still runs when the time scale is
    /// 0. Returns false once progress has reached 1, so the caller can stop; the frame that crosses
    /// 1 clears the pixel and still returns true.
    /// </summary>
    public bool UpdateFlashHighlightCoroutine()
    {
        if (flashingTime >= 1.0f)
        {
            return false;
        }
        
        var flashDurationLength = isDamaging ? flashDamagingDuration : flashRepairingDuration;
        var startCol = isDamaging ? damagingStartCol : repairingStartCol;
        var targetCol = isDamaging ? damagingTargetCol : repairingTargetCol;
        isHighlightEnable = true;
        
        // The first frame paints the start colour and begins the count.
        if (flashingTime == 0)
        {
            shipgridPanel.HighlightGrids.SetColorPixel(pos.x, pos.y, startCol);
            flashingTime += Time.unscaledDeltaTime / flashDurationLength;
            return true;
        }
        
        flashingTime += Time.unscaledDeltaTime / flashDurationLength;

        if (flashingTime < 1.0f)
        {
	        float animTime;
	        if (isDamaging)
	        {
		        animTime = flashAnimCurve.Evaluate(flashingTime);
	        }
	        else
	        {
		        // Repair runs the curve forward in the first half and backward in the second:
		        // progress 0.25 and 0.75 both evaluate the curve at 0.5, giving the same tint.
		        if (flashingTime <= 0.5f)
		        {
			        animTime = flashAnimCurve.Evaluate(flashingTime * 2.0f);
		        }
		        else
		        {
			        animTime = flashAnimCurve.Evaluate(2.0f * (1.0f - flashingTime));
		        }
	        }
	        
            shipgridPanel.HighlightGrids.SetColorPixel(pos.x, pos.y, Color32.Lerp(startCol, targetCol, animTime));
            return true;
        }
        else
        {
            shipgridPanel.HighlightGrids.SetEmptyPixel(pos.x, pos.y);
            isHighlightEnable = false;
            return true;
        }
    }
}
