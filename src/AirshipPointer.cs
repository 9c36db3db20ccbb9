/// <summary>
/// Mutable holder of one Airship reference; it may start empty, and SetShip replaces it.
/// </summary>
public class AirshipPointer
{
	private Airship currentShip;

	public AirshipPointer()
	{
	}

	public AirshipPointer(Airship airship)
	{
		SetShip(airship);
	}

	public void SetShip(Airship airship)
	{
		currentShip = airship;
	}

	public Airship GetShip()
	{
		return currentShip;
	}
}
