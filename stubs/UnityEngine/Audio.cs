// Stand-in for UnityEngine's built-in audio (AudioSource, AudioClip, AudioListener): settings are kept; no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length;
        public int samples, channels = 2, frequency = 44100;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, time, panStereo, minDistance = 1f, maxDistance = 500f;
        public bool loop, mute, playOnAwake = true;
        public int priority = 128;
        public bool isPlaying => false;
        public void Play() { }
        public void Play(ulong delay) { }
        public void PlayDelayed(float delay) { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
