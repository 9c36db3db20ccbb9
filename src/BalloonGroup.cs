/*
 * Harvestable balloon cluster: harvesting starts the destroy animation on each BalloonLoot in the
 * serialized array, while SetVisible toggles the whole GameObject.
 */
using UnityEngine;

public class BalloonGroup : AbstractHarvestableObject
{
    [SerializeField]
    private BalloonLoot[] balloons;

    public override void Harvest()
    {
        PlayHarvest();
    }
    private void PlayHarvest()
    {
        foreach (BalloonLoot balloon in balloons)
        {
            balloon.PlayDestroy();
        }
    }
    public override void SetVisible(bool visible)
    {
        this.gameObject.SetActive(visible);
    }

}
