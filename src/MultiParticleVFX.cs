/*
 * Groups several particle systems and an optional audio source so they start, stop and report as
 * one effect. Null array entries are skipped.
 */
using UnityEngine;

public class MultiParticleVFX : MonoBehaviour
{
    public ParticleSystem[] explosions;
    public AudioSource audioSource;

    public bool IsPlaying()
    {
        for (int i = 0; i < explosions.Length; i++)
        {
            // Returns true as soon as any one system is still playing, and false for an empty
            // array.
            if (explosions[i] != null && explosions[i].isPlaying)
                return true;
        }
        return false;
    }

    public void Play()
    {
        if (audioSource != null)
            audioSource.Play();

        for (int i = 0; i < explosions.Length; i++)
        {
            if (explosions[i] != null)
                explosions[i].Play();
        }
    }

    /// <summary>
    /// The audio source is left playing.
    /// </summary>
    public void Stop()
    {
        for (int i = 0; i < explosions.Length; i++)
        {
            if (explosions[i] != null)
                explosions[i].Stop();
        }
    }
}
