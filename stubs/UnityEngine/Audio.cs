// Stand-in for UnityEngine's built-in audio (AudioSource, AudioClip): settings are kept; no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }
}
