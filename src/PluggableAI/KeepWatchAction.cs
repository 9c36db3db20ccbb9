/*
 * Registers a Navigator talent asset that adds nothing to BaseTalentAction's behaviour.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Navigator/KeepWatchAction")]
    public class KeepWatchAction : BaseTalentAction
    {
    }
}
