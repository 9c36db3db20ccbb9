/*
 * Singleton that owns the rig cameras and the main view. It keeps a current AbstractCamera,
 * switches cameras on or off by game mode, and forwards shake requests, turning a source's
 * distance from the player ship into trauma. Visibility helpers project world points or bounds
 * through the assigned main camera, or Camera.main when none is set, and test them against the
 * screen with an optional pixel margin. Start caches the cloud component and subscribes to scene
 * changes, which toggle cloud effects per scene. OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Artngame.SKYMASTER;
using Unity.Mathematics;
using UnityEngine.Rendering.Universal;

public class CameraManager : MonoBehaviour
{
    private static CameraManager instance;
    /// <summary>
    /// Once this is set, Inst never creates another manager, even after this one is destroyed.
    /// </summary>
    private static bool isInit;

    private AbstractCamera currentCamera;

    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private Camera ssCamera;

    /// <summary>
    /// Order matters: the first entry is the starting camera, and lookups and fallbacks return the
    /// first match.
    /// </summary>
    [SerializeField]
    private List<AbstractCamera> cameraObjects;

    [SerializeField]
    private Transform environmentObject;

    [SerializeField]
    private GameObject volumetricCloudPort;

    private bool isControlFreeCamera;

    /// <summary>
    /// Fetched from mainCamera in Start. The cloud setters below assume it exists.
    /// </summary>
    private connectSuntoFullVolumeCloudsURP fullVolumeCloudComp;

    public static CameraManager Inst
    {
        get
        {
            // Builds a bare manager only if none has woken yet.
            if (instance == null && !isInit)
            {
                instance = new GameObject { name = "CameraManager" }.AddComponent<CameraManager>();
                isInit = true;
            }
            return instance;
        }
    }

    public Camera MainCamera
    {
        get { return mainCamera; }
        set { mainCamera = value; }
    }

    private void Awake()
    {
        // Replaces any manager that Inst built earlier, so the scene instance takes over.
        instance = this;
        if (cameraObjects.Count > 0)
        {
            currentCamera = cameraObjects[0];
        }
        isInit = true;
    }

    void Start()
    {
        fullVolumeCloudComp = mainCamera.GetComponent<connectSuntoFullVolumeCloudsURP>();
        // Paired with the unsubscribe in OnDestroy, so a destroyed manager is not called on later
        // scene changes.
        SceneManager.activeSceneChanged += OnActiveSceneChanged;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }

    /// <summary>
    /// If the current camera is inactive or disabled, the first active and enabled one in list
    /// order takes over. If none is, the old current camera is still returned.
    /// </summary>
    public AbstractCamera GetCurrentCamera()
    {
        if (!currentCamera.isActiveAndEnabled)
        {
            foreach (var cam in cameraObjects)
            {
                if (cam.isActiveAndEnabled)
                {
                    currentCamera = cam;
                    return currentCamera;
                }
            }
        }

        return currentCamera;
    }

    public Camera GetScreenshotCamera()
    {
        return ssCamera;
    }

    /// <summary>
    /// Returns the first camera of the mode's type in list order. Returns null when there is none,
    /// or when the mode is not PORT, BATTLE or TRAVEL.
    /// </summary>
    public AbstractCamera GetGameModeCamera(AbstractGameModeController.GameMode gameMode)
    {
        foreach (var cam in cameraObjects)
        {
            switch (gameMode)
            {
                case AbstractGameModeController.GameMode.PORT:
                    if (cam is PortCamera)
                    {
                        return cam;
                    }
                    break;
                case AbstractGameModeController.GameMode.BATTLE:
                    if (cam is BattleCamera)
                    {
                        return cam;
                    }
                    break;
                case AbstractGameModeController.GameMode.TRAVEL:
                    if (cam is TravelCamera)
                    {
                        return cam;
                    }
                    break;
            }
        }

        return null;
    }

    /// <summary>
    /// Enables every camera of the mode's type and disables the rest, so with two matches both stay
    /// enabled and the later one becomes current. Returns null in every case, so read the new
    /// camera with GetCurrentCamera. Other modes change nothing.
    /// </summary>
    public AbstractCamera SwitchModeCamera(AbstractGameModeController.GameMode gameMode)
    {
        foreach (var cam in cameraObjects)
        {
            switch (gameMode)
            {
                case AbstractGameModeController.GameMode.PORT:
                    if (cam is PortCamera)
                    {
                        cam.enabled = true;
                        currentCamera = cam;
                    }
                    else
                    {
                        cam.enabled = false;
                    }
                    break;
                case AbstractGameModeController.GameMode.BATTLE:
                    if (cam is BattleCamera)
                    {
                        cam.enabled = true;
                        currentCamera = cam;
                    }
                    else
                    {
                        cam.enabled = false;
                    }
                    break;
                case AbstractGameModeController.GameMode.TRAVEL:
                    if (cam is TravelCamera)
                    {
                        cam.enabled = true;
                        currentCamera = cam;
                    }
                    else
                    {
                        cam.enabled = false;
                    }
                    break;
            }
        }

        return null;
    }

    public void SetEnableEnvironment(bool enable)
    {
        environmentObject.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Falls back to Camera.main when no main camera is assigned, as GetWorldToScreenPoint does.
    /// </summary>
    public Ray GetRay(Vector2 inputPosition)
    {
        if (mainCamera != null)
        {
            return mainCamera.ScreenPointToRay(inputPosition);
        }
        else
        {
            return Camera.main.ScreenPointToRay(inputPosition);
        }
    }

    public bool IsWorldPointInsideCameraView(Vector3 worldPos, int threshold = 0)
    {
        var screenPoint = GetWorldToScreenPoint(worldPos);

        // A negative z means the point is behind the camera, where the projected x and y are
        // mirrored and could pass the screen test.
        if (screenPoint.z < 0) return false;

        return IsScreenPointInsideCameraView(screenPoint, threshold);
    }

    public bool IsBoundsInsideCameraView(Bounds bounds, int threshold = 0)
    {
        var min = bounds.min;
        var max = bounds.max;

        // 计算包围盒每个顶点在屏幕上的位置，如果存在，则判定为在镜头内
        // 设计目的是因为中心点在屏幕内不代表整个包围盒都在屏幕内
        // 传入阈值屏幕扩张以扩张渲染弹窗
        var center = GetWorldToScreenPoint(bounds.center);
        // A centre behind the camera has mirrored screen coordinates, so all eight corners are
        // tested.
        if (center.z < 0)
        {
            return IsWorldPointInsideCameraView(min, threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(max.x, min.y, min.z), threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(min.x, max.y, min.z), threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(max.x, max.y, min.z), threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(min.x, min.y, max.z), threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(max.x, min.y, max.z), threshold) ||
                   IsWorldPointInsideCameraView(new Vector3(min.x, max.y, max.z), threshold) ||
                   IsWorldPointInsideCameraView(max, threshold);
        }
        if (IsScreenPointInsideCameraView(center, threshold)) { return true; }
        else
        {
            // An off-screen centre tests only the corners nearest the screen, chosen as if screen
            // right were world +x and screen up were world +z. Off the right edge it tests the
            // min.x corners, above the top the min.z corners, and below the bottom the max.z
            // corners.
            if (center.x > Screen.width)
            {
                if (center.y > Screen.height)
                {
                    return IsWorldPointInsideCameraView(min, threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(min.x, min.y, max.z), threshold);
                }
                else if (center.y < 0)
                {
                    return IsWorldPointInsideCameraView(new Vector3(min.x, max.y, max.z), threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(min.x, min.y, max.z), threshold);
                }
                return IsWorldPointInsideCameraView(new Vector3(min.x, max.y, max.z), threshold) ||
                       IsWorldPointInsideCameraView(new Vector3(min.x, min.y, max.z), threshold) ||
                       IsWorldPointInsideCameraView(min, threshold) ||
                       IsWorldPointInsideCameraView(new Vector3(min.x, max.y, min.z), threshold);
            }
            else if (center.x < 0)
            {
                if (center.y > Screen.height)
                {
                    return IsWorldPointInsideCameraView(new Vector3(max.x, min.y, max.z), threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(max.x, min.y, min.z), threshold);
                }
                else if (center.y < 0)
                {
                    return IsWorldPointInsideCameraView(max, threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(max.x, min.y, max.z), threshold);
                }
                return IsWorldPointInsideCameraView(max, threshold) ||
                       IsWorldPointInsideCameraView(new Vector3(max.x, min.y, max.z), threshold) ||
                       IsWorldPointInsideCameraView(new Vector3(max.x, max.y, min.z), threshold) ||
                       IsWorldPointInsideCameraView(new Vector3(max.x, min.y, min.z), threshold);
            }
            else
            {
                if (center.y > Screen.height)
                {
                    return IsWorldPointInsideCameraView(min, threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(max.x, min.y, min.z), threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(min.x, max.y, min.z), threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(max.x, max.y, min.z), threshold);
                }
                else if (center.y < 0)
                {
                    return IsWorldPointInsideCameraView(new Vector3(min.x, max.y, max.z), threshold) ||
                           IsWorldPointInsideCameraView(max, threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(max.x, min.y, max.z), threshold) ||
                           IsWorldPointInsideCameraView(new Vector3(min.x, min.y, max.z), threshold);
                }
            }
        }

        // Reached when the centre lies within the screen rectangle, edges included, but failed the
        // threshold test. Examples are a centre exactly on an edge with threshold 0, or one inside
        // a margin cut off by a negative threshold. The box then counts as visible.
        return true;
    }

    /// <summary>
    /// Bounds are strict and widened by threshold pixels on every side: width 1920 with threshold
    /// 50 accepts x from just above -50 to just below 1970. A negative threshold narrows the area.
    /// </summary>
    public bool IsScreenPointInsideCameraView(Vector3 screenPoint, int threshold = 0)
    {
        if (threshold == 0)
        {
            return screenPoint.x > 0 && screenPoint.x < Screen.width &&
                   screenPoint.y > 0 && screenPoint.y < Screen.height;
        }
        else
        {
            return screenPoint.x > -threshold && screenPoint.x < Screen.width + threshold &&
                   screenPoint.y > -threshold && screenPoint.y < Screen.height + threshold;
        }
    }

    public Vector3 GetWorldToScreenPoint(Vector3 worldPos)
    {
        Vector3 screenPoint;

        if (mainCamera != null)
        {
            screenPoint = mainCamera.WorldToScreenPoint(worldPos);
        }
        else
        {
            screenPoint = Camera.main.WorldToScreenPoint(worldPos);
        }

        return screenPoint;
    }

    /// <summary>
    /// Goes through GetCurrentCamera, so a disabled current camera is swapped for an active one
    /// first.
    /// </summary>
    public void ShakeCamera(AbstractCamera.CameraShakeType shakeConditional, float addTraumaValue = 0)
    {
        GetCurrentCamera().ShakeCamera(shakeConditional, addTraumaValue);
    }

    public void ShakeCameraForDistantSource(float dist)
    {
        // Maps distance 500 to 0 and 100 to 1 linearly and extrapolates beyond them, hence the
        // clamp. 300 gives 0.5, 50 gives 1.125 and then 1, and 600 gives -0.25 and then 0.
        float addTraumaValue = math.remap(500, 100, 0, 1, dist);
        addTraumaValue = math.clamp(addTraumaValue, 0, 1f);

        ShakeCamera(AbstractCamera.CameraShakeType.BaseShake, addTraumaValue);
    }

    public void ShakeCameraForDistantSource(Vector3 source)
    {
        // Needs a player ship, since the distance is measured from its position to the source.
        float dist = Vector3.Distance(PlayerManager.Inst.Airship.GetPlayerShip().Position(), source);

        ShakeCameraForDistantSource(dist);
    }

    private void EnableFullVolumetricCloud(bool isOn)
    {
        fullVolumeCloudComp.enabled = isOn;
    }

    public void SetFullVolumetricCloudSteps(int steps)
    {
        fullVolumeCloudComp.steps = steps;
    }

    public void SetFullVolumetricCloudDownSample(bool doDownSample)
    {
        fullVolumeCloudComp.downSample = doDownSample ? 2 : 1;
    }

    public void SetCameraForMainMenuPort(bool toMainMenu = true)
    {
        if (toMainMenu)
        {
            // Disabling every rig camera stops them from moving the rig transforms placed below.
            foreach (var cam in cameraObjects)
            {
                cam.enabled = false;
            }
            // Clears the WorldSpaceUI bit. If no layer has that name, NameToLayer returns -1 and
            // C# masks the shift count to 31, so bit 31 changes instead.
            mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("WorldSpaceUI"));
            ServerTime.Inst.ResetTime();
            // Find paths are relative to this object. Find returns null for a missing child, and
            // the assignment then throws.
            transform.Find("CombinedCamaraRig").position = Vector3.zero;
            transform.Find("CombinedCamaraRig/Pivot").eulerAngles = Vector3.zero;
            transform.Find("CombinedCamaraRig/Pivot/MasterCamera").position = new Vector3(39.6f, -2.7f, -20.5f);
            transform.Find("CombinedCamaraRig/Pivot/MasterCamera").eulerAngles = new Vector3(1.4f, -73.9f, 0);
            TimeOfDay.Inst.SetTimeOfDay(18.3f);
        }
        else
        {
            // Restores the layer and zeroes the rig but leaves the rig cameras disabled.
            // SwitchModeCamera enables one again.
            mainCamera.cullingMask |= (1 << LayerMask.NameToLayer("WorldSpaceUI"));
            transform.Find("CombinedCamaraRig").position = Vector3.zero;
            transform.Find("CombinedCamaraRig/Pivot").eulerAngles = Vector3.zero;
            transform.Find("CombinedCamaraRig/Pivot/MasterCamera").position = Vector3.zero;
            transform.Find("CombinedCamaraRig/Pivot/MasterCamera").eulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Full volumetric clouds run in BATTLE, TRAVEL, PVP, DriveSimulator and TUTORIAL_COMBAT, and
    /// the port cloud object runs only in PORT. Both are off in the other listed scenes, and a
    /// scene name not listed leaves both as they were.
    /// </summary>
    private void OnActiveSceneChanged(Scene fromScene, Scene toScene)
    {
        switch (toScene.name)
        {
            case "LanguageSelection":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "PersistenceScene":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "BATTLE":
                EnableFullVolumetricCloud(true);
                volumetricCloudPort.SetActive(false);
                break;
            case "PORT":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(true);
                break;
            case "TRAVEL":
                EnableFullVolumetricCloud(true);
                volumetricCloudPort.SetActive(false);
                break;
            case "MAINMENU":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "PVP":
                EnableFullVolumetricCloud(true);
                volumetricCloudPort.SetActive(false);
                break;
            case "PVPMenu":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "DriveSimulator":
                EnableFullVolumetricCloud(true);
                volumetricCloudPort.SetActive(false);
                break;
            case "TUTORIAL_COMBAT":
                EnableFullVolumetricCloud(true);
                volumetricCloudPort.SetActive(false);
                break;
            case "TUTORIAL_SHIPYARD":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "Shipyard":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
            case "ShipyardLoadout":
                EnableFullVolumetricCloud(false);
                volumetricCloudPort.SetActive(false);
                break;
        }
        // Runs after every scene change, whether the scene is listed or not.
        GraphicSettingPanel.UpdateEnableAtmosphereRenderFeature();
        GraphicSettingPanel.UpdateEnableShadowCastingRenderFeature();
    }
}
