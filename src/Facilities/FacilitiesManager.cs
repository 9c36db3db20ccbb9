/*
 * Publishes the most recently awoken instance through the static Inst field.
 */
using UnityEngine;

namespace Facilities
{
    public class FacilitiesManager : MonoBehaviour
    {
        public static FacilitiesManager Inst;

        private void Awake() {
            Inst = this;
        }
        
    }
}
