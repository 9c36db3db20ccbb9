using UnityEngine;

public class AnimationCallbackComponent : MonoBehaviour
{
    // The callback should have empty parameter and the function should have empty return type.
    System.Action callback1 = null;

    /// <summary>
    /// Register the callback. The next animation event will invoke it once.
    /// </summary>
    public void RegisterCallback1(System.Action cb)
    {
        callback1 = cb;
    }

    /// <summary>
    /// Called by an animation event; runs the registered callback at most once.
    /// </summary>
    public void AnimationEvent_Callback1()
    {
        if (callback1 != null)
        {
            callback1.Invoke();
            // Cleared after invoking, so a second animation event does nothing until a new
            // callback is registered.
            callback1 = null;
        }
    }
}
