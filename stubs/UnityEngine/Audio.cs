// Stand-in for UnityEngine's built-in audio (AudioSource, AudioClip): settings are kept; no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length;
        public int frequency = 44100;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public int priority = 128;
        public bool isPlaying => false;
        public void Play() { }
        public void Play(ulong delay) { }
        public void Stop() { }
        public void Pause() { }
    }
}
