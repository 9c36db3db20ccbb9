/*
 * Drives one inventory slot widget that can show an item, an officer, an airship, an empty slot or
 * nothing. Callers choose the content through a property setter or a Reload method, which fixes
 * the mode. SetSprite then redraws the icon, border, escort icon and tracking highlight from that
 * mode. Pointer enter and exit open and close the shared hover detail panels and the magnify
 * button. SetButtonState switches between the normal and dump layouts, animating sizes in a
 * coroutine. Setting ItemId subscribes the widget to ItemTrackingManager, and the Reload methods
 * and OnDestroy unsubscribe it.
 */
using System;
using System.Collections;
using GameData.Item;
using GameData.Officers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItemToggle : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IItemHighlight
{
	/// <summary>
	/// Layouts chosen by SetButtonState: Dump shrinks the normal group and shows the dump click
	/// area, Normal restores both.
	/// </summary>
	public enum ButtonState
	{
		Normal,
		Dump
	}

	/// <summary>
	/// Decides which data field SetSprite and the pointer handlers read; it is set by the property
	/// setters and the Reload methods.
	/// </summary>
	private enum ButtonMode
	{
		Item,
		Part,
		Officer,
		Airship,
		EmptySlot,
		Hidden
	}

	[SerializeField]
	private Image iconContainer;

	[SerializeField]
	private Image fakeBG;

	[SerializeField]
	private Image highlightOnTracked;

	[SerializeField]
	private TextMeshProUGUI stackableCountText;

	[SerializeField]
	private ClearAbleNotifyUI clearAbleNotify;

	[SerializeField]
	private Button dumpButton;

	[SerializeField]
	private CustomButton normalButton;

	[SerializeField]
	private RectTransform normalGrp;

	[SerializeField]
	private Image border;

	[SerializeField]
	private Sprite borderSprite;

	[SerializeField]
	private Sprite borderEscort1Sprite;

	[SerializeField]
	private Sprite borderEscort2Sprite;

	[SerializeField]
	private Sprite borderEmptySlotSprite;

	[SerializeField]
	private GameObject inactiveImage;

	[SerializeField]
	private Image escortIcon;

	[SerializeField]
	private Image exclamationMark;

	[SerializeField]
	private Sprite escort1IconSprite;

	[SerializeField]
	private Sprite escort2IconSprite;

	[SerializeField]
	private Button magnifyButton;

	[SerializeField]
	private TextMeshProUGUI qualityText;

	[SerializeField]
	private bool isShowHover = true;

	/// <summary>
	/// Used only in Airship mode: when empty, the magnify button is neither shown on hover nor
	/// given a click handler.
	/// </summary>
	public string shipId = "";

	/// <summary>
	/// When true and the item is not a KeyItem, hovering shows the magnify button; each Reload
	/// method clears it.
	/// </summary>
	private bool isAllowItemTrackerLink;

	/// <summary>
	/// Mirrors the exclamation mark's alpha, so pointer exit can bring back a mark that pointer
	/// enter hid.
	/// </summary>
	private bool isShowingExclamation;

	/// <summary>
	/// -1 means no instance; the debug ID display on hover is skipped in that case.
	/// </summary>
	private int uuid = -1;

	private ButtonMode mode;

	private OfficersData officerData;

	/// <summary>
	/// Filled on an officer hover from the player's save, or with a level 1 placeholder when no
	/// save is found.
	/// </summary>
	private OfficerSaveData officerSave;

	private ItemData itemData;

	private ShipData shipData;

	private string itemId;

	/// <summary>
	/// The running size transition; it is stopped before a new one starts so two never write the
	/// same sizes, and nulled when it ends.
	/// </summary>
	private Coroutine buttonStateTransitionCr;

	/// <summary>
	/// Set only by the ItemId setter, so it keeps the last item ID after the mode changes.
	/// </summary>
	public string HighlightItemID { get; private set; }

	/// <summary>
	/// Switches to Officer mode but does not redraw; call SetSprite afterwards.
	/// </summary>
	public OfficersData Officer
	{
		get
		{
			return officerData;
		}
		set
		{
			officerData = value;
			mode = ButtonMode.Officer;
		}
	}

	/// <summary>
	/// Looks up item data, switches to Item mode, sets the highlight ID and registers with the
	/// tracking manager; SetSprite is still needed to redraw.
	/// </summary>
	public string ItemId
	{
		get
		{
			return itemId;
		}
		set
		{
			itemId = value;
			itemData = GameItemManager.Inst.GetItemData(ItemId);
			mode = ButtonMode.Item;
			HighlightItemID = itemId;
			SubToItemHighlightDict();
		}
	}

	/// <summary>
	/// Switches to Airship mode without redrawing.
	/// </summary>
	public ShipData AirshipData
	{
		get
		{
			return shipData;
		}
		set
		{
			shipData = value;
			mode = ButtonMode.Airship;
		}
	}

	public int UUID
	{
		get
		{
			return uuid;
		}
		set
		{
			uuid = value;
		}
	}

	public Button DumpButton => dumpButton;

	public CustomButton NormalButton => normalButton;

	public ClearAbleNotifyUI ClearAbleNotify => clearAbleNotify;

	/// <summary>
	/// Hides the magnify button, escort icon and quality text first, then sets icon, border and
	/// interactability per mode. Afterwards it clears the exclamation mark and tracker link and
	/// re-evaluates the tracking highlight, so escort marks and links must be applied after this
	/// call.
	/// </summary>
	public void SetSprite()
	{
		if (magnifyButton != null)
		{
			magnifyButton.gameObject.SetActive(value: false);
		}
		if (escortIcon != null)
		{
			escortIcon.gameObject.SetActive(value: false);
		}
		qualityText?.SetText("");
		switch (mode)
		{
		case ButtonMode.Item:
			// With no item data, the previous icon and border are left as they were.
			if (itemData != null)
			{
				if (normalButton != null)
				{
					NormalButton.interactable = true;
				}
				iconContainer.gameObject.SetActive(value: true);
				border.gameObject.SetActive(value: true);
				border.sprite = borderSprite;
				// Ship parts take their icon from the part type via PartManager; other items take
				// it from the item type.
				if (itemData.Type == ItemTypes.ShipPart)
				{
					BasePartData partData = PartManager.Inst.GetPartData(itemId);
					iconContainer.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
				}
				else
				{
					iconContainer.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
				}
				SetBorderLineColor(GlobalData.GetColorFromRarity(itemData.Rarity));
			}
			break;
		case ButtonMode.Officer:
			if (officerData != null)
			{
				NormalButton.interactable = true;
				iconContainer.gameObject.SetActive(value: true);
				border.gameObject.SetActive(value: true);
				border.sprite = borderSprite;
				iconContainer.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);
				// Officers always get the legendary rarity color.
				SetBorderLineColor(GlobalData.GetColorFromRarity(ItemRarities.Legendary));
			}
			break;
		case ButtonMode.Airship:
			if (shipData != null)
			{
				NormalButton.interactable = true;
				iconContainer.gameObject.SetActive(value: true);
				border.gameObject.SetActive(value: true);
				border.sprite = borderSprite;
				iconContainer.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
				// For airships the legendary color goes on the dump button's normal color, while
				// the border stays white.
				ColorBlock colors = dumpButton.colors;
				colors.normalColor = GlobalData.GetColorFromRarity(ItemRarities.Legendary);
				dumpButton.colors = colors;
				SetBorderLineColor(Color.white);
				if (magnifyButton != null)
				{
					// Clearing first stops repeated redraws from stacking handlers; with an empty
					// shipId the button is left with no listener.
					magnifyButton.onClick.RemoveAllListeners();
					if (!string.IsNullOrEmpty(shipId))
					{
						magnifyButton.onClick.AddListener(delegate
						{
							// The delegate reads shipId and shipData when clicked, so it uses
							// their values at click time.
							PersistencePanel.Inst.OpenShipInformationPopup(shipId, shipData);
						});
					}
				}
			}
			break;
		// Empty slots show only the empty border and cannot be clicked.
		case ButtonMode.EmptySlot:
			NormalButton.interactable = false;
			iconContainer.gameObject.SetActive(value: false);
			iconContainer.sprite = null;
			border.gameObject.SetActive(value: true);
			border.sprite = borderEmptySlotSprite;
			SetBorderLineColor(Color.white);
			break;
		case ButtonMode.Hidden:
			NormalButton.interactable = false;
			iconContainer.gameObject.SetActive(value: false);
			iconContainer.sprite = null;
			border.gameObject.SetActive(value: false);
			break;
		}
		EnableExclamationMark(enable: false);
		// Acts only for non-airship items with known data; callers re-enable the link after
		// SetSprite.
		SetAllowItemTrackerOpenPopupLink(allow: false);
		if (highlightOnTracked != null)
		{
			DisableHighlight();
			// The highlight is shown only while the tracking manager tracks HighlightItemID;
			// EnableHighlight itself refuses empty and hidden slots.
			if (ItemTrackingManager.Inst.IsTrackingItemID(HighlightItemID))
			{
				EnableHighlight();
			}
		}
	}

	/// <summary>
	/// Counts of 0 or 1 show nothing; larger counts use group separators in the current culture,
	/// for example 1500 as "1,500".
	/// </summary>
	public void SetItemStackCount(int stackCount)
	{
		if (stackCount > 1)
		{
			stackableCountText.text = stackCount.ToString("N0");
		}
		else
		{
			stackableCountText.text = "";
		}
	}

	/// <summary>
	/// Ignored for hidden slots. An empty slot also gets the first escort border, while other slots
	/// keep their border and only gain the icon.
	/// </summary>
	public void SetFisrtEscort()
	{
		if (mode != ButtonMode.Hidden)
		{
			if (mode == ButtonMode.EmptySlot)
			{
				border.sprite = borderEscort1Sprite;
			}
			escortIcon.gameObject.SetActive(value: true);
			escortIcon.sprite = escort1IconSprite;
		}
	}

	/// <summary>
	/// Same as the first escort, but with the second escort border and icon.
	/// </summary>
	public void SetSecondEscort()
	{
		if (mode != ButtonMode.Hidden)
		{
			if (mode == ButtonMode.EmptySlot)
			{
				border.sprite = borderEscort2Sprite;
			}
			escortIcon.gameObject.SetActive(value: true);
			escortIcon.sprite = escort2IconSprite;
		}
	}

	/// <summary>
	/// Hides the shared hover panel for items or officers; airship, empty and hidden slots have no
	/// panel to close.
	/// </summary>
	public void ClosePartHoverPanel()
	{
		switch (mode)
		{
		case ButtonMode.Item:
			if (itemData != null)
			{
				PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false, null);
			}
			break;
		case ButtonMode.Officer:
			PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(false, false);
			break;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ClosePartHoverPanel();
		// Only when the magnify button was showing is the exclamation mark restored, because only
		// then did hover hide it.
		if (magnifyButton != null && magnifyButton.gameObject.activeInHierarchy)
		{
			magnifyButton.gameObject.SetActive(value: false);
			if (isShowingExclamation)
			{
				exclamationMark.gameObject.SetActive(value: true);
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		switch (mode)
		{
		case ButtonMode.Item:
			if (itemData == null)
			{
				return;
			}
			// Shows the magnify button only when the tracker link is allowed and the item is not a
			// KeyItem, hiding the exclamation mark while it is up.
			if (isAllowItemTrackerLink && itemData.Type != ItemTypes.KeyItem)
			{
				if (isShowingExclamation)
				{
					exclamationMark.gameObject.SetActive(value: false);
				}
				if (magnifyButton != null)
				{
					magnifyButton.gameObject.SetActive(value: true);
				}
			}
			// Ship parts use the part layout, and the listed types use the key item layout. Any
			// other type, such as Unknown, leaves the layout as it was but still renders the
			// panel.
			switch (itemData.Type)
			{
			case ItemTypes.ShipPart:
				PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(isKeyItem: false);
				PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(itemData, UUID);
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
				PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(isKeyItem: true);
				PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(itemData, UUID);
				break;
			}
			// With the debug object ID display on, the panel name is replaced by the instance
			// UUID.
			if (DebugConsoleManager.Inst.ObjectIDDisplay && uuid != -1)
			{
				PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(uuid.ToString());
			}
			PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true, false, null);
			break;
		case ButtonMode.Officer:
			if (officerData == null)
			{
				return;
			}
			if (PlayerManager.Inst != null)
			{
				// The save is looked up by the UUID as a string. If PlayerManager is absent, the
				// value from an earlier hover is kept.
				officerSave = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuid.ToString());
			}
			// With no save found, a level 1 placeholder with no EXP is shown.
			if (officerSave == null)
			{
				officerSave = new OfficerSaveData
				{
					BaseID = officerData.ID,
					CurrentEXP = 0,
					VictoryPoint = 0,
					CurrentLevel = 1,
					UUID = ""
				};
			}
			PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSave, officerData);
			PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(true, false);
			break;
		case ButtonMode.Airship:
			// Airships show no detail panel, only the magnify button when a shipId is set.
			if (!string.IsNullOrEmpty(shipId) && magnifyButton != null)
			{
				magnifyButton.gameObject.SetActive(value: true);
			}
			break;
		}
	}

	/// <summary>
	/// Ignored for airships, missing item data and Unknown items. Otherwise it stores the flag and
	/// rebinds the magnify button to open the tracking popup for this item and UUID. The button is
	/// rebound even when allow is false, and only the flag decides whether hovering shows it.
	/// </summary>
	public void SetAllowItemTrackerOpenPopupLink(bool allow)
	{
		if (mode != ButtonMode.Airship && itemData != null && itemData.Type != ItemTypes.Unknown)
		{
			isAllowItemTrackerLink = allow;
			if (magnifyButton != null)
			{
				magnifyButton.onClick.RemoveAllListeners();
				magnifyButton.onClick.AddListener(delegate
				{
					PersistencePanel.Inst.TrackingPanel.OpenPopup(itemData.Id, uuid, delegate
					{
						// The popup's callback hides the magnify button.
						magnifyButton.gameObject.SetActive(value: false);
					});
				});
			}
		}
	}

	/// <summary>
	/// Uses the current itemId as the notification key.
	/// </summary>
	public void SetNotify()
	{
		if (ClearAbleNotify != null)
		{
			ClearAbleNotify.SetNotifyKey(itemId);
			ClearAbleNotify.TriggerDisplayNotify();
		}
	}

	/// <summary>
	/// When incomplete, the icon is tinted cyan at half alpha and the border keeps its RGB at 0.35
	/// alpha; when complete, the icon is white and the border alpha goes back to 1.
	/// </summary>
	public void SetDemandQuestItemCompleted(bool isCompleted)
	{
		if (isCompleted)
		{
			iconContainer.color = Color.white;
			SetBorderLineColor(new Color(border.color.r, border.color.g, border.color.b, 1f));
		}
		else
		{
			iconContainer.color = new Color(0f, 1f, 1f, 0.5f);
			SetBorderLineColor(new Color(border.color.r, border.color.g, border.color.b, 0.35f));
		}
	}

	/// <summary>
	/// Unlike the demand quest variant, an unmet requirement resets the border to opaque white,
	/// dropping its rarity tint.
	/// </summary>
	public void SetRequirementCompleted(bool isMet)
	{
		if (isMet)
		{
			iconContainer.color = Color.white;
			SetBorderLineColor(new Color(border.color.r, border.color.g, border.color.b, 1f));
		}
		else
		{
			iconContainer.color = new Color(0f, 1f, 1f, 0.5f);
			SetBorderLineColor(Color.white);
		}
	}

	public void OnPanelNormalState()
	{
		SetButtonState(ButtonState.Normal);
	}

	public void OnPanelDumpState()
	{
		SetButtonState(ButtonState.Dump);
	}

	/// <summary>
	/// Empty and hidden slots are always forced to Normal at once and then redrawn, whatever state
	/// is asked for. Other slots animate, stopping any running transition first, or apply the state
	/// immediately.
	/// </summary>
	public void SetButtonState(ButtonState state, bool isAnimate = true)
	{
		if (mode == ButtonMode.Hidden || mode == ButtonMode.EmptySlot)
		{
			SetButtonStateVisual(ButtonState.Normal);
			SetSprite();
		}
		else if (isAnimate)
		{
			if (buttonStateTransitionCr != null)
			{
				StopCoroutine(buttonStateTransitionCr);
			}
			buttonStateTransitionCr = StartCoroutine(ButtonStateTransitionCoroutine(state));
		}
		else
		{
			SetButtonStateVisual(state);
		}
	}

	/// <summary>
	/// Dump shrinks the normal group by 15 on each axis and grows the dump click area 70 beyond its
	/// anchors, then disables the normal button. Normal zeroes both size deltas, hides the dump
	/// area and re-enables the normal button.
	/// </summary>
	public void SetButtonStateVisual(ButtonState state)
	{
		RectTransform dumpClickRect = dumpButton.GetComponent<RectTransform>();
		_ = normalGrp.sizeDelta;
		_ = dumpClickRect.sizeDelta;
		Vector2 grpSizeDelta = Vector2.zero;
		Vector2 clickSizeDelta = Vector2.zero;
		if (state == ButtonState.Dump)
		{
			grpSizeDelta = new Vector2(-15f, -15f);
			clickSizeDelta = new Vector2(70f, 70f);
			dumpClickRect.gameObject.SetActive(value: true);
			normalButton.enabled = false;
		}
		else
		{
			grpSizeDelta = Vector2.zero;
			clickSizeDelta = Vector2.zero;
		}
		normalGrp.sizeDelta = grpSizeDelta;
		dumpClickRect.sizeDelta = clickSizeDelta;
		if (state == ButtonState.Normal)
		{
			dumpClickRect.gameObject.SetActive(value: false);
			normalButton.enabled = true;
		}
	}

	/// <summary>
	/// Lerps over 0.1 s of unscaled time, so it still runs when the time scale is zero. At 60 fps t
	/// grows by about 0.167 each frame, so the transition finishes in about 6 frames. The final
	/// assignments snap to the exact targets. The dump area appears before a Dump animation and
	/// hides only after a Normal one, so it stays visible while shrinking.
	/// </summary>
	private IEnumerator ButtonStateTransitionCoroutine(ButtonState state)
	{
		float t = 0f;
		float duration = 0.1f;
		RectTransform dumpClickRect = dumpButton.GetComponent<RectTransform>();
		Vector2 startSizeD_grp = normalGrp.sizeDelta;
		Vector2 startSizeD_click = dumpClickRect.sizeDelta;
		Vector2 finalSizeD_grp = Vector2.zero;
		Vector2 finalSizeD_click = Vector2.zero;
		Vector2 zero = Vector2.zero;
		if (state == ButtonState.Dump)
		{
			finalSizeD_grp = new Vector2(-15f, -15f);
			finalSizeD_click = new Vector2(70f, 70f);
			dumpClickRect.gameObject.SetActive(value: true);
			normalButton.enabled = false;
		}
		else
		{
			finalSizeD_grp = zero;
			finalSizeD_click = zero;
		}
		while (t < 1f)
		{
			t += Time.unscaledDeltaTime / duration;
			normalGrp.sizeDelta = Vector2.Lerp(startSizeD_grp, finalSizeD_grp, t);
			dumpClickRect.sizeDelta = Vector2.Lerp(startSizeD_click, finalSizeD_click, t);
			yield return null;
		}
		normalGrp.sizeDelta = finalSizeD_grp;
		dumpClickRect.sizeDelta = finalSizeD_click;
		if (state == ButtonState.Normal)
		{
			dumpClickRect.gameObject.SetActive(value: false);
			normalButton.enabled = true;
		}
		buttonStateTransitionCr = null;
	}

	/// <summary>
	/// Switches to an empty slot, redraws it, clears the count and resets the notify key to "none".
	/// It then drops the tracker link and highlight and unsubscribes from the tracking manager.
	/// </summary>
	public void ReloadForEmptySlot()
	{
		mode = ButtonMode.EmptySlot;
		SetSprite();
		SetItemStackCount(0);
		if (ClearAbleNotify != null)
		{
			ClearAbleNotify.SetNotifyKey("none");
			ClearAbleNotify.TriggerDisplayNotify();
		}
		isAllowItemTrackerLink = false;
		DisableHighlight();
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
	}

	/// <summary>
	/// Same as the empty slot path, but hides the slot entirely.
	/// </summary>
	public void ReloadForHidden()
	{
		mode = ButtonMode.Hidden;
		SetSprite();
		SetItemStackCount(0);
		if (ClearAbleNotify != null)
		{
			ClearAbleNotify.SetNotifyKey("none");
			ClearAbleNotify.TriggerDisplayNotify();
		}
		isAllowItemTrackerLink = false;
		DisableHighlight();
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
	}

	/// <summary>
	/// The widget unsubscribes before the ItemId setter subscribes it again, so it is registered
	/// once. ItemId and UUID must be set before SetSprite, and the notify UI is registered as a
	/// child of rootNotifyable before it is displayed.
	/// </summary>
	public void ReloadForWarehouse(string itemIDIn, int UUIDIn, int stackCount, ParentNotifyableUI rootNotifyable)
	{
		DisableHighlight();
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
		ItemId = itemIDIn;
		UUID = UUIDIn;
		SetSprite();
		SetItemStackCount(stackCount);
		if (ClearAbleNotify != null)
		{
			rootNotifyable.AddChildNotifyUI(ClearAbleNotify);
			ClearAbleNotify.SetNotifyKey(ItemId);
			ClearAbleNotify.TriggerDisplayNotify(rootNotifyable);
		}
		isAllowItemTrackerLink = false;
	}

	/// <summary>
	/// Same order as the warehouse path, but it also sets the notify type and subtype before the
	/// key.
	/// </summary>
	public void ReloadForInventoryV2Item(string itemIDIn, int UUIDIn, int stackCount, GUINotificationManager.NotifyType notiType, GUINotificationManager.NotifySubType notifySubType)
	{
		DisableHighlight();
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
		ItemId = itemIDIn;
		UUID = UUIDIn;
		SetSprite();
		SetItemStackCount(stackCount);
		if (ClearAbleNotify != null)
		{
			ClearAbleNotify.SetNotifyType(notiType, notifySubType);
			ClearAbleNotify.SetNotifyKey(ItemId);
			ClearAbleNotify.TriggerDisplayNotify();
		}
		isAllowItemTrackerLink = false;
	}

	/// <summary>
	/// The widget stays unsubscribed here, because the Officer setter does not register with the
	/// tracking manager.
	/// </summary>
	public void ReloadForInventoryV2Officer(OfficersData officerDataIn, int UUIDIn)
	{
		DisableHighlight();
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
		isAllowItemTrackerLink = false;
		Officer = officerDataIn;
		UUID = UUIDIn;
		SetSprite();
		SetItemStackCount(0);
	}

	public void SetInactiveImage(bool isOn)
	{
		inactiveImage.SetActive(isOn);
	}

	/// <summary>
	/// Checks activeSelf, so the result ignores whether a parent is inactive.
	/// </summary>
	public bool InActiveIsBlocking()
	{
		return inactiveImage.activeSelf;
	}

	/// <summary>
	/// Toggles the mark through alpha while leaving its GameObject active; it does nothing when no
	/// mark is assigned.
	/// </summary>
	public void EnableExclamationMark(bool enable)
	{
		if (!exclamationMark)
		{
			return;
		}
		Color color = exclamationMark.color;
		if (enable)
		{
			color.a = 1f;
			exclamationMark.color = color;
			isShowingExclamation = true;
		}
		else
		{
			color.a = 0f;
			exclamationMark.color = color;
			isShowingExclamation = false;
		}
	}

	public void SetBorderLineColor(Color color)
	{
		border.color = color;
	}

	public void SubToItemHighlightDict()
	{
		ItemTrackingManager.Inst.SupToTrackedUI(this);
	}

	/// <summary>
	/// Removes the registration made by the ItemId setter when the widget is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		ItemTrackingManager.Inst.UnSubToTrackedUI(this);
	}

	/// <summary>
	/// Empty and hidden slots are forced off instead of highlighted.
	/// </summary>
	public void EnableHighlight()
	{
		if ((bool)highlightOnTracked)
		{
			if (mode == ButtonMode.EmptySlot || mode == ButtonMode.Hidden)
			{
				DisableHighlight();
				return;
			}
			highlightOnTracked.gameObject.SetActive(value: true);
		}
	}

	public void DisableHighlight()
	{
		if ((bool)highlightOnTracked)
		{
			highlightOnTracked.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Swaps the sprite and activates the background only when it is not already active in the
	/// hierarchy.
	/// </summary>
	public void OverwriteFakeBGSpriteAndEnable(Sprite targetSprite)
	{
		if ((bool)fakeBG)
		{
			fakeBG.sprite = targetSprite;
			if (!fakeBG.gameObject.activeInHierarchy)
			{
				fakeBG.gameObject.SetActive(value: true);
			}
		}
	}

	public void DisableFakeBG()
	{
		if ((bool)fakeBG)
		{
			fakeBG.gameObject.SetActive(value: false);
		}
	}
}
