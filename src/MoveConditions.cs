/// <summary>
/// Move conditions: Victory is 0 and the default, SceneTransition is 1.
/// </summary>
public enum MoveConditions
{
	Victory,
	SceneTransition
}
