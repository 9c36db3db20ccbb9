/*
 * Unity component that pairs a serialized offer filter value with a UI Toggle, exposing both
 * through plain read-write properties without added logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchantPlayerOfferFilterToggle : MonoBehaviour
{
	[SerializeField]
	private MerchantPlayerOfferFilter filter;

	[SerializeField]
	private Toggle toggle;

	public MerchantPlayerOfferFilter Filter
	{
		get
		{
			return filter;
		}
		set
		{
			filter = value;
		}
	}

	public Toggle Toggle
	{
		get
		{
			return toggle;
		}
		set
		{
			toggle = value;
		}
	}
}
