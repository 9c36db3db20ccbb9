/*
 * Harvestable wreck: harvesting hides only the serialized ship props, while SetVisible toggles the
 * whole GameObject.
 */
using UnityEngine;

public class Shipwreck : AbstractHarvestableObject
{
    [SerializeField]
    private GameObject shipProps;
    public override void Harvest()
    {
        PlayHarvest();
    }
    private void PlayHarvest()
    {
        shipProps.SetActive(false);
    }
    public override void SetVisible(bool visible)
    {
        this.gameObject.SetActive(visible);
    }
}
