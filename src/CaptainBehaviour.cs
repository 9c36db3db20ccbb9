/*
 * Asset, created from the editor menu, that pairs a default AI state with a remain state.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/CaptainBehaviour")]
public class CaptainBehaviour : ScriptableObject
{
    public PluggableAI.State DefaultState;
    public PluggableAI.State remainState;
}
