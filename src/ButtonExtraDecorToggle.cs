/*
 * Shows a decoration object while the pointer is over a button and hides it when the pointer
 * leaves. In the main menu, hovering any button other than the menu's auto-selected one deselects
 * that button and hides its decoration, so only one highlight shows at a time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonExtraDecorToggle : MonoBehaviour,IPointerEnterHandler ,IPointerExitHandler
{
    [SerializeField] private GameObject decor = null;
    private Button button;
    public bool IsSelected;
    private AbstractGameModeController current;
    private void Awake()
    {
        button = GetComponent<Button>();
        IsSelected = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EnableDecor(true);

        current = SceneController.Inst.GetCurrentActiveController();

        // The cast expects the active controller in main-menu mode to be a MainMenuController.
        if(current.CurrentGameMode == AbstractGameModeController.GameMode.MAINMENU)
        { 
            MainMenuController mainMenu = current as MainMenuController;
            if(button != mainMenu.autoSelectedBtn)
            {
                mainMenu.autoSelectedBtn.OnDeselect(eventData);
                mainMenu.autoSelectedDecor.EnableDecor(false);
            }
            
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EnableDecor(false);

        // Leaving also deselects the button when IsSelected was set from outside; Awake starts it
        // as false.
        if (this.button && this.IsSelected)
        {
            this.button.OnDeselect(eventData);
        }
    }

    public void EnableDecor( bool enable)
    {
        decor.SetActive(enable);
    }
}
