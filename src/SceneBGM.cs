/*
 * Asset holding a scene's list of music events, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/SceneBGM")]
public class SceneBGM : ScriptableObject
{
    public MusicWwiseEvent[] bgmWwiseEvents;
}
