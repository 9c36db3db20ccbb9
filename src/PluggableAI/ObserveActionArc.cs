/*
 * Navigator talent that shows enemy fleet firing arcs while active. The base activation and
 * deactivation run first, then the arcs are shown or hidden.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Navigator/ObserveActionArc")]
    public class ObserveActionArc : BaseObserveAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            EnableObserveEnemyArcs();
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);

           DisableObserveEnemyArcs();
        }
    }
}
