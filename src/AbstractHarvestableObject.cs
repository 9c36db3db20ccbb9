/*
 * Base for harvestable scene objects: Awake puts the object on the harvest layer, Start gives it a
 * random yaw, and subclasses define Harvest and SetVisible.
 */
using UnityEngine;

public abstract class AbstractHarvestableObject : MonoBehaviour
{
    protected const string HARVEST_LAYER_NAME = "HarvestObject";
    [SerializeField]
    private int overrideInteractArea;

    public int OverrideInteractArea { get => overrideInteractArea; }

    public abstract void Harvest();
    public abstract void SetVisible(bool visible); 

    protected void Awake()
    {
        var harvestLayer = LayerMask.NameToLayer(HARVEST_LAYER_NAME);
        if (gameObject.layer != harvestLayer)
            gameObject.layer = harvestLayer;
    }
    protected virtual void Start()
    {
        // Integer Random.Range excludes 360, so the yaw is a whole degree from 0 to 359.
        gameObject.transform.rotation = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
    }
}
