/*
 * Defines a serializable scene entry pairing a path with an enabled flag, and a ScriptableObject
 * asset, creatable from the asset menu, grouping such entries with define symbols and app identity
 * fields.
 */
using System;
using UnityEngine;

// This class holds settings of the game, such as AppId and BuildNumber.

[Serializable]
public struct SceneSetting
{
    public string scenePath;
    public bool sceneEnabled;

    public SceneSetting(string scenePath, bool sceneEnabled)
    {
        this.scenePath = scenePath;
        this.sceneEnabled = sceneEnabled;
    }
}

[CreateAssetMenu(menuName = "ScriptableObjects/Project Setting")]
public class ProjectSetting : ScriptableObject
{
    public SceneSetting[] sceneSettings;

    public string[] defineSymbols;


    public string AppId;
    public string BuildNumber;
    public string BuildName;
    public Texture2D[] AppLogo;
}
