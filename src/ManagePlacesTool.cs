/*
 * Holds a static instance and a two-value state, and asks WorldMapEditor to process world-map
 * locations on Start. ChangeState only records the state, since both of its branches are empty.
 */
using UnityEngine;

public class ManagePlacesTool : MonoBehaviour
{
    public static ManagePlacesTool inst;

    private State currentState;

    public enum State
    {
        WorldMap,
        EditLocationPoint,
    }

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        // WorldMapEditor.inst must already be set, which Start can rely on for objects whose Awake
        // has run.
        WorldMapEditor.inst.ProcessLocationInWorldMap();
    }

    public void ChangeState(State state)
    {
        currentState = state;

        switch (currentState)
        {
            case State.WorldMap:

                break;
            case State.EditLocationPoint:

                break;
        }
    }
}
