/*
 * Registers a Logistic talent asset that adds nothing to BaseTalentAction's behaviour.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Logistic/FuelOverloadAction")]
    public class FuelOverloadAction : BaseTalentAction
    {
    }
}
