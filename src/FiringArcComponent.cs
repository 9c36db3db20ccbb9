/*
 * Draws a bound airship's weapon firing arcs into a render texture and shows that texture on this
 * object's mesh, which follows the ship. BindShip lazily creates the texture and materials, sizes
 * the mesh to the longest weapon range plus a hull margin, subscribes to the ship's part,
 * performance and firing-chain events, and forces a first redraw. Those events only set a dirty
 * flag. LateUpdate turns that flag into at most one redraw per half second of unscaled time. Each
 * redraw blits one arc per eligible weapon through DrawArc. ShouldRender gates both the redraw and
 * the per-frame follow, and shows or hides the renderer to match.
 */
using UnityEngine;

public class FiringArcComponent : MonoBehaviour
{
    int width, height;

    [SerializeField]
    Material drawMat;

    bool isInit;

    Material drawMatInst;
    Material displayMatInst;
    RenderTexture rt;

    float currentMeshScale;

    /// <summary>
    /// Shader property IDs cached once in Init, so every SetFloat/SetColor/SetVector call below
    /// depends on Init having run first.
    /// </summary>
    int offsetProperty, rotationProperty, scaleProperty, arcProperty, quadSizeProperty, bgColorProperty, baseColorProperty, lineColorProperty, lineSizeProperty;

    [HideInInspector] public Airship airship;
    MeshRenderer mesh;

    float maxRange_Weapon; // 實際武器最大射程 (不包含 padding)
    float maxRange_Padding; // 實際武器最大射程和畫面最大射程的間隙 (padding)

    [HideInInspector] public bool isFiringArcIndicatorActive;
    bool isDirty;
    /// <summary>
    /// Seconds of unscaled time that a dirty flag waits before the texture is redrawn; dirty marks
    /// that arrive within this wait are merged into one redraw.
    /// </summary>
    const float UPDATE_INTERVAL = 0.5f;
    float interval;

    // public properties: Firing chain of each orientation
    [HideInInspector] public PluggableAI.FiringChainTypes firingChainBow = PluggableAI.FiringChainTypes.All;
    [HideInInspector] public PluggableAI.FiringChainTypes firingChainPort = PluggableAI.FiringChainTypes.All;
    [HideInInspector] public PluggableAI.FiringChainTypes firingChainStarboard = PluggableAI.FiringChainTypes.All;
    [HideInInspector] public PluggableAI.FiringChainTypes firingChainStern = PluggableAI.FiringChainTypes.All;

    #region Properties
    [Header("Test")]
    [SerializeField] bool test;
    #endregion

    #region Public Methods
    /// <summary>
    /// Must run before the component draws anything for a ship. Init runs first because SetMaxRange
    /// writes to the display material that Init creates. The ship needs a BoxCollider, or the
    /// padding lookup fails. Binding a second ship without UnbindShip leaves the first ship's event
    /// handlers attached.
    /// </summary>
    public void BindShip(Airship inAirship)
    {
        if (!isInit)
        {
            Init();
        }

        airship = inAirship;

        // The weapon range is the largest FinalRange among all weapon parts; with no weapons it
        // stays 0 and only the hull padding sizes the mesh.
        maxRange_Weapon = 0;
        foreach (WeaponPart part in airship.PartSystem.GetWeaponParts())
        {
            maxRange_Weapon = Mathf.Max(part.FinalRange, maxRange_Weapon);
        }

        var boxCollider = airship.GetComponent<BoxCollider>();
        // Padding is the larger horizontal side of the hull collider, so arcs from weapons near
        // the hull's edge still fit inside the mesh.
        maxRange_Padding = Mathf.Max(boxCollider.size.x, boxCollider.size.z);

        SetMaxRange(maxRange_Weapon + maxRange_Padding);

        // Part and performance events only mark the texture dirty; the actual redraw waits for
        // LateUpdate's throttle.
        airship.ShipEventSystem.onPartDestroyed += SetDirty;
        airship.ShipEventSystem.onPartRepaired += SetDirty;
        airship.ShipEventSystem.onPerformanceUpdate += SetDirty;
        airship.ShipEventSystem.onFiringChainUpdate += UpdateFiringChainDataAndSetDirty;

        // The current chain array is read in the order bow, starboard, stern, port, which is why
        // port comes from index 3 and starboard from index 1.
        var currChain = airship.StateController.GetCurrentFiringChain();
        firingChainBow = currChain[0];
        firingChainPort = currChain[3];
        firingChainStarboard = currChain[1];
        firingChainStern = currChain[2];

        // Skips the half-second throttle so the arcs appear on the first LateUpdate after binding.
        ForceUpdateTextureThisFrame();

        transform.position = airship.transform.position;
        // Tips the mesh 90 degrees about the ship's right axis on top of the ship's own rotation;
        // Update repeats this every frame while rendering is allowed.
        transform.rotation = Quaternion.AngleAxis(90, airship.transform.right) * airship.transform.rotation;
    }

    /// <summary>
    /// Assumes a ship is bound, since it reads airship's event system before clearing the field. It
    /// removes the same four handlers that BindShip added.
    /// </summary>
    public void UnbindShip()
    {
        maxRange_Weapon = 0;
        maxRange_Padding = 0;

        airship.ShipEventSystem.onPartDestroyed -= SetDirty;
        airship.ShipEventSystem.onPartRepaired -= SetDirty;
        airship.ShipEventSystem.onPerformanceUpdate -= SetDirty;
        airship.ShipEventSystem.onFiringChainUpdate -= UpdateFiringChainDataAndSetDirty;

        airship = null;
    }

    /// <summary>
    /// Does nothing until Init has created the display material instance, so calling it before the
    /// first BindShip, or in test mode before Start, has no effect.
    /// </summary>
    public void SetupMaterialPreset(Color bgCol, Color baseCol, Color lineCol, float lineSize)
    {
        if (!displayMatInst)
        {
            return;
        }

        displayMatInst.SetColor(bgColorProperty, bgCol);
        displayMatInst.SetColor(baseColorProperty, baseCol);
        displayMatInst.SetColor(lineColorProperty, lineCol);
        displayMatInst.SetFloat(lineSizeProperty, lineSize);
    }
    #endregion

    #region Unity Events
    void Start()
    {
        mesh = GetComponent<MeshRenderer>();

        // The test flag lets the component set up its texture and materials without a bound ship.
        if (test)
        {
            Init();
        }
    }

    /// <summary>
    /// Creates a square 2048 texture with no depth buffer. Mipmaps are generated automatically and
    /// sampled trilinearly, so the arcs stay smooth when the scaled mesh is seen from far away.
    /// </summary>
    private void Init()
    {
        isInit = true;

        // width: need bit shifting (1024 -> 2048), but  width and height are 2048 in our case, no need.
        width = 2048;
        height = 2048;

        rt = new RenderTexture(width, height, 0);
        rt.useMipMap = true;
        rt.autoGenerateMips = true;
        rt.filterMode = FilterMode.Trilinear;

        drawMatInst = new Material(drawMat);
        // Reading renderer.material gives this renderer its own material instance, which OnDestroy
        // destroys along with the draw material copy.
        displayMatInst = GetComponent<MeshRenderer>().material;
        displayMatInst.SetTexture("_MainTex", rt);

        offsetProperty = Shader.PropertyToID("_Offset");
        rotationProperty = Shader.PropertyToID("_Rotation");
        scaleProperty = Shader.PropertyToID("_Scale");
        arcProperty = Shader.PropertyToID("_Arc");
        quadSizeProperty = Shader.PropertyToID("_QuadSize");
        bgColorProperty = Shader.PropertyToID("_BgColor");
        baseColorProperty = Shader.PropertyToID("_BaseColor");
        lineColorProperty = Shader.PropertyToID("_LineColor");
        lineSizeProperty = Shader.PropertyToID("_LineSize");
    }

    private void OnDestroy()
    {
        if (rt)
        {
            // Release frees the GPU memory before the texture object itself is destroyed.
            rt.Release();
            Destroy(rt);
        }
        if (drawMatInst)
        {
            Destroy(drawMatInst);
        }
        if (displayMatInst)
        {
            Destroy(displayMatInst);
        }
    }

    private void OnValidate()
    {
        // While playing in test mode, any inspector edit queues a redraw. LateUpdate then clears
        // the flag without drawing, because test mode skips UpdateTexture.
        if (test && Application.isPlaying)
        {
            SetDirty();
        }
    }

    private void Update()
    {
        // ShouldRender also hides the mesh when it returns false, so an unbound or downed ship
        // leaves the arcs hidden where they were last placed.
        if (ShouldRender())
        {
            transform.position = airship.transform.position;
            transform.rotation = Quaternion.AngleAxis(90, airship.transform.right) * airship.transform.rotation;
        }
    }

    private void LateUpdate()
    {
        if (isDirty)
        {
            // The countdown only runs while the flag is set. A non-forced dirty mark is drawn once
            // about 0.5 s of unscaled frame time has passed after the mark. The 0.5 s is unscaled,
            // so it keeps running when the game's time scale is changed.
            if (interval > 0)
            {
                interval -= Time.unscaledDeltaTime;
                return;
            }

            if (!test)
            {
                UpdateTexture();
            }

            isDirty = false;
            // Resetting the interval here means the next dirty mark waits a full interval again.
            // ForceUpdateTextureThisFrame overrides this by setting the interval to -1.
            interval = UPDATE_INTERVAL;
        }
    }

    /// <summary>
    /// Handler for the firing-chain event: it stores the four chains from the event's arguments and
    /// then queues a redraw.
    /// </summary>
    private void UpdateFiringChainDataAndSetDirty(PluggableAI.FiringChainTypes firingBow,
                                                PluggableAI.FiringChainTypes firingPort,
                                                PluggableAI.FiringChainTypes firingStarboard,
                                                PluggableAI.FiringChainTypes firingStern)
    {
        firingChainBow = firingBow;
        firingChainPort = firingPort;
        firingChainStarboard = firingStarboard;
        firingChainStern = firingStern;

        SetDirty();
    }
    #endregion


    /// <summary>
    /// Overload with a part argument so this component can subscribe to ship events that pass a
    /// part; the part itself is ignored.
    /// </summary>
    private void SetDirty(GenericPart notUsing) { SetDirty(); }
    void SetDirty() { isDirty = true; }

    // Called through SetDirty
    // Update firing arc by redrawing the 2d texture
    void UpdateTexture()
    {
        if (!ShouldRender())
        {
            return;
        }

        // Releasing drops the previous texture contents before the weapons are drawn again; Unity
        // recreates the texture on the next Blit.
        rt.Release();

        foreach (WeaponPart wpnPart in airship.PartSystem.GetWeaponParts())
        {
            bool shouldDraw = false;
            switch (wpnPart.OrientationType)
            {
                case OrientationTypes.Bow:
                    // A weapon is drawn only if its own chain type is one of the flags set in the
                    // chain for its facing. With a chain of All, every chain type matches; a
                    // facing not listed in the switch is never drawn.
                    shouldDraw = firingChainBow.HasFlag(wpnPart.FiringChainType);
                    break;
                case OrientationTypes.Starboard:
                    shouldDraw = firingChainStarboard.HasFlag(wpnPart.FiringChainType);
                    break;
                case OrientationTypes.Stern:
                    shouldDraw = firingChainStern.HasFlag(wpnPart.FiringChainType);
                    break;
                case OrientationTypes.Port:
                    shouldDraw = firingChainPort.HasFlag(wpnPart.FiringChainType);
                    break;
            }

            if (shouldDraw) // matches firing chain
            {
                // Only working weapons are drawn: Perfect, Damaged and Critical pass, any other
                // state is left off the texture.
                shouldDraw = wpnPart.State == PartStates.Perfect || wpnPart.State == PartStates.Damaged || wpnPart.State == PartStates.Critical;
                if (shouldDraw) // NOT (Rebooting OR Destroyed)
                {
                    // The weapon's position on the ship's horizontal plane, taken from the local x
                    // and z, becomes the arc's centre offset.
                    Vector2 offset = new Vector2(wpnPart.transform.localPosition.x, wpnPart.transform.localPosition.z);

                    // Each facing turns the arc by 90 degrees times the integer value of its
                    // orientation enum.
                    DrawArc(offset, 90 * (int)wpnPart.OrientationType, wpnPart.FinalRange, wpnPart.BaseFiringArc);
                }
            }
        }
    }

    // force instant texture update when binding ship, because we want it to show immediately
    void ForceUpdateTextureThisFrame()
    {
        SetDirty();
        interval = -1;
    }

    /// <summary>
    /// The mesh is sized to the full diameter. For example, a weapon range of 300 and padding of 20
    /// give maxRange 320, so the mesh scale is 640. The shader receives the same size so its line
    /// widths match the mesh.
    /// </summary>
    void SetMaxRange(float maxRange)
    {
        currentMeshScale = maxRange * 2;

        transform.localScale = Vector3.one * currentMeshScale;

        displayMatInst.SetFloat(quadSizeProperty, currentMeshScale);
    }

    void DrawArc(Vector2 offset, float rotationDegree, float range, float arcDegree)
    {
        // Offsets are normalised by the mesh size. A weapon at local (32, 64) on a 640 mesh is
        // sent as (0.05, 0.1).
        drawMatInst.SetVector(offsetProperty, new Vector4(offset.x / currentMeshScale, offset.y / currentMeshScale, 0, 0));
        drawMatInst.SetFloat(rotationProperty, rotationDegree);
        // The arc's scale is the range as a fraction of the mesh radius. A 300 range on a 640 mesh
        // gives 300 / 320 = 0.9375, so the longest weapon never quite reaches the edge because of
        // the padding.
        drawMatInst.SetFloat(scaleProperty, range / (currentMeshScale * 0.5f));
        drawMatInst.SetFloat(arcProperty, arcDegree);

        // Blit with no source texture runs the draw material over the whole render texture, once
        // per arc drawn in UpdateTexture.
        Graphics.Blit(null, rt, drawMatInst);
    }

    /// <summary>
    /// Rendering needs global UI visibility, a bound ship, and a ship that has not surrendered,
    /// retreated or gone down. The checks run in that order, so the ship is never dereferenced when
    /// none is bound.
    /// </summary>
    bool ShouldRender()
    {
        bool shouldRender = false;

        if (!GlobalUiVisibilityManager.inst.globalUiVisibility)
        {
            shouldRender = false;
        }
        else if (!airship) // no target ship
        {
            shouldRender = false;
        }
        else if (airship.StateController.IsSurrender || airship.StateController.IsRetreated || airship.IsShipDown())
        {
            shouldRender = false;
        }
        else
        {
            shouldRender = true;
        }

        // Only writes the renderer flag when it changes, which keeps the renderer's visibility in
        // step with the value returned.
        if (mesh.enabled != shouldRender)
        {
            mesh.enabled = shouldRender;
        }

        return shouldRender;
    }
}
