/*
 * Lets an object expose its PluggableAI StateController through a read-only property.
 */
using PluggableAI;

public interface IAIGameObject 
{
    StateController StateController 
    {
        get;
    }
}
