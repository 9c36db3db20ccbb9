/*
 * Databox value type pairing a UUID with an inventory ItemLocation. Its editor draw is read-only
 * and shows both values as labels, the location through LocationString.
 */
using UnityEngine;
using Databox;

[System.Serializable]
[DataboxType(Name = "Object Ownership")]
public class ObjectOwnershipData : DataboxType
{
	[SerializeField]
	public string UUID;
	[SerializeField]
	public PlayerData.Inventory.ItemLocation Location;

	// Our draw function for the Databox Editor
	public override void DrawEditor(DataboxObject _databox)
	{
		using (new GUILayout.VerticalScope())
		{
			GUILayout.Label("UUID : " + UUID);
			GUILayout.Label("location : " + Location.LocationString());
		}
	}
}
