// Stand-in for the Wwise integration's object reference assets: a Wwise object's name and id.
using UnityEngine;

public class WwiseObjectReference : ScriptableObject
{
    public string objectName = "";
    public uint id;

    public string ObjectName => objectName;
    /// <summary>
    /// A zero id falls back to the hash of the name, whereas the integration returns the stored id.
    /// </summary>
    public uint Id => id != 0 || string.IsNullOrEmpty(objectName) ? id : AkSoundEngine.GetIDFromString(objectName);
}

public class WwiseGroupValueObjectReference : WwiseObjectReference
{
    public WwiseObjectReference GroupObjectReference;
}

public class WwiseEventReference : WwiseObjectReference { }
public class WwiseRtpcReference : WwiseObjectReference { }
public class WwiseTriggerReference : WwiseObjectReference { }
public class WwiseStateReference : WwiseGroupValueObjectReference { }
public class WwiseSwitchReference : WwiseGroupValueObjectReference { }
