/*
 * Lists the ship airframe classes, ranging from gunboats and freighters through corvettes and
 * frigates to battlecruisers.
 */
using Newtonsoft.Json;
using UnityEngine;

public enum AirframeClass {
    Gunboat,
    Torpedo_Boat,
    Light_Freighter,
    Medium_Freighter,
    Heavy_Freighter,
    Corvette,
    Boarding_Corvette,
    Light_Frigate,
    Heavy_Frigate,
    Defense_Frigate,
    Troop_Frigate,
    Cruiser,
    Battlecruiser,
}
