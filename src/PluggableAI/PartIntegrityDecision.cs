/*
 * Decision that checks how intact one kind of ship part is. It sums the final and current
 * integrity of every part of the chosen type, divides current by final, and compares that ratio
 * with IntegrityRatio using the chosen operator. It returns false when there is no airship, state
 * controller or engaged target.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/EnemyCombatAI/Decisions/PartIntegrityDecision")]
    public class PartIntegrityDecision : Decision
    {
        /// <summary>
        /// Applied as ratio, then operator, then threshold; for example, Less means the ship's
        /// ratio is below IntegrityRatio.
        /// </summary>
        public enum Operation
        {
            Greater,
            Less,
            GreaterEqual,
            LessEqual
        }

        public PartTypes PartType;
        /// <summary>
        /// Threshold compared with the summed current-over-final integrity, e.g. 0.5 for half.
        /// </summary>
        public float IntegrityRatio;
        public Operation OperationCheck;

        public override bool Decide(Airship airship)
        {
            if (airship == null || airship.StateController == null) return false;
            // Without an engaged target, the part check is skipped entirely.
            if (airship.StateController.GetEngagedTarget() ==  null) return false;
            
            var maxIntegrity = 0f;
            var currentIntegrity = 0f;

            // Each case sums over one part group; a part type with no case leaves both sums at 0.
            switch (PartType)
            {
                case PartTypes.Command:
                    foreach (var part in airship.PartSystem.GetCommandParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.Engine:
                    foreach (var part in airship.PartSystem.GetEngineParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.Storage:
                    foreach (var part in airship.PartSystem.GetStorageParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;

                case PartTypes.PowerPlant:
                    foreach (var part in airship.PartSystem.GetPowerPlantParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.Protection:
                    foreach (var part in airship.PartSystem.GetProtectionParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.Weapon:
                    foreach (var part in airship.PartSystem.GetWeaponParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.Utility:
                    foreach (var part in airship.PartSystem.GetUtilityParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
                
                case PartTypes.RiderBay:
                    foreach (var part in airship.PartSystem.GetRiderBayParts())
                    {
                        maxIntegrity += part.FinalIntegrity;
                        currentIntegrity += part.CurrentIntegrity;
                    }
                    break;
            }

            // Example: two engine parts with final 100 and 200 and current 50 and 100 give 150 /
            // 300 = 0.5, so LessEqual 0.5 is true and Less 0.5 is false. If both sums are 0, the
            // float ratio is NaN and each comparison below returns false.
            float integrityRatio = currentIntegrity / maxIntegrity;
            switch (OperationCheck)
            {
                case Operation.Greater:
                    return integrityRatio > IntegrityRatio;

                case Operation.Less:
                    return integrityRatio < IntegrityRatio;

                case Operation.GreaterEqual:
                    return integrityRatio >= IntegrityRatio;

                case Operation.LessEqual:
                    return integrityRatio <= IntegrityRatio;
            }

            // Reached only for an operation value outside the four cases.
            return false;
        }
    }
}
