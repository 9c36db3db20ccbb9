/*
 * Serializable music entry pairing a key with play and stop event names.
 */
using System;

[Serializable]
public struct MusicWwiseEvent
{
    public string key;
    public string playEvent;
    public string stopEvent;
}
