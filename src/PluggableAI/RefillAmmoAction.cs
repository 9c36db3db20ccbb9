/*
 * On activation, refills ammunition twice: once by a flat skill amount and once by a skill
 * percentage of total ammo storage, each truncated to an integer.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/RefillAmmoAction")]
    public class RefillAmmoAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            airship.ResourceSystem.RefillAmmo((int)airship.OfficerSkillSystem.ActiveShipAmmoAmount);
            airship.ResourceSystem.RefillAmmo((int)(airship.OfficerSkillSystem.ActiveShipAmmoPercent / 100 * airship.PerformanceSystem.GetTotalAmmoStorage()));
        }
    }
}
