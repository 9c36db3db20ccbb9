// Stand-in for the Wwise sound engine API: keeps a log of posted events and the RTPC, state and switch
// values set, so that the getters return what was set; plays nothing, so every event ends at once.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum AKRESULT { AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2, AK_IDNotFound = 15 }

public enum AkCallbackType : uint { AK_EndOfEvent = 0x1 }

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
    public const uint AK_INVALID_UNIQUE_ID = 0;
    public const uint AK_INVALID_PLAYING_ID = 0;

    public static readonly List<(uint playingId, uint eventId, string eventName, GameObject gameObject)> PostedEvents = new List<(uint, uint, string, GameObject)>();
    public static readonly Dictionary<(uint rtpcId, GameObject gameObject), float> RTPCValues = new Dictionary<(uint, GameObject), float>();
    public static readonly Dictionary<uint, uint> States = new Dictionary<uint, uint>();
    public static readonly Dictionary<(uint groupId, GameObject gameObject), uint> Switches = new Dictionary<(uint, GameObject), uint>();
    static uint lastPlayingId;

    // Wwise names its objects by the 32-bit FNV-1 hash of the lower-case name.
    public static uint GetIDFromString(string in_pszString)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant()))
            hash = (hash * 16777619) ^ b;
        return hash;
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return Post(GetIDFromString(in_pszEventName), in_pszEventName, in_gameObjectID, 0, null, null);
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
    {
        return Post(GetIDFromString(in_pszEventName), in_pszEventName, in_gameObjectID, in_uFlags, in_pfnCallback, in_pCookie);
    }

    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        return Post(in_eventID, null, in_gameObjectID, 0, null, null);
    }

    /// <summary>
    /// Every post gets a new nonzero playing id, even for an event no loaded bank holds, where
    /// Wwise would return AK_INVALID_PLAYING_ID.
    /// </summary>
    static uint Post(uint eventId, string name, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        uint playingId = ++lastPlayingId;
        PostedEvents.Add((playingId, eventId, name, gameObject));
        // The end-of-event callback runs synchronously, before the playing id is returned, and
        // with null info, whereas Wwise calls it later with an event callback info object.
        if (callback != null && (flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
            callback(cookie, AkCallbackType.AK_EndOfEvent, null);
        return playingId;
    }

    public static AKRESULT PostTrigger(uint in_triggerID, GameObject in_gameObjectID) { return AKRESULT.AK_Success; }

    /// <summary>
    /// Stops nothing and leaves PostedEvents as it is; Wwise stops every sound playing on the
    /// object.
    /// </summary>
    public static void StopAll(GameObject in_gameObjectID) { }

    public static uint GetEventIDFromPlayingID(uint in_playingID)
    {
        var posted = PostedEvents.FindLast(p => p.playingId == in_playingID);
        return posted.playingId == in_playingID ? posted.eventId : AK_INVALID_UNIQUE_ID;
    }

    // Nothing is ever still playing.
    public static AKRESULT GetPlayingIDsFromGameObject(GameObject in_GameObjId, ref uint io_ruNumIDs, uint[] out_aPlayingIDs)
    {
        io_ruNumIDs = 0;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID) { return SetRTPCValue(GetIDFromString(in_pszRtpcName), in_value, in_gameObjectID); }
    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value) { return SetRTPCValue(in_rtpcID, in_value, null); }

    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID)
    {
        RTPCValues[(in_rtpcID, in_gameObjectID)] = in_value;
        return AKRESULT.AK_Success;
    }

    // io_rValueType is an AkQueryRTPCValue (1 global, 2 game object): a game object's own value, else the global one.
    public static AKRESULT GetRTPCValue(uint in_rtpcID, GameObject in_gameObjectID, uint in_playingID, out float out_rValue, ref int io_rValueType)
    {
        if (io_rValueType == 2 && RTPCValues.TryGetValue((in_rtpcID, in_gameObjectID), out out_rValue))
            return AKRESULT.AK_Success;
        io_rValueType = 1;
        return RTPCValues.TryGetValue((in_rtpcID, null), out out_rValue) ? AKRESULT.AK_Success : AKRESULT.AK_IDNotFound;
    }

    public static AKRESULT SetState(string in_pszStateGroup, string in_pszState) { return SetState(GetIDFromString(in_pszStateGroup), GetIDFromString(in_pszState)); }

    public static AKRESULT SetState(uint in_stateGroup, uint in_state)
    {
        States[in_stateGroup] = in_state;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT GetState(uint in_stateGroup, out uint out_rState)
    {
        return States.TryGetValue(in_stateGroup, out out_rState) ? AKRESULT.AK_Success : AKRESULT.AK_IDNotFound;
    }

    public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID) { return SetSwitch(GetIDFromString(in_pszSwitchGroup), GetIDFromString(in_pszSwitchState), in_gameObjectID); }

    public static AKRESULT SetSwitch(uint in_switchGroup, uint in_switchState, GameObject in_gameObjectID)
    {
        Switches[(in_switchGroup, in_gameObjectID)] = in_switchState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT WakeupFromSuspend() { return AKRESULT.AK_Success; }
    /// <summary>
    /// Processes nothing, whereas in Wwise this sends queued calls such as posts and RTPC changes
    /// on to the audio thread.
    /// </summary>
    public static AKRESULT RenderAudio() { return AKRESULT.AK_Success; }
}
