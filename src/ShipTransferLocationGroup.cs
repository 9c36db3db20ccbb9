/*
 * Displays one transfer destination row, with its name, icon, hangar storage and ETA, plus a
 * toggle for choosing it and a tracking button bound to the port id.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class ShipTransferLocationGroup : MonoBehaviour
{
	[SerializeField] private Sprite deselectedLocationSprite;
	[SerializeField] private Sprite selectedLocationSprite;

	[SerializeField] private Toggle clickToLocationToggle;
	
	[SerializeField] private Image bg;
	[SerializeField] private Image portIcon;

	[SerializeField] private TextMeshProUGUI portNameTxt;
	[SerializeField] private TextMeshProUGUI hangarStorageTxt;
	[SerializeField] private TextMeshProUGUI etaTxt;

	[SerializeField] private PortTrackingButton trackToggle;
	[SerializeField] private GameObject disableImage;

	public Toggle Toggle => clickToLocationToggle;

	public void SetupLocationDisplay(int portID, string portName, Sprite portSprite, string hangar, string eta)
	{
		portNameTxt.SetText(portName);
		portIcon.sprite = portSprite;
		etaTxt.SetText(eta);
		hangarStorageTxt.SetText(hangar);
		gameObject.SetActive(true);
		// The tracking button gets its port here; Hide sets it back to −1.
		trackToggle.PortId = portID;
	}

	public void SetInteraction(bool allowInteraction)
	{
		Toggle.interactable = allowInteraction;
		disableImage.SetActive(!allowInteraction);
		if (!allowInteraction)
		{
			// The ETA is blanked while disabled; a later SetupLocationDisplay sets it again.
			etaTxt.SetText("----");
		}
	}
	
	public void Hide()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}

		trackToggle.PortId = -1;
	}

	public void OnToggleLocationButton(UnityAction<bool> callback)
	{
		// Replaces earlier runtime listeners so repeated setup does not stack callbacks; listeners
		// set in the inspector are kept.
		clickToLocationToggle.onValueChanged.RemoveAllListeners();
		clickToLocationToggle.onValueChanged.AddListener(callback);
	}
}
