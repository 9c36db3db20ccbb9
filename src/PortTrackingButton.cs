/*
 * A toggle version of the port tracking image. It adds its port to or removes it from the player's
 * tracked ports, plays a feedback sound, and syncs every tracking component registered for the
 * same port through the shared allPortTrackingDict.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PortTrackingButton : PortTrackingImage
{
    [SerializeField] private Toggle toggle = null;

    protected virtual void Start()
    {
        toggle.onValueChanged.AddListener(OnClickToggle);
    }

    /// <summary>
    /// SetIsOnWithoutNotify keeps OnClickToggle from firing, so a sync from another component does
    /// not change the list again or replay sounds.
    /// </summary>
    public override void SetPortIsTracking(bool isTracking)
    {
        toggle.SetIsOnWithoutNotify(isTracking);
    }

    private void OnClickToggle(bool isOn)
    {
        if (isOn)
        {
            PlayerManager.Inst.Profile.AddTrackingPortIDToList(portId);
            AkSoundEngine.PostEvent("Play_GUI_Weapon_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
        else
        {
            PlayerManager.Inst.Profile.RemoveTrackingPortIDToList(portId);
            AkSoundEngine.PostEvent("Play_GUI_Skill_Ready", CameraManager.Inst.MainCamera.gameObject);
        }


        NotifyAllPortTracking(isOn);
    }

    /// <summary>
    /// The list for this port includes this component itself; null entries are skipped.
    /// </summary>
    private void NotifyAllPortTracking(bool isTracking)
    {
        foreach (var component in allPortTrackingDict[portId])
        {
            if (component != null)
            {
                component.SetPortIsTracking(isTracking);
            }
        }
    }

    /// <summary>
    /// Only when the port has an entry, this unregisters the component from it and silently turns
    /// the toggle off.
    /// </summary>
    public override void RemoveSelfFromDictList()
    {
        if (allPortTrackingDict.ContainsKey(portId))
        {
            if (allPortTrackingDict[portId].Contains(this))
            {
                allPortTrackingDict[portId].Remove(this);
            }
            toggle.SetIsOnWithoutNotify(false);
        }
    }
}
