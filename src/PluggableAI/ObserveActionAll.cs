/*
 * Navigator talent that shows enemy fleet firing arcs and makes enemy ship info interactive on
 * activation, then turns both off on deactivation, each time after the base handler runs.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Navigator/ObserveActionAll")]
    public class ObserveActionAll : BaseObserveAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            EnableObserveEnemyArcs();
            EnableObserveEnemyParts();
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);

            DisableObserveEnemyArcs();
            DisableObserveEnemyParts();
        }
    }
}
