/*
 * Restarts an Animation component's clip when called with true.
 */
using UnityEngine;

public class UiClickPlayAnimation : MonoBehaviour
{
    [SerializeField] private Animation anim;

    public void PlayAnimation(bool b)
    {
        if (b == true)
        {
            // Stopping first makes Play start from the beginning even if the clip is already
            // running.
            anim.Stop();
            anim.Play();

            print("play " + b);
        }
    }
}
