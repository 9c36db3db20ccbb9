/*
 * Loads every State asset in the EnemyAIBehavior/States/AITypeStates resources folder on request
 * and returns them through one list, with a static instance for access.
 */
using PluggableAI;
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    public static AIManager inst;

    List<State> aiGoalStates = new List<State>();

    private void Awake()
    {
        // Only the first instance claims inst; later ones leave it unchanged.
        if (inst == null)
        {
            inst = this;
        }
    }

    public List<State> GetAIBehavior()
    {
        // The same list object is cleared and refilled on each call, so a list returned earlier
        // changes too.
        aiGoalStates.Clear();
        
        var operations =  Resources.LoadAll("EnemyAIBehavior/States/AITypeStates", typeof(State));

        foreach (Object operation in operations)
        {
            aiGoalStates.Add((State)operation);
        }
        
        return aiGoalStates;
    }
}
