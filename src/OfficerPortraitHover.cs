/*
 * Portrait tile for an officer that fills its badge, localized class and insignia from the officer
 * data and opens the hover detail panel on pointer enter. For the player's own tray outside
 * battle, releasing the pointer opens the officer career view. officerSave and officerData come
 * from the base class. SetPlayerTray decides whether the save is re-read from the player's roster
 * before it is shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
public class OfficerPortraitHover : AbstractOfficerHoverAble, IPointerUpHandler
{
    [SerializeField]
    private Image officePortrait = null;
    [SerializeField]
    private RectTransform officeButton = null;
    [SerializeField]
    private TextMeshProUGUI officeClassText = null;
    [SerializeField]
    private Image officeClassBadge = null;

    /// <summary>
    /// Base tile size; FitOfficerButton derives the wider size from it.
    /// </summary>
    private Vector2 defaultOfficerSize = new Vector2(142f, 142f);
    private bool isPlayerTray;

    public override void SetOfficer(GameData.Officers.OfficerSaveData save, OfficersData data)
    {
        // The base call runs first, ahead of the sprite and text lookups below.
        base.SetOfficer(save, data);
        officePortrait.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(data);
        officeClassText.text = LocalizationManager.Inst.GetLocalizedValue("officer_type_" + data.OFFICERTYPES.ToString());
        officeClassBadge.sprite = OfficersManager.Inst.GetOfficerInsigniaSprite(data);
        officeClassBadge.SetNativeSize();   
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        // The career view opens only for the player's own officers and never while the game mode
        // is BATTLE.
        if(isPlayerTray && officerSave != null)
        {
            if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.BATTLE)
            {
                PersistencePanel.Inst.OpenOfficerCareer(officerSave.UUID);
            }
        }
    }

    public void SetPlayerTray(bool isPlayer)
    {
        isPlayerTray = isPlayer;
    }

    /// <summary>
    /// During hover UI on menu, we need to fit the officer tray.
    /// The hover UI normally happens when we highlight officer from the tray, as in Squad panel ie. assign, remove.
    /// </summary>
    /// <param name="isOpen"> the detail is hover opened </param>
    /// <param name="skillCount"></param>
    public void FitOfficerButton(bool isOpen, int skillCount)
    {
        if (isOpen)
        {
            officeButton.sizeDelta = defaultOfficerSize;
        }
        else
        {
            // The closed width is twice the base plus 25 per skill, e.g. 3 skills give 142*2 + 75
            // = 359 wide by 142 high.
            officeButton.sizeDelta = new Vector2((defaultOfficerSize.x * 2) + (skillCount * 25), defaultOfficerSize.y);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if(officerData == null || officerSave == null)
        {
            return;
        }

        if (isPlayerTray)
        {
            // Player-tray saves are re-read by UUID so the panel shows current roster data; the
            // lookup may return null, which is checked next.
            officerSave = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(officerSave.UUID);
        }

        if(officerSave == null)
        {
            return;
        }

        PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSave, officerData);
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(true, false);
    }
}
