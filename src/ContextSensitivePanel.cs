/*
 * Delays and shows context-sensitive help. TriggerContextSensitiveEvent picks a context and a
 * delay, Update adds scaled frame time up to that delay, and DisplayContext then either plays a
 * help display in (battle movement, fire weapon) or invokes the registered callback with true
 * (navigation map, take-off, click-to-advance). currentContextType, currentTimer and triggerTimer
 * are shared by these methods, and a negative currentTimer means nothing is pending.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ContextSensitivePanel : MonoBehaviour
{
    /*************************
    * Enumerators
    *************************/
    public enum ContextTypes
    {
        None,
        NavigationMap,
        BattleMovement,
        FireWeapon,
        TakeOff,
        ClickToAdvance,
    }

    /*************************
    * Serialized Variables
    *************************/

    // Context Sensitive
    [SerializeField] private ContextSensitiveDisplay battleMovementUI;
    [SerializeField] private ContextSensitiveDisplay fireWeaponUI;

    /*************************
    * Private Variables
    *************************/

    // Display Context
    private float currentTimer;
    /// <summary>
    /// Seconds to wait before the current context is shown; TriggerContextSensitiveEvent overwrites
    /// it, so SetDelayTimer only takes effect when called after it.
    /// </summary>
    private float triggerTimer;
    private bool battleControlGuideEnabled;
    private ContextTypes currentContextType = ContextTypes.None;
    private UnityAction<bool> currentContextCallback;

    /*************************
    * Public Accessors
    *************************/
    public ContextTypes CurrentContextType
    {
        get { return currentContextType; }
        set { currentContextType = value; }
    }

    public bool BattleControlGuideEnabled
    {
        get { return battleControlGuideEnabled; }
        set { battleControlGuideEnabled = value; }
    }

    private void Start()
    {
        // GetInt returns 0 for a missing key, so the guide starts enabled unless a nonzero value
        // was stored.
        battleControlGuideEnabled = PlayerPrefs.GetInt("Battle-Control-Guide") == 0;
    }

    /*************************
    * Timer Methods
    *************************/
    public void TriggerContextSensitiveEvent(ContextTypes type)
    {
        // With the guide off, the two battle contexts return before any field changes, so an
        // earlier pending context stays untouched.
        if (!(battleControlGuideEnabled))
        {
            if (type == ContextTypes.BattleMovement ||
                type == ContextTypes.FireWeapon)
            {
                return;
            }
        }
            

        currentContextType = type;
        currentTimer = 0f;

        // None has no case and keeps the previous triggerTimer; for example ClickToAdvance shows
        // after 1 second, and TakeOff and NavigationMap after 3.
        switch (currentContextType)
        {
            case ContextTypes.BattleMovement:
                triggerTimer = battleMovementUI.DisplayDelay;
                break;
            case ContextTypes.FireWeapon:
                triggerTimer = fireWeaponUI.DisplayDelay;
                break;
            case ContextTypes.ClickToAdvance:
                triggerTimer = 1;
                break;
            case ContextTypes.TakeOff:
            case ContextTypes.NavigationMap:
                triggerTimer = 3;
                break;
        }
    }

    public void CancelCurrentTriggerEvent()
    {
        CancelTriggerEvent(currentContextType);
    }

    public void CancelTriggerEvent(ContextTypes type)
    {
        // A cancel naming a context other than the current one is ignored, so a stale cancel
        // cannot clear a newer trigger.
        if (currentContextType != type)
        {
            return;
        }

        battleMovementUI.PlayTransitionOut();
        fireWeaponUI.PlayTransitionOut();

        currentContextCallback?.Invoke(false);
        currentContextType = ContextTypes.None;
        currentTimer = -1f;
    }

    public void SetContextSensitiveCallback(UnityAction<bool> callback)
    {
        // Replacing a callback with a different non-null one first tells the old one false;
        // passing null clears it with no notice.
        if (callback != null && callback != currentContextCallback)
        {
            currentContextCallback?.Invoke(false);
        }

        currentContextCallback = callback;
    }

    public void SetDelayTimer(float time)
    {
        triggerTimer = time;
    }

    /*************************
    * Update
    *************************/
    void Update()
    {
        // IF no Context Type is enabled...
        if (currentContextType == ContextTypes.None || currentTimer < 0)
        {
            return;
        }

        // Increase Timer ...
        currentTimer += Time.deltaTime;

        // IF the timer exceeds cooldown...
        if (currentTimer >= triggerTimer)
        {
            // Setting currentTimer to -1 afterwards makes each trigger display once;
            // Time.deltaTime is scaled, so a zero timeScale holds the countdown.
            DisplayContext();

            currentTimer = -1f;
        }
    }

    /*************************
    * Private Methods
    *************************/
    private void DisplayContext()
    {
        switch (currentContextType)
        {
            case ContextTypes.BattleMovement:
                battleMovementUI.PlayTransitionIn();
                break;
            case ContextTypes.FireWeapon:
                fireWeaponUI.PlayTransitionIn();

                triggerTimer = fireWeaponUI.DisplayDelay;
                break;
            case ContextTypes.NavigationMap:
            case ContextTypes.TakeOff:
            case ContextTypes.ClickToAdvance:
                currentContextCallback?.Invoke(true);
                break;
        }
    }
}
