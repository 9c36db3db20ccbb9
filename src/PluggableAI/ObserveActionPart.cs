/*
 * Navigator talent that makes enemy ship info interactable in the battle UI while active, running
 * the base handler before each toggle.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Navigator/ObserveActionPart")]
    public class ObserveActionPart : BaseObserveAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            EnableObserveEnemyParts();
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);

            DisableObserveEnemyParts();
        }
    }
}
