/*
 * Two tutorial kinds, Combat (0) and Shipyard (1).
 */
namespace Tutorials
{
    public enum TutorialTypes
    {
        Combat,
        Shipyard
    }
}
