/*
 * A creatable engineer talent asset that adds no members to BaseTalentAction.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/DriveOverclockAction")]
    public class DriveOverclockAction : BaseTalentAction
    {
    }
}
