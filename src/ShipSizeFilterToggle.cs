/*
 * Pairs a ship size filter value with a Toggle and recolors its label on every toggle change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipSizeFilterToggle : MonoBehaviour
{
	[SerializeField] private ShipSizeFilter filter;
	[SerializeField] private Toggle toggle;
	[SerializeField] private TextMeshProUGUI sizeText;

	public ShipSizeFilter Filter
	{
		get { return filter; }
		set { filter = value; }
	}

	public Toggle Toggle
	{
		get { return toggle; }
		set { toggle = value; }
	}

	private void Awake()
	{
		toggle.onValueChanged.AddListener(OnToggle);
	}

	/// <summary>
	/// A checked label gets a near-black tint and an unchecked one a mid grey.
	/// </summary>
	private void OnToggle(bool isOn)
	{
		if(isOn)
		{
			sizeText.color = new Color(0.14f, 0.14f, 0.13f);
		}
		else
		{
			sizeText.color = new Color(0.3f, 0.3f, 0.3f);
		}
	}
}
