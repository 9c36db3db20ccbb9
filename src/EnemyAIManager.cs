/*
 * Drives one enemy airship through a pluggable state machine: each update runs the current state's
 * actions, then evaluates its transitions and switches to each one's true or false state. A target
 * equal to remainState means stay. Updates do nothing until SetupCurrentAIState gives a state.
 */
using PluggableAI;
using UnityEngine;

public class EnemyAIManager
{
    private State currentAIState;
    private State remainState;
    private Airship currentEnemyAirship;

    public EnemyAIManager(State remainState)
    {
        SetRemainState(remainState);
    }

    public void SetupCurrentAIState(Airship enemyAirship, State state)
    {
        currentAIState = state;
        currentEnemyAirship = enemyAirship;
    }

    public void InitStartBattle()
    {
    }
    public void UpdateAIState()
    {
        if (currentAIState != null)
        {
            currentAIState.DoActions(currentEnemyAirship);
            CheckTransitions(currentAIState);
        }
    }
    private void CheckTransitions(State currentState)
    {
        // All transitions are evaluated even after a switch, so a later one can override an
        // earlier one, and all are read from the state passed in rather than the new state.
        for (int i = 0; i < currentState.transitions.Length; i++)
        {
            if (currentState.transitions[i].decision.Decide(currentEnemyAirship))
            {
                TransitionToState(currentState.transitions[i].trueState);
            }
            else
            {
                TransitionToState(currentState.transitions[i].falseState);
            }
        }
    }

    private void TransitionToState(State nextState)
    {
        if (nextState != remainState)
        {
            SetCurrentState(nextState);
        }
    }

    public void SetCurrentState(State currentState)
    {
        currentAIState.DoDeactivate(currentEnemyAirship);
        currentAIState = currentState;
        currentAIState.DoActivate(currentEnemyAirship);
    }
    public void SetRemainState(State remainState)
    {
        this.remainState = remainState;
    }

    public void ClearAIState()
    {
        currentAIState = null;
    }
}
