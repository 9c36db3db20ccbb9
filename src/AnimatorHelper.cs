/*
 * Coroutine extension for Animator that yields each frame until layer 0 is in the named state,
 * then waits that state's length times loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorHelper
{
    public static IEnumerator WaitForState(this Animator animator, string stateName, int loop = 1)
    {
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName)) 
        { 
            yield return null; 
        }

        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * loop);
    }
}
