/*
 * Harvestable rock debris: harvesting hides only the serialized props object, while SetVisible
 * toggles the whole GameObject.
 */
using UnityEngine;

public class Rockdebris : AbstractHarvestableObject
{
    [SerializeField]
    private GameObject harvestProps;
    public override void Harvest()
    {
        PlayHarvest();
    }
    private void PlayHarvest()
    {
        harvestProps.SetActive(false);
    }
    public override void SetVisible(bool visible)
    {
        this.gameObject.SetActive(visible);
    }
}
