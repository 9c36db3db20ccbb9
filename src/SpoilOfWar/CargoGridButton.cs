/*
 * Drives one cell of the spoil-of-war cargo grid. Register binds the cell to a panel, a group and
 * an index, and refreshes its icon from a SpoilOfWarItem. Clicks send that index and group to the
 * panel's OnGridClick or OnGridDumpClick. Hovering fills the shared hover detail panel for the
 * registered item. SetButtonState switches the cell between a normal look and a dump look, either
 * at once or through a short resize coroutine, with only one coroutine kept running at a time.
 */
using GameData.Item;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace SpoilOfWar {

    public class CargoGridButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

        [Header("Setup")]
        [SerializeField] private Button btn;
        [SerializeField] private Image itemImage;
        [SerializeField] private Button dumpButton;
        [SerializeField] private RectTransform normalGrp;

        public enum ButtonState {
            Normal,
            Dump
        }

        private SpoilOfWarPanel parentPanel;
        private SpoilOfWarUiGrp uiGrp;
        private int inventoryIndex;

        private ItemData registeredItem;
        private int uuid;

        private Coroutine buttonStateTransitionCr = null;
        private bool listenersAdded = false;

        // this should be called everytime the item in sow is changed
        public void Register(SpoilOfWarPanel panel, SpoilOfWarUiGrp grp, int idx, SpoilOfWarItem sowItem) {
            this.parentPanel = panel;
            this.uiGrp = grp;
            this.inventoryIndex = idx;

            // When itemID is null, registeredItem and uuid keep the values from the previous
            // registration.
            if (sowItem.itemID != null) {
                this.registeredItem = GameItemManager.Inst.GetItemData(sowItem.itemID);
                this.uuid = sowItem.uuid;
            }

            SetItemSprite(sowItem);

            // The listeners read the current fields when invoked, so they are added only once.
            if (listenersAdded) {
                return;
            }
            listenersAdded = true;

            btn.onClick.AddListener(delegate {
                parentPanel.OnGridClick(inventoryIndex, uiGrp);
            });

            dumpButton.onClick.AddListener(delegate {
                parentPanel.OnGridDumpClick(inventoryIndex, uiGrp);
            });
        }

        private void SetItemSprite(SpoilOfWarItem sowItem) {
            ItemData itemData = null;

            if(sowItem.itemID != null) {
                itemData = GameItemManager.Inst.GetItemData(sowItem.itemID);
            }

            // An itemID that GetItemData cannot resolve gives null here and is shown the same way
            // as an empty slot.
            if (itemData != null) {
                btn.interactable = true;
                itemImage.gameObject.SetActive(true);

                // Ship parts take their icon from the part data's PartType. Every other type uses
                // its item type.
                if (itemData.Type == ItemTypes.ShipPart) {
                    BasePartData partData = PartManager.Inst.GetPartData(sowItem.itemID);
                    itemImage.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
                }
                else {
                    itemImage.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
                }

                // The button's colorblock normal color is changed for looks.
                ColorBlock tempBtnColors = btn.colors;
                tempBtnColors.normalColor = GlobalData.GetColorFromRarity(itemData.Rarity);
                btn.colors = tempBtnColors;
            }
            else {
                // Empty slots are made non-interactable, and SetButtonState later relies on that
                // to ignore them.
                btn.interactable = false;
                itemImage.gameObject.SetActive(false);
                itemImage.sprite = null;
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            if(this.registeredItem != null) {
                // The panel is shown first. Types not listed in the switch below leave its layout
                // and content unchanged.
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true, false, null);

                switch (registeredItem.Type) {
                    case ItemTypes.ShipPart:
                        PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
                        PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(registeredItem, this.uuid);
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
                        PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(true);
                        PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(registeredItem, this.uuid);
                        break;
                }

                if(DebugConsoleManager.Inst != null) {
                    // A uuid of -1 is SpoilOfWarItem's default. With object ID display on, the
                    // name text becomes the uuid, so uuid 42 shows "42".
                    if (DebugConsoleManager.Inst.ObjectIDDisplay && this.uuid != -1) {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(this.uuid.ToString());
                    }
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            if (this.registeredItem != null) {
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false, null);
            }
        }

        public void SetButtonState(ButtonState state, bool isAnimate) {
            // Disabled (empty) cells never change state, either animated or immediate.
            if(btn.interactable == false) {
                return;
            }

            if (isAnimate) {
                // Stopping the running transition keeps two coroutines from writing sizes in the
                // same frame. The new one starts from whatever sizes the old one reached.
                if(buttonStateTransitionCr != null) {
                    StopCoroutine(this.buttonStateTransitionCr);
                }

                buttonStateTransitionCr = StartCoroutine(ButtonStateTransitionCoroutine(state));
            }
            else {
                SetButtonStateVisual(state);
            }
        }

        private IEnumerator ButtonStateTransitionCoroutine(ButtonState state) {
            float t = 0;
            float duration = 0.1f;

            RectTransform dumpClickRect = dumpButton.GetComponent<RectTransform>();
            RectTransform normalGrp = this.normalGrp;

            Vector2 startSizeD_grp = normalGrp.sizeDelta;
            Vector2 startSizeD_click = dumpClickRect.sizeDelta;

            Vector2 finalSizeD_grp = Vector2.zero;
            Vector2 finalSizeD_click = Vector2.zero;

            // For Dump, the dump button is shown and the main button disabled before the animation
            // starts. For Normal, both are reverted only after the animation ends.
            if (state == ButtonState.Dump) {
                finalSizeD_grp = new Vector2(-15f, -15f);
                finalSizeD_click = new Vector2(70f, 70f);

                dumpClickRect.gameObject.SetActive(true);
                btn.enabled = false;
            }
            else {
                finalSizeD_grp = new Vector2(0f, 0f);
                finalSizeD_click = new Vector2(0f, 0f);
            }

            while (t < 1) {
                // Using unscaled time keeps the animation running when Time.timeScale is 0. At 60
                // fps each frame adds about 0.0167 / 0.1 ≈ 0.17, so the loop ends after about 6
                // frames. t can exceed 1, but Vector2.Lerp clamps it.
                t += Time.unscaledDeltaTime / duration;
                normalGrp.sizeDelta = Vector2.Lerp(startSizeD_grp, finalSizeD_grp, t);
                dumpClickRect.sizeDelta = Vector2.Lerp(startSizeD_click, finalSizeD_click, t);

                yield return null;
            }

            // This snaps both sizes to their exact targets after the last lerp step.
            normalGrp.sizeDelta = finalSizeD_grp;
            dumpClickRect.sizeDelta = finalSizeD_click;
                        

            if(state == ButtonState.Normal) {
                dumpClickRect.gameObject.SetActive(false);
                btn.enabled = true;
            }

            // Clearing the handle keeps a later SetButtonState from calling StopCoroutine on a
            // coroutine that has already finished.
            this.buttonStateTransitionCr = null;
        }

        /// <summary>
        /// Applies the same end state as the coroutine, immediately. It is public and, unlike
        /// SetButtonState, does not check btn.interactable.
        /// </summary>
        public void SetButtonStateVisual(ButtonState state) {
            RectTransform dumpClickRect = dumpButton.GetComponent<RectTransform>();

            Vector2 startSizeD_grp = normalGrp.sizeDelta;
            Vector2 startSizeD_click = dumpClickRect.sizeDelta;

            Vector2 finalSizeD_grp = Vector2.zero;
            Vector2 finalSizeD_click = Vector2.zero;

            if (state == ButtonState.Dump) {
                finalSizeD_grp = new Vector2(-15f, -15f);
                finalSizeD_click = new Vector2(70f, 70f);

                dumpClickRect.gameObject.SetActive(true);
                btn.enabled = false;
            }
            else {
                finalSizeD_grp = new Vector2(0f, 0f);
                finalSizeD_click = new Vector2(0f, 0f);
            }

            normalGrp.sizeDelta = finalSizeD_grp;
            dumpClickRect.sizeDelta = finalSizeD_click;


            if (state == ButtonState.Normal) {
                dumpClickRect.gameObject.SetActive(false);
                btn.enabled = true;
            }
        }
    }
}
