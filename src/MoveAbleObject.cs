/*
 * Registers itself with WorldOriginManager in Start, unregisters in OnDestroy, and holds one
 * callback that InvokeOnMoveWorldCoordinate runs when called.
 */
using UnityEngine;
using UnityEngine.Events;

public class MoveAbleObject : MonoBehaviour
{
    UnityAction onMoveWorldCoordinate;
    private void Start()
    {
        if (WorldOriginManager.Inst != null)
        {
            WorldOriginManager.Inst.AddObjectToMove(this);
        }
    }
    private void OnDestroy()
    {
        if (WorldOriginManager.Inst != null)
        {
            WorldOriginManager.Inst.RemoveObjectToMove(this);
        }
    }
    public void SetOnMoveWorldCoordinate(UnityAction callback)
    {
        // Replaces any earlier callback rather than adding to it.
        onMoveWorldCoordinate = callback;
    }
    public void InvokeOnMoveWorldCoordinate()
    {
        onMoveWorldCoordinate?.Invoke();
    }
}
