/*
 * Shows or hides a UI marker depending on whether its port is in the player's saved tracking list.
 * Each instance registers itself in a static dictionary keyed by port id when PortId is assigned.
 * It leaves its old list when the id changes, when it is set to -1, or when the object is
 * destroyed. Subclasses can change how the tracking state is displayed by overriding
 * SetPortIsTracking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PortTrackingImage : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and subclasses; lists that become empty stay under their key.
    /// </summary>
    protected static readonly Dictionary<int, List<PortTrackingImage>> allPortTrackingDict = new();
    protected Image image;
    protected int portId;

    protected void Start()
    {
        image = gameObject.GetComponent<Image>();
        if (image == null)
        {
            image = gameObject.AddComponent<Image>();
        }
    }

    public int PortId
    {
        get => portId;
        set
        {
            // Setting -1 unregisters without re-registering, while any other id reads its tracking
            // state from the profile before registering.
            if (portId != value || value == -1)
            {
                RemoveSelfFromDictList();
            }

            portId = value;
            if (portId != -1)
            {
                var isTracking = PlayerManager.Inst.Profile.SaveTrackingPortIDList.Contains(portId);
                SetPortIsTracking(isTracking);
                AddPortTrackingToList();
            }
        }
    }

    protected virtual void AddPortTrackingToList()
    {
        if (!allPortTrackingDict.ContainsKey(portId))
        {
            allPortTrackingDict.Add(portId, new List<PortTrackingImage>());
        }

        if (!allPortTrackingDict[portId].Contains(this))
        {
            allPortTrackingDict[portId].Add(this);
        }
    }

    public virtual void SetPortIsTracking(bool isTracking)
    {
        if (gameObject != null && gameObject.activeSelf != isTracking)
        {
            gameObject.SetActive(isTracking);
        }
    }

    protected virtual void OnDestroy()
    {
        RemoveSelfFromDictList();
    }
    
    public virtual void RemoveSelfFromDictList()
    {
        if (allPortTrackingDict.ContainsKey(portId) && allPortTrackingDict[portId].Contains(this))
        {
            allPortTrackingDict[portId].Remove(this);
        }
    }

    /// <summary>
    /// Fetches or adds the Image on demand, so it also works before Start has run.
    /// </summary>
    public Image Image()
    {
        if (image == null)
        {
            image = gameObject.GetComponent<Image>();
        }

        if (image == null)
        {
            image = gameObject.AddComponent<Image>();
        }

        return image;
    }
}
