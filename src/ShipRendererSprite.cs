/*
 * Spawns an airship under a spawn point for display, configures it, and lets the user orbit and
 * zoom a camera around it. Each setup path first builds the ship object through
 * CreateAirshipObject. It then either fully initialises the ship with parts and officers, or sets
 * up only its grid. After that it puts the ship's hierarchy on the 3DRenderingUI layer, turns off
 * its lights and resets the camera goals. Drag and scroll handlers only change targetRotate and
 * targetZoom, and Update moves the pivot and camera toward them once isSetup is true.
 */
using System.Collections.Generic;
using GameData.Officers;
using GameData.ShipParts;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class ShipRendererSprite : MonoBehaviour,IBeginDragHandler,IDragHandler,IScrollHandler
{
    /// <summary>
    /// Goal pivot angles and camera local position. Setup resets them, drag and scroll change them,
    /// and Update applies them.
    /// </summary>
    private Vector3 targetRotate;
    private Vector3 targetZoom;
    public Transform shipSpawnerPoint;
    public Transform shipCamPivot;
    public Camera shipRenderingCam;
    
    private Airship _airship;
    public Airship airship => _airship;
    private AirshipPointer _airshipPointer;
    public AirshipPointer airshipPointer => _airshipPointer;
    
    private List<PartSaveData> _shipPartData;
    
    public List<PartSaveData> shipPartData => _shipPartData;
    
    private List<OfficerSaveData> _officer;
    
    /// <summary>
    /// Reads parts and officers from the player's data for ship shipIndex. They must be stored
    /// before InitAirship, which passes them to Init.
    /// </summary>
    public void SetupShip(ShipData currentShipData, int shipIndex)
    {
        CreateAirshipObject(currentShipData.FrameId, currentShipData.ShipColor1, currentShipData.ShipColor2);

        _shipPartData = PlayerManager.Inst.Airship.GetShipPart(shipIndex, false);
        _officer =
            PlayerManager.Inst.Officers.GetOfficerInLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, shipIndex);
        
        InitAirship(currentShipData.FrameId);
    }

    /// <summary>
    /// Same flow as the indexed overload, but with caller-supplied part and officer lists in place
    /// of player data.
    /// </summary>
    public void SetupShip(ShipData currentShipData, List<PartSaveData> shipPartSaveDataIn,
        List<OfficerSaveData> officerIn)
    {
        CreateAirshipObject(currentShipData.FrameId, currentShipData.ShipColor1, currentShipData.ShipColor2);

        _shipPartData = shipPartSaveDataIn;
        _officer = officerIn;

        InitAirship(currentShipData.FrameId);
    }

    /// <summary>
    /// Builds the frame only, with no parts or officers, and integrity set to 1. It repeats the
    /// layer, light and camera reset that InitAirship does.
    /// </summary>
    public void SetupAirframe(int frameId, Color shipColor, Color shipColor2)
    {
        CreateAirshipObject(frameId, shipColor, shipColor2);
        
        _airship.InitOnlyShipGrid(frameId, null);

        _airship.GetComponent<ShipDecay>().IntegrityNumUpdate(1);

        SetLayerRecursively(_airship.gameObject, LayerMask.NameToLayer("3DRenderingUI"));
        
        var lights = _airship.GetComponentsInChildren<Light>();
        foreach (var light in lights)
        {
            light.gameObject.SetActive(false);
        }
        
        targetRotate = new Vector3(15, 225, 0);
        shipCamPivot.localEulerAngles = targetRotate;
        
        targetZoom = new Vector3(0, 0, -40);
        shipRenderingCam.transform.localPosition = targetZoom;
        
        isSetup = true;
    }

    /// <summary>
    /// Last pointer position, so each drag event measures only the movement since the previous one.
    /// </summary>
    private Vector2 tmpMouseDragPosition;
    private bool isSetup;

    
    /// <summary>
    /// Replaces any previously spawned ship. Without a PlayerManager instance it uses the default
    /// emblem colour and an empty emblem ID.
    /// </summary>
    private void CreateAirshipObject(int frameId, Color shipColor, Color shipColor2)
    {
        if (_airship != null)
        {
            Destroy(_airship.gameObject);
        }
        if(PlayerManager.Inst != null)
            _airship = AirshipManager.Inst.InstantiateAirship(frameId,shipColor,shipColor2,PlayerManager.Inst.Profile.EmblemColor,PlayerManager.Inst.Profile.EmblemID,true,true);
        else
            _airship = AirshipManager.Inst.InstantiateAirship(frameId,shipColor,shipColor2,default,"",true,true);
        _airship.name = "ShipForRendering";
        _airship.transform.parent = shipSpawnerPoint;
        _airship.transform.localPosition = Vector3.zero;
        _airship.transform.localScale = Vector3.one;
        // Control mode None and a disabled Animator keep the display ship still, apart from the
        // added 3-second eased TweenRotation.
        _airship.controlMode = AirshipControlMode.None;
        _airship.GetComponent<Animator>().enabled = false;
        var tweenRotation = _airship.gameObject.AddComponent<TweenRotation>();
        tweenRotation.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        tweenRotation.time = 3;

        _airship.transform.tag = "WhiteFaction";
        
        // The pointer wraps the new ship, so it changes every time a ship is created.
        _airshipPointer = new AirshipPointer(_airship);
    }

    /// <summary>
    /// Requires _airship from CreateAirshipObject and the stored part and officer data. Effects are
    /// initialised only when the ship has an AirshipEffect.
    /// </summary>
    private void InitAirship(int frameId)
    {
        _airship.Init(frameId, _shipPartData, _officer);

        SetLayerRecursively(_airship.gameObject, LayerMask.NameToLayer("3DRenderingUI"));
        
        _airship.PerformanceSystem.SetupCurrentPerformance();
        
        if (_airship.AirshipEffect != null)
        {
            _airship.AirshipEffect.Init(airship.PartSystem.Parts);
        }
        
        var lights = _airship.GetComponentsInChildren<Light>();
        foreach (var light in lights)
        {
            light.gameObject.SetActive(false);
        }
        
        targetRotate = new Vector3(15, 225, 0);
        shipCamPivot.localEulerAngles = targetRotate;
        
        targetZoom = new Vector3(0, 0, -40);
        shipRenderingCam.transform.localPosition = targetZoom;
        
        isSetup = true;
    }

    /// <summary>
    /// Walks the whole hierarchy depth-first, setting each object's layer. A null object ends that
    /// branch.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;
    
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    
    /// <summary>
    /// Only tints when the ship has a material.
    /// </summary>
    public void SetColor1(Color tintColor)
    {
        if (_airship.airshipMaterial != null)
        {
            airship.airshipMaterial.SetTint1Color(tintColor);
        }
    }

    public void SetColor2(Color tintColor)
    {
        if (_airship.airshipMaterial != null)
        {
            airship.airshipMaterial.SetTint2Color(tintColor);
        }
    }
    
    /// <summary>
    /// Vector3.Lerp clamps t to 1, so a value of 1.5 sets the pivot and camera exactly to their
    /// targets each frame.
    /// </summary>
    public void Update()
    {
        if (isSetup == false) return;
        
        shipCamPivot.localEulerAngles = Vector3.Lerp(shipCamPivot.localEulerAngles,targetRotate,1.5f);
        
        shipRenderingCam.transform.localPosition = Vector3.Lerp(shipRenderingCam.transform.localPosition,targetZoom,1.5f);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        tmpMouseDragPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var move = eventData.position - tmpMouseDragPosition;

        // Horizontal drag turns yaw and vertical drag tilts pitch, scaled by frame time times 100.
        // For example, 10 pixels right at a deltaTime of 0.016 adds 16 degrees of yaw.
        targetRotate = new Vector3(shipCamPivot.localEulerAngles.x - move.y * Time.deltaTime * 100,shipCamPivot.localEulerAngles.y + move.x * Time.deltaTime * 100, 0);
        
        tmpMouseDragPosition = eventData.position;
    }

    public void OnScroll(PointerEventData eventData)
    {
        // The wheel moves the camera along local z, within -80 to -30. For example, z = -40 with a
        // scroll of +15 gives -25, which is clamped to -30.
        var zoom = Mathf.Clamp(shipRenderingCam.transform.localPosition.z + eventData.scrollDelta.y,-80f,-30f);
        
        targetZoom = new Vector3(0, 0, zoom);
    }

    /// <summary>
    /// Destroys the displayed ship's object, if one exists.
    /// </summary>
    public void DestroyShip()
    {
        if (_airship != null)
        {
            Destroy(_airship.gameObject);
        }
    }
}
