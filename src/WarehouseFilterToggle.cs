/*
 * Pairs a serialized part-type filter value with its Toggle, both exposed through read-write
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarehouseFilterToggle : MonoBehaviour
{
	[SerializeField] private PartTypes filter;
	[SerializeField] private Toggle toggle;

	public PartTypes Filter
	{
		get { return filter; }
		set { filter = value; }
	}

	public Toggle Toggle
	{
		get { return toggle; }
		set { toggle = value; }
	}
}
