/*
 * Runs the player airship's scene transitions between travel, port and battle as coroutines. Each
 * transition mixes the camera update mode, free-camera permission, airship animation values,
 * effects, sound and timeline playback, with timed waits between the steps. Init must run first,
 * because it stores the airship transform, the location controller and the components that every
 * transition uses. The port transitions read the controller's LocationPoint as a PortLocationPoint
 * and stop at once when it is not one. isMABPlaying records that the ascend sound was posted, so
 * StopShipMABSound posts the stop event only once for each start.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    [SerializeField] private float sceneDelaySecond;
    [SerializeField] private TweenPositionAnimation transitionTweenPositionLerp;
    
    [HideInInspector] public TweenRotation tweenRotation;
    private AirshipAnimation airshipAnim;

    private Transform airship;
    private AirshipLocation controller;

    private bool isMABPlaying;

    public void Init(Transform airship, AirshipLocation controller)
    {
        this.airship = airship;
        this.controller = controller;
        tweenRotation = airship.GetComponent<TweenRotation>();
        airshipAnim = airship.GetComponent<AirshipAnimation>();
    }

    /// <summary>
    /// Waits 6 seconds, then settles the airship and ends lifting. It restores the FixedUpdate
    /// camera and free camera that the outgoing port transition switched off.
    /// </summary>
    public IEnumerator TravelTransitionIn()
    {
        yield return new WaitForSeconds(6f);
        // 0 settles the descend/ascend value between the 1 used when lifting off and the -1 used
        // when landing.
        airshipAnim.SetDescendingAscendingOverDuration(0.0f, 1.5f);
        
        if (PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect != null)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.TrailTurnOn();
            PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.LiftingEnd();
        }
        
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);
        AAFreeCamera.SetAllowFreeCamMode(true);
        
        // Each of these notices is queued only if it has not been shown before.
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("134");
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("133");
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("132");
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("131");
    }
    
    public IEnumerator PortTransitionOut()
    {
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.LateUpdate); //set to LateUpdate so that port position can be adjusted in Unity Timeline
        AAFreeCamera.SetAllowFreeCamMode(false); //disable for smooth tween
        isMABPlaying = true;
        AkSoundEngine.PostEvent("Play_Ship_MAB_Ascend_M", CameraManager.Inst.MainCamera.gameObject);

        if (PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect != null)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.LiftingStart();
        }

        PlayerManager.Inst.Airship.SetupEscortPosition(); // set player airship Y position to a certain value in interior, guarantees player airship is walkable
        // Active value 1 here is reversed by -1 in PortTransitionIn.
        airshipAnim.SetActiveInActiveValueOverDuration(1.0f, 1.5f); // Turn player airship on and off, ensures it doesn't turn on before official voyage
        airshipAnim.SetDescendingAscendingOverDuration(1.0f, 1.5f);
        
        yield return new WaitForSeconds(2.0f); // little delay to allow animation to take place
        TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.PortToTravel);
        // Started as a separate coroutine, so the position tween runs during the sceneDelaySecond
        // wait instead of before it.
        StartCoroutine(transitionTweenPositionLerp.Tween(transform.localPosition, Vector3.zero)); // lerp to 0 in local space
        yield return new WaitForSeconds(sceneDelaySecond);
    }

    /// <summary>
    /// isSkip leaves out the descent, sound, effects, camera changes and rotation tween. Both paths
    /// play the TravelToPort timeline and tween to the dock.
    /// </summary>
    public IEnumerator TravelTransitionOut(bool isSkip = false)
    {
        var destination = controller.LocationPoint as PortLocationPoint;

        // Without a port destination there is no dock to tween to, so nothing happens.
        if (destination == null)
            yield break;

        if (!isSkip)
        {
            CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.LateUpdate); //set to LateUpdate so that port position can be adjusted in Unity Timeline
            AAFreeCamera.SetAllowFreeCamMode(false); //disable for smooth tween
            isMABPlaying = true;
            AkSoundEngine.PostEvent("Play_Ship_MAB_Ascend_M", CameraManager.Inst.MainCamera.gameObject);

            if (PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect != null)
            {
                PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.TrailTurnOff();
                PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.LandingStart();
            }
            
            airshipAnim.SetDescendingAscendingOverDuration(-1.0f, 1.5f); // Have player airship descend for fancy TransitionOut
            
            yield return new WaitForSeconds(2.0f); // little delay to allow animation to take place
            TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.TravelToPort);
            // The rotation and position tweens run at the same time, turning to the transition
            // point while moving toward the dock.
            StartCoroutine(tweenRotation.Tween(airship.eulerAngles, destination.TransitionPoint.eulerAngles));
            StartCoroutine(transitionTweenPositionLerp.Tween(transform.localPosition, destination.DockPoint.localPosition));
            yield return new WaitForSeconds(sceneDelaySecond);
        }
        else
        {
            TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.TravelToPort);
            StartCoroutine(transitionTweenPositionLerp.Tween(transform.localPosition, destination.DockPoint.localPosition));
            yield return new WaitForSeconds(sceneDelaySecond);
        }
    }

    public IEnumerator PortTransitionIn()
    {
        var destination = controller.LocationPoint as PortLocationPoint;
        if (destination == null)
            yield break;

        // Rotates to the dock's orientation and waits out the scene delay before ending the
        // landing effects.
        StartCoroutine(tweenRotation.Tween(airship.eulerAngles, destination.DockPoint.eulerAngles));
        yield return new WaitForSeconds(sceneDelaySecond);

        if (PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect != null)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.LandingEnd();
        }

        // -1 reverses the active value set by PortTransitionOut.
        airshipAnim.SetActiveInActiveValueOverDuration(-1.0f, 1.5f);
        airshipAnim.SetDescendingAscendingOverDuration(0.0f, 1.5f);
        
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);
        AAFreeCamera.SetAllowFreeCamMode(true);
    }

    public void PortLandingInformation(PortCamera portCameraScript)
    {
        // Returns early in edit mode, so the dock scroll only happens at runtime.
        if (Application.isPlaying == false)
            return;

        var destination = controller.LocationPoint as PortLocationPoint;
        if (destination == null)
            return;

        portCameraScript.ScrollToDock(destination.DockPoint.localPosition);
    }

    public IEnumerator BattleTransitionIn()
    {
        TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.TravelToBattle);
        AAFreeCamera.SetAllowFreeCamMode(true);
        yield return null;
    }
    
    public IEnumerator BattleTransitionOut()
    {
        TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.BattleToTravel);
        AAFreeCamera.SetAllowFreeCamMode(true);
        // The 1.1-second wait holds the caller until the battle-to-travel timeline has had time to
        // start.
        yield return new WaitForSeconds(1.1f);
    }
    
    public void StopShipMABSound()
    {
        // Posts the stop event only in play mode and only while an ascend sound is marked as
        // playing, then clears the flag.
        if (Application.isPlaying)
        {
            if (isMABPlaying)
            {
                AkSoundEngine.PostEvent("Stop_Ship_MAB_Ascend_M", CameraManager.Inst.MainCamera.gameObject);
                isMABPlaying = false;
            }
        }
    }
}
