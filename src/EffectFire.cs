/*
 * One-shot effect: FireParticle shows the object and plays its particle system, and Update hides
 * the object three seconds later.
 */
using UnityEngine;

public class EffectFire : MonoBehaviour
{
    private ParticleSystem theParticleSystem;

    private float timer;


    public void FireParticle()
    {
        theParticleSystem = GetComponent<ParticleSystem>();
        gameObject.SetActive(true);

        if (theParticleSystem != null)
        {
            theParticleSystem.Play();
        }

        // Each fire resets the timer, which restarts the three-second window. Update stops
        // counting once the object is inactive.
        timer = 0;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 3)
        {
            gameObject.SetActive(false);
        }
    }
}
