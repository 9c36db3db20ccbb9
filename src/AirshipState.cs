/*
 * Editor-created asset pairing two PluggableAI.State references, defaultState and remainState.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/AirshipState")]
public class AirshipState : ScriptableObject
{
	public PluggableAI.State defaultState;

	public PluggableAI.State remainState;
}
