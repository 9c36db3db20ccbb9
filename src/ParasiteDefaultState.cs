/*
 * ScriptableObject asset, made from the create menu, holding two ParasiteState references.
 */
using UnityEngine;
using UnityEngine.UI;
using PluggableAI;

[CreateAssetMenu(menuName = "PluggableAI/ParasiteDefaultState")]
public class ParasiteDefaultState : ScriptableObject
{
    public ParasiteState defaultState;
    public ParasiteState remainState;
}
