/*
 * Loads one of the ports 0 to 84 by id: it reads the asset name and dock pose from the
 * PortsTravelData table, instantiates the matching prefab from Resources under this object, and
 * places the camera rig and any child Airship at the dock. Shift with Right or Left steps through
 * ids with wraparound, Shift+Up reloads, Shift+Down toggles a top view, Shift+R clears the timing
 * averages, Shift+G forces a collection, and ticking load loads manualSelect. Each load logs
 * running averages of instantiate time and of time until frame end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Databox;
using UnityEngine.InputSystem;
using System;

public class PortPreviewManager : MonoBehaviour
{
    [SerializeField, Range(0, 84)]
    private int manualSelect;

    [SerializeField]
    private bool load;

    [SerializeField]
    private DataboxObject portData;

    /// <summary>
    /// Upper bound for the wraparound in Update; it matches the Range on manualSelect.
    /// </summary>
    private int maxId = 84;

    private Transform cam;

    private Transform camRot;

    private Transform camPos;

    private GameObject portObject;

    private Transform ship;

    private int cacheId;

    private long tickBefore;

    private long tickAfter;

    private double totalMs1;

    private double totalMs2;

    private int count;

    Coroutine endFrameCr;

    void Start()
    {
        // Expects the main camera to have a parent, used as the pitch pivot, and a grandparent,
        // used as the position anchor.
        cam = Camera.main.transform;
        camRot = cam.parent;
        camPos = camRot.parent;

        if (GetComponentInChildren<Airship>())
        {
            ship = GetComponentInChildren<Airship>().transform;
        }
    }

    void ResetAvg()
    {
        count = 0;
        totalMs1 = 0;
        totalMs2 = 0;
    }

    /// <summary>
    /// Adds the time from just after Instantiate to the end of this frame, including its rendering,
    /// to totalMs2; both averages divide by count, so two loads taking 30 and 50 ms print 40.
    /// </summary>
    IEnumerator EndFrame(int id)
    {
        yield return new WaitForEndOfFrame();

        var end = System.TimeSpan.FromTicks(DateTime.UtcNow.Ticks - tickAfter);
        var elapsedMilliseconds = end.TotalMilliseconds;
        totalMs2 += elapsedMilliseconds;
        print($"{id} : post-Instantiate time : {totalMs2 / count}");
        print($"{id} : total : {(totalMs1 + totalMs2) / count}");
        print($"{id} : count : {count}");
        print($"--------");

        endFrameCr = null;
    }

    bool onTopView;

    void SetupPort(int id)
    {
        onTopView = false;
        count++;
        tickBefore = DateTime.UtcNow.Ticks;

        // Only one end-of-frame measurement runs at a time; a newer load cancels the pending one.
        if (endFrameCr != null)
        {
            StopCoroutine(endFrameCr);
        }

        endFrameCr = StartCoroutine(EndFrame(id));

        string tableName = "PortsTravelData";
        StringType streamAssetsName = portData.GetData<StringType>(tableName, $"{id}", "StreamAssetsName");
        FloatListType dockPosition = portData.GetData<FloatListType>(tableName, $"{id}", "DockPosition");
        FloatType dockRotation = portData.GetData<FloatType>(tableName, $"{id}", "DockRotation");

        if (portObject != null)
        {
            Destroy(portObject);
        }

        // Destroy is deferred to the end of the frame, so the old port still exists while the new
        // one is created.
        portObject = Instantiate(Resources.Load<GameObject>($"Ports/PF_PortAsset_{streamAssetsName.Value}"), transform);

        tickAfter = DateTime.UtcNow.Ticks;

        TimeSpan elapsedSpan = System.TimeSpan.FromTicks(tickAfter - tickBefore);
        var elapsedMilliseconds = elapsedSpan.TotalMilliseconds;
        totalMs1 += elapsedMilliseconds;

        print($"{id} : Instantiate time : {totalMs1 / count}");

        portObject.transform.localPosition = Vector3.zero;
        portObject.transform.localRotation = Quaternion.identity;
        camRot.localEulerAngles = new Vector3(45, 0, 0);
        // The first two dock values are used as x and z; the pivot sits 10 units up, pitched 45
        // degrees, with the camera 135 units back along its local z.
        camPos.localPosition = new Vector3(dockPosition.Value[0], 10, dockPosition.Value[1]);
        cam.localPosition = new Vector3(0, 0, -135);

        if (ship)
        {
            ship.transform.localPosition = new Vector3(dockPosition.Value[0], 0, dockPosition.Value[1]);
            ship.transform.localEulerAngles = new Vector3(0, dockRotation.Value, 0);
        }

        // Writes the loaded id back so the inspector shows it.
        manualSelect = cacheId;
        // Every port prefab must carry a PortIsland component for this call to succeed.
        portObject.GetComponent<PortIsland>().SetRenderEnable(true);

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void Update()
    {
        if (Keyboard.current[Key.RightArrow].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            cacheId++;
            if (cacheId > maxId)
            {
                cacheId = 0;
            }
            SetupPort(cacheId);
        }

        if (Keyboard.current[Key.LeftArrow].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            cacheId--;
            if (cacheId < 0)
            {
                cacheId = maxId;
            }
            SetupPort(cacheId);
        }

        if (Keyboard.current[Key.UpArrow].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            SetupPort(cacheId);
        }

        if (Keyboard.current[Key.R].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            ResetAvg();
        }

        if (Keyboard.current[Key.DownArrow].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            ToggleTopView();
        }

        if (load)
        {
            load = false;
            // Out-of-range values wrap like the arrow keys: above maxId goes to 0, below 0 goes to
            // maxId.
            cacheId = manualSelect;

            if (cacheId > maxId)
            {
                cacheId = 0;
            }
            if (cacheId < 0)
            {
                cacheId = maxId;
            }
            SetupPort(cacheId);
        }

        if (Keyboard.current[Key.G].wasPressedThisFrame && Keyboard.current[Key.LeftShift].isPressed)
        {
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }    

    /// <summary>
    /// Needs a port to be loaded first; top view pitches straight down and drops the port 100
    /// units, and SetupPort always returns to the 45 degree view.
    /// </summary>
    private void ToggleTopView()
    {
        onTopView = !onTopView;
        camRot.localEulerAngles = onTopView ? new Vector3(90, 0, 0) : new Vector3(45, 0, 0);
        portObject.transform.localPosition = onTopView ? new Vector3(0, -100, 0) : Vector3.zero;
    }
}
