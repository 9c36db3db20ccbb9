/*
 * Shows one enemy ship's name, radar image, hull and shield bars, and a button for engaging it.
 * Init binds the ship and subscribes to its loss events. Update then polls hull and shield each
 * frame until the display is Surrendered. The display mode sets whether the button is interactable
 * and fires an animator trigger. RefreshDisplayMode recomputes the mode from the player ship's
 * engaged target and whether this ship is down.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class EnemyFleetStatusDisplay : MonoBehaviour
{
    public enum DisplayMode
    {
        None,
        Normal,
        Engaged,
        Surrendered,
    }

    [SerializeField, Header("Setup")]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private Image shipImg;

    [SerializeField]
    public Button button;

    [SerializeField]
    private GameObject normalGrp;

    [SerializeField]
    private GameObject engageGrp;

    [SerializeField]
    private GameObject surrenderGrp;

    [SerializeField]
    private UiBar hpBar;
    
    [SerializeField]
    private UiBar shieldBar;

    [SerializeField]
    private Animator anim;

    /// <summary>
    /// Update and RefreshDisplayMode do nothing until Init, and again after UnInit clears the ship.
    /// </summary>
    private bool isInit = false;
    private Airship airship;
    private DisplayMode currentMode = DisplayMode.None;

    private float hpMaxValue = 0;
    private float shieldMaxValue = 0;
    public void Init(Airship in_airship,string name)
    {
        this.isInit = true;
        this.airship = in_airship;
        this.nameText.SetText(LocalizationManager.Inst.GetLocalizedValue(name));
        this.shipImg.sprite = Resources.Load<Sprite>("AirshipRadar/T_Radar_"+airship.PrefabId);

        hpMaxValue = airship.PerformanceSystem.GetTotalHitPoint();
        // The shield maximum is clamped to at least 1 so the bar never gets a zero range; a ship
        // with no shield gets maximum 1, and Update feeds it 0.
        shieldMaxValue = Mathf.Max(1, airship.PerformanceSystem.GetTotalShieldCapacity());
        hpBar.SetBarMaxValue(hpMaxValue);
        shieldBar.SetBarMaxValue(shieldMaxValue);
        button.interactable = true;
        // Existing listeners are removed first, so calling Init again leaves a single click
        // handler.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(()=>
        {
            OnButtonClicked();
        });

        // Surrender and the loss of commands, drives or power all switch the display to
        // Surrendered.
        airship.ShipEventSystem.onSurrender += () => 
        {
            ChangeToMode(DisplayMode.Surrendered);            
        };

        airship.ShipEventSystem.onCommandsDestroyed += () =>
        {
            ChangeToMode(DisplayMode.Surrendered);
        };
        airship.ShipEventSystem.onDrivesDestroyed += () =>
        {
            ChangeToMode(DisplayMode.Surrendered);
        };
        airship.ShipEventSystem.onPoweroutage += () =>
        {
            ChangeToMode(DisplayMode.Surrendered);
        };
    }

    public void UnInit()
    {
        this.isInit = false;
        this.airship = null;
    }

    void OnButtonClicked()
    {
        // A click is ignored when this ship is already the player's engaged target or is down;
        // otherwise the player ship engages it.
        if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetEngagedTarget() == this.airship) return;
        if (this.airship.IsShipDown()) return;
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetEngagedTarget(airship);
    }

    public void ChangeToMode(DisplayMode mode)
    {
        // Repeating the current mode returns early, so the animator trigger fires only on a real
        // change.
        if (currentMode == mode) return;

        currentMode = mode;

        switch (mode)
        {
            case DisplayMode.Normal:
                button.interactable = true;
                anim.SetTrigger("Normal");
                break;
            case DisplayMode.Engaged:
                button.interactable = false;
                anim.SetTrigger("Engaged");
                break;
            case DisplayMode.Surrendered:
                button.interactable = false;
                anim.SetTrigger("Surrendered");
                break;
            // None only records the mode and leaves the button and animator as they are.
            case DisplayMode.None:
                break;
        }
    }

    private void Update()
    {
        if (isInit == false) return;
        // Once Surrendered, the bars stop updating and keep their last values.
        if (currentMode == DisplayMode.Surrendered) return;

        hpBar.SetBarValue(airship.ResourceSystem.AllPartIntegrity, hpMaxValue);
        if(airship.PerformanceSystem.GetTotalShieldCapacity() != 0)
        {
            int curSC = airship.ResourceSystem.CurrentShieldIntegrity;
            
            shieldBar.SetBarValue(curSC, shieldMaxValue);
        }
        else
        {
            shieldBar.SetBarValue(0, shieldMaxValue);
        }
    }

    public void RefreshDisplayMode()
    {
        if (isInit == false) return;

        var eng_target = PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetEngagedTarget();

        // The engaged check comes first, so a ship that is both engaged and down shows Engaged.
        if (airship == eng_target)
        {
            ChangeToMode(DisplayMode.Engaged);
            return;
        }

        // 額外檢查一次有沒有沉了
        if (airship.IsShipDown())
        {
            ChangeToMode(DisplayMode.Surrendered);
            return;
        }

        ChangeToMode(DisplayMode.Normal);        
    }
}
