/*
 * Holds the serialized Image and RectTransform of one grid cell for ShipGridCanvas to size and
 * place.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipGridTemplate : MonoBehaviour
{
	#region Field
	[SerializeField] private Image image;
	[SerializeField] private RectTransform rectTransform;

	public Image Image => image;
	public RectTransform RectTransform { get => rectTransform; set => rectTransform = value; }
	#endregion
}
